/*
 * Builds arrays of ReplacementField entries for proposal documents: a short report comparing tax
 * routes, a liability timeline, six single-tag star prices and a goodwill illustration. Each entry
 * pairs an angle-bracketed tag with one or more paragraph sections of text. The report methods
 * take the selected project from the illustration page and ask ITaxCalculator for route results or
 * single figures. Amounts become text through FormatDoubleToCurrency with the CountryInfoPage
 * currency symbol, and dates through ToShortDateString. In the short report the salary, dividend
 * and adjusted routes are computed from the default route's result, so the default route runs
 * first; the goodwill method picks its prose by planning option and throws
 * ArgumentOutOfRangeException for any option it does not handle.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;
using Lib.Common.Externals;
using Lib.Common.PDF;
using Lib.Common.Pages;
using AF.Common;

#endregion

namespace App.ITP.Common.ProposalMode
{
    /// <summary>
    /// Generate proposal replacement field collections
    /// </summary>
    internal static partial class ProposalModeControllerFieldReplacer
    {
        #region Internal Methods

        /// <summary>
        /// Generate a collection of replacement fields for the short report illustration
        /// </summary>
        /// <returns>Collection of replacement fields</returns>
        internal static ReplacementField[] GetShortReportReplacementFields(ITPIllustrationPage illustrationPage,
                                                                            HMRCYear hmrc,
                                                                            CountryInfoPage countryInfoPage,
                                                                            ClientPage clientPage,
                                                                            ITaxCalculator calculator)
        {
            // Fields are appended in a fixed order, and the returned array keeps that insertion
            // order, starting with the trading-entity field and ending with <YRTTNIC>.
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            // The four route results and the net profit below are all computed from this one
            // project, so every figure on the report refers to the same project.
            InternalProject project = illustrationPage.SelectedProject;

            // Declared before the other three routes because each of them takes defaultRouteResult
            // as an argument; moving this line below them would not compile.
            Result defaultRouteResult = calculator.CalculateDefaultRoute(project, clientPage, hmrc);
            // The salary, dividend and adjusted routes take the same four inputs, including
            // SummaryInput.SalaryPer, and differ only in which calculator method runs. Their
            // results feed the SR, DR and YR prefixed tags respectively, while the ST tags read
            // the default route.
            Result salaryRouteResult = calculator.CalculateSalaryRoute(project, defaultRouteResult, hmrc, illustrationPage.SummaryInput.SalaryPer);
            Result dividendRouteResult = calculator.CalculateDividendRoute(project, defaultRouteResult, hmrc, illustrationPage.SummaryInput.SalaryPer);
            Result adjustedRouteResult = calculator.CalculateAdjustedRoute(project, defaultRouteResult, hmrc, illustrationPage.SummaryInput.SalaryPer);

            // The trading-entity field is built by another method of this class from the
            // calculator and the project's Partners, and is the first entry in the list.
            ReplacementField tradingEntityField = GetTradingEntityReplacementField(calculator, project.Partners);
            replacementFields.Add(tradingEntityField);
            // Every field in this file is built the same way: the tag, false as the second
            // argument, and one or more ParaReplacementFieldSection values whose first argument is
            // an empty string and whose second is the text to insert. The business name goes in
            // exactly as stored on the client page.
            replacementFields.Add(new ReplacementField("<BusinessName>",
                                                       false,
                                                       new ParaReplacementFieldSection("", clientPage.BusinessName)));
            // DateTime.Now.ToShortDateString reads the local clock and uses the current thread
            // culture, so two machines with different culture settings can print the date with day
            // and month in different orders.
            replacementFields.Add(new ReplacementField("<DateNow>",
                                                       false,
                                                       new ParaReplacementFieldSection("", DateTime.Now.ToShortDateString())));
            // The headline potential saving is taken from the adjusted route only.
            // PotentialTaxSaving is passed straight to the formatter, unlike most result
            // properties below, which are read through .Value.
            replacementFields.Add(new ReplacementField("<YRPotentialTaxSavings>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(adjustedRouteResult.PotentialTaxSaving,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<TaxYear>",
                                                       false,
                                                       new ParaReplacementFieldSection("", hmrc.Year)));
            // Net profit is recomputed from the project's Turn, COS and Ohds through
            // CalculateNetProfit rather than taken from any of the four route results.
            replacementFields.Add(new ReplacementField("<NetProfit>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(
                                                               calculator.CalculateNetProfit(project.Turn,
                                                                                             project.COS,
                                                                                             project.Ohds),
                                                               countryInfoPage.CurrencySymbol))));
            // The three taxable-profit tags follow the route prefix: SR reads salaryRouteResult,
            // DR reads dividendRouteResult and YR reads adjustedRouteResult, each formatted with
            // the same currency symbol.
            replacementFields.Add(new ReplacementField("<SRTaxableProfit>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(salaryRouteResult.TaxableProfit.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<DRTaxableProfit>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(dividendRouteResult.TaxableProfit.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<YRTaxableProfit>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(adjustedRouteResult.TaxableProfit.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            // The unprefixed <TaxableProfit> tag is filled from the default route's Drawings
            // value, not from a TaxableProfit property, so a template using this tag receives the
            // drawings figure.
            replacementFields.Add(new ReplacementField("<TaxableProfit>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(defaultRouteResult.Drawings.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            // Corporation tax has only SR, DR and YR tags here, with no ST entry. Income tax
            // further down has all four prefixes, starting with the default route.
            replacementFields.Add(new ReplacementField("<SRCorpTax>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(salaryRouteResult.CorporationTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<DRCorpTax>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(
                                                               dividendRouteResult.CorporationTax.Value,
                                                               countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<YRCorpTax>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(
                                                               adjustedRouteResult.CorporationTax.Value,
                                                               countryInfoPage.CurrencySymbol))));
            // STIncomeTax is the default route's income tax; the SR, DR and YR income tax tags
            // that follow read their own route results in the same pattern.
            replacementFields.Add(new ReplacementField("<STIncomeTax>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(defaultRouteResult.IncomeTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<SRIncomeTax>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(salaryRouteResult.IncomeTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<DRIncomeTax>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(dividendRouteResult.IncomeTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<YRIncomeTax>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(adjustedRouteResult.IncomeTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            // National Insurance reads different properties by route. The ST tag takes
            // ClassIIPlusClassIVNIC from the default route, while the SR, DR and YR tags take
            // ClassINIC from their routes. Both properties are passed as plain numbers, without
            // .Value.
            replacementFields.Add(new ReplacementField("<STNIC>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(
                                                               defaultRouteResult.ClassIIPlusClassIVNIC,
                                                               countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<SRNIC>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(salaryRouteResult.ClassINIC,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<DRNIC>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(dividendRouteResult.ClassINIC,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<YRNIC>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(adjustedRouteResult.ClassINIC,
                                                                                  countryInfoPage.CurrencySymbol))));
            // The TTNIC tags carry each route's TotalTax, one per prefix, in the same ST, SR, DR,
            // YR order as the other tax rows.
            replacementFields.Add(new ReplacementField("<STTTNIC>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(defaultRouteResult.TotalTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<SRTTNIC>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(salaryRouteResult.TotalTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<DRTTNIC>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(dividendRouteResult.TotalTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            replacementFields.Add(new ReplacementField("<YRTTNIC>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(adjustedRouteResult.TotalTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));

            // ToArray copies the list into a new array in insertion order, and the list is dropped
            // when the method returns.
            return replacementFields.ToArray();
        }

        /// <summary>
        /// Generate a collection of replacement fields for the liability timeline
        /// </summary>
        /// <returns>Collection of replacement fields</returns>
        internal static ReplacementField[] GetLiabilityTimelineReplacementFields(ITPIllustrationPage illustrationPage,
                                                                                 HMRCYear hmrc,
                                                                                 CountryInfoPage countryInfoPage,
                                                                                 ClientPage clientPage,
                                                                                 IApplicationInterface aI,
                                                                                 ITaxCalculator calculator)
        {
            // Only the default route is calculated here. Every currency figure comes either from
            // defaultRouteResult or from a direct calculator call on the project's Partners.
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            InternalProject project = illustrationPage.SelectedProject;

            Result defaultRouteResult = calculator.CalculateDefaultRoute(project, clientPage, hmrc);

            replacementFields.Add(new ReplacementField("<BUSNAME>",
                                                       false,
                                                       new ParaReplacementFieldSection("", clientPage.BusinessName)));
            // The firm name comes from the application interface aI rather than from any page, and
            // is inserted as given.
            replacementFields.Add(new ReplacementField("<Firm>",
                                                       false,
                                                       new ParaReplacementFieldSection("", aI.UserCompanyName)));
            // This <IncorpDate> value is read from illustrationPage.Project, while a later entry
            // with the same tag reads SelectedProject. Both use the current culture's short date
            // pattern.
            replacementFields.Add(new ReplacementField("<IncorpDate>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       illustrationPage.Project.IncorpDate
                                                                                                       .ToShortDateString())));
            // FinalPay, FirstPOA and SecondPOA are dates held on the HMRCYear object and written
            // with ToShortDateString, so their layout follows the current culture.
            replacementFields.Add(new ReplacementField("<FinalPay>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       hmrc.FinalPay.ToShortDateString())));
            replacementFields.Add(new ReplacementField("<FirstPOA>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       hmrc.FirstPOA.ToShortDateString())));
            replacementFields.Add(new ReplacementField("<SecondPOA>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       hmrc.SecondPOA
                                                                                           .ToShortDateString())));
            replacementFields.Add(new ReplacementField("<IncorpDate>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       project.IncorpDate
                                                                                              .ToShortDateString())));
            // <STTotalTax> and the <STTTNIC> entry at the end both format
            // defaultRouteResult.TotalTax, so they show the same amount.
            replacementFields.Add(new ReplacementField("<STTotalTax>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(defaultRouteResult.TotalTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            // <ITOnDiv> is the sum of two calculator results over the partners:
            // IncomeTaxOnDividendPlusPaymentsOnAccount with the summary SalaryPer, plus
            // AdjustedSpouseIncomeTax. The addition happens before formatting, so the template
            // gets one combined figure; for example, 4000 and 600 appear as a single 4600 amount.
            replacementFields.Add(new ReplacementField("<ITOnDiv>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(
                                                               calculator.IncomeTaxOnDividendPlusPaymentsOnAccount(project.Partners,
                                                                                                                   illustrationPage.SummaryInput
                                                                                                                                   .SalaryPer,
                                                                                                                   hmrc)
                                                               + calculator.AdjustedSpouseIncomeTax(project.Partners, hmrc),
                                                               countryInfoPage.CurrencySymbol))));
            // The goodwill capital gains figure comes from Partners, ERelief, GWill and the tax
            // year, and is rounded to a whole number before formatting, with midpoints going away
            // from zero. For example, 1234.5 becomes 1235 and 1233.5 becomes 1234, whereas
            // Math.Round's default midpoint rule would give 1234 for both.
            replacementFields.Add(new ReplacementField("<CGTGoodwill>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(
                                                               Math.Round(
                                                                   calculator.CGTGoodwill(project.Partners,
                                                                                          project.ERelief,
                                                                                          project.GWill,
                                                                                          hmrc),
                                                                   MidpointRounding.AwayFromZero),
                                                               countryInfoPage.CurrencySymbol))));
            // In this method <YRCorpTax> takes corporation tax from the default route, because no
            // adjusted route is calculated here. The same tag in the short report reads the
            // adjusted route.
            replacementFields.Add(new ReplacementField("<YRCorpTax>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(defaultRouteResult.CorporationTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));
            // <TaxOnDividends> uses IncomeTaxOnDividend on its own, without the payments on
            // account and spouse amounts that <ITOnDiv> adds.
            replacementFields.Add(new ReplacementField("<TaxOnDividends>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(calculator.IncomeTaxOnDividend(project.Partners,
                                                                                                                 illustrationPage.SummaryInput
                                                                                                                                 .SalaryPer,
                                                                                                                 hmrc),
                                                                                  countryInfoPage.CurrencySymbol))));
            // Same tag and same source as the short report's <STTTNIC>, so the tag carries the
            // default-route total tax in both documents.
            replacementFields.Add(new ReplacementField("<STTTNIC>",
                                                       false,
                                                       new ParaReplacementFieldSection(
                                                           "",
                                                           FormatDoubleToCurrency(defaultRouteResult.TotalTax.Value,
                                                                                  countryInfoPage.CurrencySymbol))));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Generate a collection of replacement fields for the five star illustration without solicitor
        /// </summary>
        /// <returns>Collection of replacement fields</returns>
        internal static ReplacementField[] GetFiveStarWithoutSolicitorReplacementFields(Double value, String currencySymbol)
        {
            // Each star-price method builds a one-element array: a single tag holding the supplied
            // value formatted with the supplied currency symbol. The value is used as given, with
            // no rounding or calculation here, so the caller supplies the final price.
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            // The with-solicitor counterpart below differs only in its tag, which adds L after the
            // star count.
            replacementFields.Add(new ReplacementField("<5SPrice>",
                                                       false,
                                                       new ParaReplacementFieldSection("", FormatDoubleToCurrency(value, currencySymbol))));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Generate a collection of replacement fields for the five star illustration with solicitor
        /// </summary>
        /// <returns>Collection of replacement fields</returns>
        internal static ReplacementField[] GetFiveStarWithSolicitorReplacementFields(Double value, String currencySymbol)
        {
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            // Same shape as the method above; only the tag <5SLPrice> differs.
            replacementFields.Add(new ReplacementField("<5SLPrice>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       FormatDoubleToCurrency(value,
                                                                                                              currencySymbol))));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Generate a collection of replacement fields for the four star illustration without solicitor
        /// </summary>
        /// <returns>Collection of replacement fields</returns>
        internal static ReplacementField[] GetFourStarWithoutSolicitorReplacementFields(Double value, String currencySymbol)
        {
            // Four-star counterpart of the five-star method without solicitor, writing its price
            // under <4SPrice>.
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            replacementFields.Add(new ReplacementField("<4SPrice>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       FormatDoubleToCurrency(value,
                                                                                                              currencySymbol))));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Generate a collection of replacement fields for the four star illustration with solicitor
        /// </summary>
        /// <returns>Collection of replacement fields</returns>
        internal static ReplacementField[] GetFourStarWithSolicitorReplacementFields(Double value, String currencySymbol)
        {
            // Four-star with-solicitor variant; the price goes under <4SLPrice>.
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            replacementFields.Add(new ReplacementField("<4SLPrice>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       FormatDoubleToCurrency(value,
                                                                                                              currencySymbol))));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Generate a collection of replacement fields for the three star illustration without solicitor
        /// </summary>
        /// <returns>Collection of replacement fields</returns>
        internal static ReplacementField[] GetThreeStarWithoutSolicitorReplacementFields(Double value, String currencySymbol)
        {
            // Three-star counterpart without solicitor, writing its price under <3SPrice>.
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            replacementFields.Add(new ReplacementField("<3SPrice>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       FormatDoubleToCurrency(value,
                                                                                                              currencySymbol))));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Generate a collection of replacement fields for the three star illustration with solicitor
        /// </summary>
        /// <returns>Collection of replacement fields</returns>
        internal static ReplacementField[] GetThreeStarWithSolicitorReplacementFields(Double value, String currencySymbol)
        {
            // Three-star with-solicitor variant; the price goes under <3SLPrice>.
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            replacementFields.Add(new ReplacementField("<3SLPrice>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       FormatDoubleToCurrency(value,
                                                                                                              currencySymbol))));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Generate a collection of replacement fields for the goodwill illustration
        /// </summary>
        /// <returns>Collection of replacement fields</returns>
        internal static ReplacementField[] GetGoodwillReplacementFields(ClientPage clientPage,
                                                                        ITPIllustrationPage
                                                                            illustrationPage,
                                                                        HMRCYear hmrc,
                                                                        CountryInfoPage countryInfoPage,
                                                                        ITaxCalculator calculator)
        {
            // Mixes plain value tags with generated prose. <GWText1> holds two paragraphs and
            // <GWText2> holds one phrase, and both are chosen by the selected planning option,
            // with amounts already formatted into the text.
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            // The business name is added before any calculation. If a later call or switch throws,
            // the exception leaves the method and the list is discarded, so the caller never
            // receives a partial set.
            replacementFields.Add(new ReplacementField("<BusName>",
                                                       false,
                                                       new ParaReplacementFieldSection("", clientPage.BusinessName)));

            InternalProject project = illustrationPage.SelectedProject;

            // The total saving depends on the selected planning option and the
            // CompareGoodwillWithSalaryOrDividend choice, as well as ERelief, GWill and the tax
            // year. This one result feeds the saving tag, the generated paragraphs and the
            // additional investment figure.
            Double totalGoodwillSaving = calculator.GoodwillSavings(project.Partners,
                                                                    illustrationPage.Options.SelectedPlanningOption,
                                                                    illustrationPage.Options
                                                                                    .CompareGoodwillWithSalaryOrDividend,
                                                                    project.ERelief,
                                                                    project.GWill,
                                                                    hmrc);
            // The saving, the goodwill value and the payment date are formatted once here and
            // reused both inside the interpolated paragraphs and as standalone tags, so the prose
            // and the tags show identical strings.
            String saving = FormatDoubleToCurrency(totalGoodwillSaving, countryInfoPage.CurrencySymbol);
            // value is the project's GWill amount itself, formatted as currency; the paragraphs
            // present it as the liability on selling the goodwill.
            String value = FormatDoubleToCurrency(project.GWill, countryInfoPage.CurrencySymbol);
            // The payment date is the tax year's FinalPay in the current culture's short date
            // pattern, and it is reused in two of the paragraphs and in the <FinalPay> tag.
            String paymentDate = hmrc.FinalPay.ToShortDateString();
            
            // Holds the sections for <GWText1>; each added section is one paragraph, and the field
            // later receives them all as an array.
            var paragraphList = new List<ReplacementFieldSection>();

            // Each handled option adds two paragraphs, and each paragraph string ends with a
            // carriage return and line feed. The options differ in which formatted values they
            // mention.
            switch (illustrationPage.Options.SelectedPlanningOption)
            {
                case IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    // The sell option mentions only the saving, once in each paragraph, and leaves
                    // out the goodwill value and the payment date.
                    paragraphList.Add(new ParaReplacementFieldSection("", $"When transferring a business into a company there is a one off opportunity to make some extra significant tax savings. Based upon our initial estimate of the value of your goodwill the tax savings for you could be in the order of {saving}.\r\n"));
                    paragraphList.Add(new ParaReplacementFieldSection("", $"You can effectively sell your current business to the new company and allow the company to pay you over a period a time, as and when it has the cash available. This means that we can take advantage now of the current value of the business that you have built up, rather than wait until you sell or retire. For a fixed investment we can value your current business and help you unlock tax savings of up to {saving}.\r\n"));
                    break;
                case IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                    // The defer option uses all three formatted values: the liability value, the
                    // payment date and the saving. Its second paragraph is fixed text with no
                    // amounts.
                    paragraphList.Add(new ParaReplacementFieldSection("", $"When transferring a business into a company there would normally be a tax liability of {value} on selling the Goodwill to the new company, which would normally become due for payment by {paymentDate} . With a little planning we can delay this liability until an eventual disposal, which could be many years into the future, hence saving you {saving} in tax now.\r\n"));
                    paragraphList.Add(new ParaReplacementFieldSection("", "There are a couple of routes we do this and some work to undertake both before and after the transfer for a fixed fee.\r\n"));
                    break;
                case IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    // The advanced option's first paragraph names the liability value and the
                    // payment date but not the saving.
                    paragraphList.Add(new ParaReplacementFieldSection("", $"When transferring a business into a company there would normally be a tax liability of {value} on selling the Goodwill to the new company, which would normally become due for payment by {paymentDate} .\r\n"));
                    // This paragraph holds an embedded pair of line feeds between its two sentence
                    // groups, in addition to the trailing carriage return and line feed, and it
                    // states the saving twice.
                    paragraphList.Add(new ParaReplacementFieldSection("", $"With planning we can save this tax and more, potentially saving you up to {saving} in tax.\n\nDepending upon the planning undertaken we can take advantage now of the current value of the business that you have built up, rather than wait until you sell or retire. For a fixed investment we can value your current business and help you unlock tax savings of up to {saving}.\r\n"));
                    break;
                // Any value outside the three cases, such as an integer cast to the enum, raises
                // ArgumentOutOfRangeException with no message and ends the whole method.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Unlike the other fields, <GWText1> receives the whole paragraph array rather than a
            // single section.
            replacementFields.Add(new ReplacementField("<GWText1>",
                                                       false,
                                                       paragraphList.ToArray()));
            // <GWSaving>, <GWill> and <FinalPay> reuse the strings prepared above, matching the
            // figures inside the paragraphs.
            replacementFields.Add(new ReplacementField("<GWSaving>",
                                                       false,
                                                       new ParaReplacementFieldSection("", saving)));
            replacementFields.Add(new ReplacementField("<GWill>",
                                                       false,
                                                       new ParaReplacementFieldSection("", value)));
            replacementFields.Add(new ReplacementField("<FinalPay>",
                                                       false,
                                                       new ParaReplacementFieldSection("", paymentDate)));
            // <GWrate> writes GoodwillPercentages through its own ToString rather than
            // FormatDoubleToCurrency, so no currency symbol is added and the output follows that
            // type's default formatting.
            replacementFields.Add(new ReplacementField("<GWrate>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       illustrationPage.Options
                                                                                                       .GoodwillPercentages
                                                                                                       .ToString())));
            // The additional investment comes from the same total saving together with the whole
            // Options object, and is then formatted in the page's currency.
            replacementFields.Add(new ReplacementField("<GWAddInv>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       FormatDoubleToCurrency(
                                                                                           calculator.GoodwillAdditionalInvestment(
                                                                                               totalGoodwillSaving,
                                                                                               illustrationPage
                                                                                                   .Options),
                                                                                           countryInfoPage.CurrencySymbol
                                                                                       ))));
            
            // Every case of the following switch assigns text or throws, which is what lets the
            // compiler accept its later use without an initial value.
            String text;

            // This second switch over the same option must list the same three cases as the first
            // one. An option added to only one of them makes the method throw
            // ArgumentOutOfRangeException.
            switch (illustrationPage.Options.SelectedPlanningOption)
            {
                case IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    text = "ensure we take advantage of the current value of the business tax efficiently.";
                    break;
                case IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                    text =
                        "explore which deferral route is most suitable and ensure it is correctly implemented.";
                    break;
                case IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    text = "explore with you the various planning opportunities and further potential savings available.";
                    break;
                // Any other option ends the method here, for the same reason as the first switch's
                // default.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // <GWText2> is a single phrase starting in lower case, with no trailing line break,
            // unlike the <GWText1> paragraphs.
            replacementFields.Add(new ReplacementField("<GWText2>",
                                                       false,
                                                       new ParaReplacementFieldSection("",
                                                                                       text)));

            // The returned array has <BusName> first and <GWText2> last, in the order the fields
            // were added.
            return replacementFields.ToArray();
        }

        #endregion
    }
}
