/*
 * Builds the token-to-content lists that fill two long-report layouts of a proposal, one list per
 * layout. Each method takes the selected project from the illustration page and runs the tax
 * calculator for a default route. It then runs three further routes, each fed the default result
 * and the same salary figure. Client, division, date and tax-year text, plus money amounts
 * formatted with the country page's currency symbol, become paragraph replacement fields keyed by
 * angle-bracket tokens. Each list ends with a bar chart comparing the four routes' total tax. Case
 * three also adds a higher-rate threshold field, and case two adds an extra <STTTNIC> entry ahead
 * of the profit figures.
 */
using System;
using AF.Common;
using Lib.Common;
using Lib.Common.Externals;
using Lib.Common.Pages;
using Lib.Common.PDF;
using App.ITP.Common.Externals;
using App.ITP.Common.Pages;
using App.ITP.Common.Internals;
using App.ITP.Common.TaxCalculations;
using Lib.Common.PDF.Chart;
using System.Collections.Generic;

namespace App.ITP.Common.ProposalMode
{
    internal static partial class ProposalModeControllerFieldReplacer
    {
        #region LongReportCaseTwo

        /// <summary>
        /// Returns the case-two fields in insertion order: trading entity first, then text and
        /// currency paragraphs, then the chart last. All the figures come from four calculator runs
        /// made in this call, and nothing is kept between calls.
        /// </summary>
        internal static ReplacementField[] GetLongReportCaseTwoReplacementFields(
            IApplicationInterface AI
            , ITPIllustrationPage illustrationPage
            , HMRCYear hmrc
            , CountryInfoPage countryInfoPage
            , ClientPage clientPage
            , ITaxCalculator calculator)
        {
            // Collected in a list so fields can be appended one by one, then turned into an array
            // at the end.
            List<ReplacementField> ret = new List<ReplacementField>();

            InternalProject project = illustrationPage.SelectedProject;
            // The default route must be calculated first, because each of the three following
            // routes takes defaultResult as an input.
            Result defaultResult = calculator.CalculateDefaultRoute(project, clientPage, hmrc);
            // The salary, dividend and adjusted routes all receive the same SummaryInput.SalaryPer
            // value, so changing that input on the page shifts all three of them together.
            Result salaryResult = calculator.CalculateSalaryRoute(project
                , defaultResult, hmrc, illustrationPage.SummaryInput.SalaryPer);
            Result dividendResult = calculator.CalculateDividendRoute(project
                , defaultResult, hmrc, illustrationPage.SummaryInput.SalaryPer);
            Result adjustedResult = calculator.CalculateAdjustedRoute(project
                , defaultResult, hmrc, illustrationPage.SummaryInput.SalaryPer);

            // The trading-entity field is derived from the project's partners through the
            // calculator rather than from the client page, and it is the first entry in the
            // returned array.
            ret.Add(GetTradingEntityReplacementField(calculator, project.Partners));


            ret.Add(new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", clientPage.BusinessName)));
            // DateTime.Now is the local clock at build time, so a report regenerated on another
            // day shows a different date. No culture is passed, so the weekday and month names
            // follow the current culture.
            ret.Add(new ReplacementField("<Date>", false, new ParaReplacementFieldSection("", DateTime.Now.ToString("dddd, dd MMMM yyyy"))));
            ret.Add(new ReplacementField("<DivisionName>", false, new ParaReplacementFieldSection("", AI.UserCompanyName)));
            ret.Add(new ReplacementField("<DivisionAddress>", false, new ParaReplacementFieldSection("", AI.UserDivisionAddress)));
            // The label is prepended by plain string concatenation. If the telephone property is
            // null, the field still reads "Tel. number: " with nothing after it.
            ret.Add(new ReplacementField("<DivisionTelephone>", false, new ParaReplacementFieldSection("", "Tel. number: " + AI.UserDivisionWorkTelephone)));
            ret.Add(new ReplacementField("<TaxYear>", false, new ParaReplacementFieldSection("", hmrc.Year)));
            // Net profit is read straight from the project, not from any calculator result, so it
            // is the same figure whichever route is shown.
            ret.Add(new ReplacementField("<NetProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(project.NetProfit, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<STTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(defaultResult.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRTaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.TaxableProfit.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRTaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.TaxableProfit.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRTaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.TaxableProfit.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<TaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(defaultResult.Drawings.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<STIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(defaultResult.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            // The default route reports its NIC through ClassIIPlusClassIVNIC, while the three
            // routes below use ClassINIC. These four tokens therefore compare different NIC
            // properties of Result.
            ret.Add(new ReplacementField("<STNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(defaultResult.ClassIIPlusClassIVNIC, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.ClassINIC, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.ClassINIC, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.ClassINIC, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<STTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(defaultResult.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.TotalTax.Value, countryInfoPage.CurrencySymbol))));

            ReplacementFieldSection chartSection;
            ChartData graph1Source;
            graph1Source = new ChartData();
            // The label order must match the value order in the legend entry below: index 0 is the
            // default route, 1 salary, 2 dividend and 3 adjusted.
            graph1Source.Labels = new string[] { "Current business", "Co & salary", "Co & dividend", "Your route" };
            // A single legend entry with an empty name holds all four bars, so the chart is one
            // series of four values rather than four series.
            graph1Source.LegendEntries = new LegendEntry[] {
                new LegendEntry { Name = "", Values = new double[] { defaultResult.TotalTax.Value, salaryResult.TotalTax.Value
                                , dividendResult.TotalTax.Value, adjustedResult.TotalTax.Value } }
            };
            // The chart section is a ChartReplacementFieldSection rather than a paragraph section,
            // so <Graph1> is filled by a vertical 2D bar chart with fill colour instead of text.
            chartSection = new ChartReplacementFieldSection(graph1Source, ChartShapeType.BarVertical2DWithFillColor);
            ret.Add(new ReplacementField("<Graph1>", false, chartSection));

            // ToArray hands back a new array. Appending to ret after this point would not change
            // what the caller received.
            return ret.ToArray();
        }

        #endregion LongReportCaseTwo

        #region LongReportCaseThree

        /// <summary>
        /// Produces the case-three field set using the same four calculator runs as case two. It
        /// adds &lt;HigherRateThreshold&gt; and lists &lt;STTTNIC&gt; only once, near the end with
        /// the other total-tax tokens.
        /// </summary>
        internal static ReplacementField[] GetLongReportCaseThreeReplacementFields(
            IApplicationInterface AI
            , ITPIllustrationPage illustrationPage
            , HMRCYear hmrc
            , CountryInfoPage countryInfoPage
            , ClientPage clientPage
            , ITaxCalculator calculator)
        {
            List<ReplacementField> ret = new List<ReplacementField>();

            InternalProject project = illustrationPage.SelectedProject;
            // As in case two, the default result is computed first because the salary, dividend
            // and adjusted calls below each depend on it.
            Result defaultResult = calculator.CalculateDefaultRoute(project, clientPage, hmrc);
            Result salaryResult = calculator.CalculateSalaryRoute(project
                , defaultResult, hmrc, illustrationPage.SummaryInput.SalaryPer);
            Result dividendResult = calculator.CalculateDividendRoute(project
                , defaultResult, hmrc, illustrationPage.SummaryInput.SalaryPer);
            Result adjustedResult = calculator.CalculateAdjustedRoute(project
                , defaultResult, hmrc, illustrationPage.SummaryInput.SalaryPer);

            // Trading entity again leads the list, built from the project's partners through the
            // calculator.
            ret.Add(GetTradingEntityReplacementField(calculator, project.Partners));


            ret.Add(new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", clientPage.BusinessName)));
            ret.Add(new ReplacementField("<Date>", false, new ParaReplacementFieldSection("", DateTime.Now.ToString("dddd, dd MMMM yyyy"))));
            ret.Add(new ReplacementField("<DivisionName>", false, new ParaReplacementFieldSection("", AI.UserCompanyName)));
            ret.Add(new ReplacementField("<DivisionAddress>", false, new ParaReplacementFieldSection("", AI.UserDivisionAddress)));
            // A null telephone still yields the bare "Tel. number: " label, because string
            // concatenation treats null as empty.
            ret.Add(new ReplacementField("<DivisionTelephone>", false, new ParaReplacementFieldSection("", "Tel. number: " + AI.UserDivisionWorkTelephone)));
            ret.Add(new ReplacementField("<TaxYear>", false, new ParaReplacementFieldSection("", hmrc.Year)));
            // The threshold is the sum of two HMRCYear properties, ITPA and ITHighBand, and is not
            // taken from any route result. For example, ITPA 10,000 plus ITHighBand 30,000 gives
            // 40,000, which is then formatted with the currency symbol.
            ret.Add(new ReplacementField("<HigherRateThreshold>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(hmrc.ITPA + hmrc.ITHighBand, countryInfoPage.CurrencySymbol))));
            // Net profit comes from the project itself, so it is identical for every route.
            ret.Add(new ReplacementField("<NetProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(project.NetProfit, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRTaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.TaxableProfit.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRTaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.TaxableProfit.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRTaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.TaxableProfit.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<TaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(defaultResult.Drawings.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<STIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(defaultResult.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            // The default route's NIC token uses ClassIIPlusClassIVNIC, while the SR, DR and YR
            // tokens use ClassINIC, matching the case-two layout.
            ret.Add(new ReplacementField("<STNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(defaultResult.ClassIIPlusClassIVNIC, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.ClassINIC, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.ClassINIC, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.ClassINIC, countryInfoPage.CurrencySymbol))));
            // The four total-tax tokens carry the same values as the four chart bars below, so the
            // text and the chart stay consistent.
            ret.Add(new ReplacementField("<STTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(defaultResult.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<SRTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salaryResult.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<DRTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendResult.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            ret.Add(new ReplacementField("<YRTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedResult.TotalTax.Value, countryInfoPage.CurrencySymbol))));

            ReplacementFieldSection chartSection;
            ChartData graph1Source;
            graph1Source = new ChartData();
            // Labels are positional: "Current business" pairs with defaultResult and "Your route"
            // with adjustedResult in the values array below.
            graph1Source.Labels = new string[] { "Current business", "Co & salary", "Co & dividend", "Your route" };
            graph1Source.LegendEntries = new LegendEntry[] {
                new LegendEntry { Name = "", Values = new double[] { defaultResult.TotalTax.Value, salaryResult.TotalTax.Value
                                , dividendResult.TotalTax.Value, adjustedResult.TotalTax.Value } }
            };
            // Same chart type and data shape as case two, so both layouts draw <Graph1>
            // identically for the same inputs.
            chartSection = new ChartReplacementFieldSection(graph1Source, ChartShapeType.BarVertical2DWithFillColor);
            ret.Add(new ReplacementField("<Graph1>", false, chartSection));

            // The returned array keeps insertion order, with the chart field last.
            return ret.ToArray();
        }

        #endregion LongReportCaseThree
    }
}
