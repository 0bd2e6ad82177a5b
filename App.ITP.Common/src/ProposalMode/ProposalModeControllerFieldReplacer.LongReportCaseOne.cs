/*
 * Builds the set of tagged replacement values for a long proposal report. It runs four tax
 * calculations: a default route first, then salary, dividend and adjusted routes that each take
 * the default result as input. It turns their figures, along with client, user and tax-year
 * details, into currency-formatted paragraph fields and one bar chart. The goodwill text blocks
 * depend on whether the project's goodwill is positive and on the planning option chosen for
 * goodwill. Every field is appended to one list, which is returned as an array in insertion order.
 */
using AF.Common;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;
using Lib.Common.Pages;
using Lib.Common.Externals;
using App.ITP.Common.Externals;
using Lib.Common.PDF;
using Lib.Common.PDF.Chart;
using System;
using System.Collections.Generic;

namespace App.ITP.Common.ProposalMode {
    internal static partial class ProposalModeControllerFieldReplacer {
        /// <summary>
        /// Collects every field into a local list and returns it as an array. All money values use
        /// the currency symbol from the country page, so switching country changes the symbol but
        /// not the figures. The calculator is called several times, so its answers must depend only
        /// on the project, client page, tax year and illustration inputs passed in.
        /// </summary>
        internal static ReplacementField[] GetLongReportCaseOneReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator) {
            List<ReplacementField> fields = new List<ReplacementField>();

            // The selected project supplies partners, goodwill, relief and net profit for every
            // calculation below.
            InternalProject p = illustrationPage.SelectedProject;
            // The default route must be calculated first, because the salary, dividend and
            // adjusted calculations each receive this result as an argument.
            Result r1 = calculator.CalculateDefaultRoute(p, clientPage, hmrc);
            // The salary, dividend and adjusted routes share the same salary input from the
            // summary page. Changing that input changes all three, but not the default route.
            Result r2 = calculator.CalculateSalaryRoute(p, r1, hmrc, illustrationPage.SummaryInput.SalaryPer);
            Result r3 = calculator.CalculateDividendRoute(p, r1, hmrc, illustrationPage.SummaryInput.SalaryPer);
            Result r4 = calculator.CalculateAdjustedRoute(p, r1, hmrc, illustrationPage.SummaryInput.SalaryPer);

            // The trading entity field is produced by a helper from the calculator and the
            // partners list, rather than built inline like the fields that follow.
            fields.Add(GetTradingEntityReplacementField(calculator, p.Partners));
            fields.Add(new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", clientPage.BusinessName)));
            // The date comes from the local clock when the fields are built. The format gives the
            // full weekday name, a two-digit day, the full month name and a four-digit year, with
            // names taken from the current culture.
            fields.Add(new ReplacementField("<Date>", false, new ParaReplacementFieldSection("", DateTime.Now.ToString("dddd, dd MMMM yyyy"))));
            fields.Add(new ReplacementField("<DivisionName>", false, new ParaReplacementFieldSection("", AI.UserCompanyName)));
            fields.Add(new ReplacementField("<DivisionAddress>", false, new ParaReplacementFieldSection("", AI.UserDivisionAddress)));
            // The label is prefixed unconditionally, so an empty telephone value still produces
            // the label text.
            fields.Add(new ReplacementField("<DivisionTelephone>", false, new ParaReplacementFieldSection("", "Tel. number: " + AI.UserDivisionWorkTelephone)));
            fields.Add(new ReplacementField("<TaxYear>", false, new ParaReplacementFieldSection("", hmrc.Year)));

            // The adjusted route's potential saving is rounded half away from zero and then cast
            // to int. For example, 1234.5 becomes 1235, and -2.5 becomes -3.
            int annualPotentialTaxSavings = (int)Math.Round(r4.PotentialTaxSaving, MidpointRounding.AwayFromZero);
            fields.Add(new ReplacementField("<YRPotTaxSave>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(annualPotentialTaxSavings, countryInfoPage.CurrencySymbol))));
            // The ten-year figure is the rounded annual figure times ten. For example, 1235 gives
            // 12350, so the fraction dropped by rounding is multiplied as well.
            fields.Add(new ReplacementField("<YRPotTaxSavex10>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(annualPotentialTaxSavings * 10, countryInfoPage.CurrencySymbol))));

            // The capital gains tax payment date is formatted once with the current culture's
            // short date pattern. It is reused in the goodwill paragraphs and in the <FinalPay>
            // field.
            string CGTPayDate = hmrc.FinalPay.ToShortDateString();
            // Capital gains tax on goodwill is calculated from partners, relief, goodwill value
            // and tax year. It is formatted once and shared by <GWText2>, <GWText4> and
            // <CGTGwill>.
            string CGTGoodwillTax = FormatDoubleToCurrency(calculator.CGTGoodwill(p.Partners, p.ERelief, p.GWill, hmrc), countryInfoPage.CurrencySymbol);
            // This goodwill saving is formatted without rounding and feeds only the one-line
            // <GWText1> sentence. The longer <GWText2> paragraphs use a separately rounded value
            // calculated further down.
            double goodwillSavings = calculator.GoodwillSavings(p.Partners, illustrationPage.Options.SelectedPlanningOption, illustrationPage.Options.CompareGoodwillWithSalaryOrDividend, p.ERelief, p.GWill, hmrc);
            string goodwillSavingsString = FormatDoubleToCurrency(goodwillSavings, countryInfoPage.CurrencySymbol);
            string goodwillValue = FormatDoubleToCurrency(p.GWill, countryInfoPage.CurrencySymbol);
            // Stays empty when goodwill is zero or negative, or when the planning option matches
            // none of the three cases, because the switch has no default branch.
            string goodwillText1 = "";

            // Goodwill must be strictly positive for any goodwill sentence to be written. A zero
            // value produces the empty placeholder.
            if (p.GWill > 0) {
                switch (illustrationPage.Options.SelectedPlanningOption) {
                    case IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                        goodwillText1 = "In addition, based upon an estimated goodwill value of " + goodwillValue + ", you may be able to save a further " + goodwillSavingsString + " in tax on transferring your business into a limited company.";
                        break;
                    case IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                        goodwillText1 = "In addition, based upon an estimated goodwill value of " + goodwillValue + ", you will be able to delay Capital Gains Tax of " + goodwillSavingsString + " until an eventual sale occurs.";
                        break;
                    case IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                        goodwillText1 = "In addition, based upon an estimated goodwill value of " + goodwillValue + ", you may be able to save a further " + goodwillSavingsString + " in tax by undertaking further advanced planning.";
                        break;

                }
            }
            // <GWText1> is always added, even when empty, so the tag is replaced in every case
            // rather than left in the output.
            fields.Add(new ReplacementField("<GWText1>", false, new ParaReplacementFieldSection("", goodwillText1)));


            // The chart has four categories, and the value array must stay in the same order as
            // the labels: default, salary, dividend, then adjusted route.
            ChartData chartData = new ChartData();
            chartData.Labels = new string[] { "Current business", "Co & salary", "Co & dividend", "Your route" };
            // A single unnamed legend entry holds all four total-tax values, so the chart shows
            // one series with one bar per route.
            chartData.LegendEntries = new LegendEntry[] { new LegendEntry { Name = "", Values = new double[] { r1.TotalTax.Value, r2.TotalTax.Value, r3.TotalTax.Value, r4.TotalTax.Value } } };
            fields.Add(new ReplacementField("<Graph1>", false, new ChartReplacementFieldSection(chartData, ChartShapeType.RectangularPrism)));

            // The higher-rate threshold is the sum of two tax-year values. For example, 10,000
            // plus 30,000 is shown as 40,000 with the currency symbol.
            fields.Add(new ReplacementField("<HigherRateThreshold>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency((hmrc.ITPA + hmrc.ITHighBand), countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<NetProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(p.NetProfit, countryInfoPage.CurrencySymbol))));

            // The same goodwill saving is calculated again with the same arguments and rounded
            // half away from zero to an int. For example, 2500.5 becomes 2501 here, while the
            // <GWText1> sentence formats the unrounded value.
            int goodwillSaving = (int)Math.Round(calculator.GoodwillSavings(p.Partners, illustrationPage.Options.SelectedPlanningOption, illustrationPage.Options.CompareGoodwillWithSalaryOrDividend, p.ERelief, p.GWill, hmrc), MidpointRounding.AwayFromZero);
            string goodwillSavingText = FormatDoubleToCurrency(goodwillSaving, countryInfoPage.CurrencySymbol);

            // <GWText2>, <GWText3> and <GWText4> get real content only for positive goodwill.
            // Otherwise the else branch adds all three as empty paragraphs, so the tags are always
            // present.
            if (p.GWill > 0) {
                // Each planning option adds its own numbered run of paragraphs starting at 2.7.
                // Only the first paragraph of each run passes "Goodwill" as its first argument;
                // the rest pass an empty string.
                List<ParaReplacementFieldSection> sections = new List<ParaReplacementFieldSection>();

                switch (illustrationPage.Options.SelectedPlanningOption) {
                    // Selling goodwill to the new company is the only branch that mentions the
                    // capital gains tax amount and its payment date. These come from the values
                    // formatted near the top of the method.
                    case IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                        sections.Add(new ParaReplacementFieldSection("Goodwill", "2.7        As well as the potential annual tax savings from transferring the business into a limited company there is a one off opportunity to make further significant tax savings.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.8        Based upon our initial estimate of the value of your goodwill the tax savings could be in the order of " + goodwillSavingText + ".\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.9        The exact savings will depend upon the final value of goodwill agreed with HM Revenue & Customs.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.10       You can effectively sell your current business to the new company and allow the company to pay you over a period of time, as and when it has the cash available.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.11       This means that we can take advantage now of the current value that you have built up in the business, rather than wait until you sell or retire.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.12       By selling goodwill to the company you could create an estimated fund of " + goodwillValue + " within the company, from which you can draw cash.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.13       Based upon the estimated value of goodwill and proposed date of incorporation, Capital Gains Tax of " + CGTGoodwillTax + " will become due for payment by " + CGTPayDate + ".\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.14       Goodwill may be defined as the amount a business is worth over and above its net asset value.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.15       HM Revenue & Customs refer to 3 types of goodwill for businesses. For the purposes of Capital Gains Taxation and the proposed incorporation we are only interested in one type of goodwill.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.16       The valuation of this type of goodwill is not straight forward and a number of factors need to be taken into account.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.17       In order to be able to take advantage of the value of goodwill built up in the business we will need to negotiate the value with HM Revenue & Customs.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.18       There are other alternatives to selling goodwill to the company and we would be happy to explore these with you should you wish.\r\n"));
                        break;
                    // The deferral branch describes the rounded saving as tax that can be delayed,
                    // and it omits the goodwill value itself.
                    case IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                        sections.Add(new ParaReplacementFieldSection("Goodwill", "2.7        As well as the potential annual tax savings from transferring the business into a limited company there is a one off opportunity to make further significant tax savings.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.8        Based upon our initial estimate of the value of your goodwill the Capital Gains Tax that can be delayed is " + goodwillSavingText + ".\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.9        You can effectively transfer your current business to the new company and roll over the taxable gain into the new company shares or within the new business.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.10       There are a number of conditions that must be met in order for gains to be rolled over.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.11       There are a number of options, each with their own implications and we will cover these as part of our process.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.12       There is no maximum period of time that the taxable gain can be rolled over for.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.13       The taxable gain rolled over will become payable on the eventual sale or disposal, whether to a third party or someone connected to you.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.14       The amount of tax payable will very much depend upon the rules and tax rates in force at the time of sale or disposal. And so there is always a possibility that the amount of tax due on the gain deferred could be higher or lower than paying it now.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.15       There are other alternatives to deferring the Capital Gain and we would be happy to explore these with you should you wish.\r\n"));
                        break;
                    // The advanced planning branch mentions both the rounded saving and the
                    // estimated goodwill value.
                    case IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                        sections.Add(new ParaReplacementFieldSection("Goodwill", "2.7        As well as the potential annual tax savings from transferring the business into a limited company there is a one off opportunity to make further significant tax savings.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.8        Based upon our initial estimate of the value of your goodwill the tax saving that can be achieved with further planning could be up to " + goodwillSavingText + ".\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.9        The exact saving will depend upon on number of issues, including the final value of Goodwill agreed with HM Revenue & Customs, the decisions taken, and the tax rates prevailing at the time.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.10       This means that we can take advantage now of the current value of " + goodwillValue + ", that you have built up in the business, rather than wait until you sell or retire.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.11       The type of planning undertaken and decisions made will impact on how and when you benefit from this value and we are happy to talk through these.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.12       Goodwill may be defined as the amount a business is worth over and above its net asset value.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.13       HM Revenue & Customs refer to 3 types of goodwill for businesses. For the purposes of Capital Gains Taxation and the proposed incorporation we are only interested in one type of goodwill.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.14       The valuation of this type of goodwill is not straight forward and a number of factors need to be taken into account.\r\n"));
                        sections.Add(new ParaReplacementFieldSection("", "2.15       In order to be able to take advantage of the value of goodwill built up in the business we will need to negotiate the value with HM Revenue & Customs."));
                        sections.Add(new ParaReplacementFieldSection("", "2.16       In order to undertake the negotiations with HM Revenue & Customs we will need to reconsider recent accounts, business documents and undertake a detailed review of the business."));
                        sections.Add(new ParaReplacementFieldSection("", "2.17       There are other alternatives to the further advanced planning and we would be happy to explore these with you should you wish."));
                        break;
                }
                // If the planning option matches none of the cases, the list is empty and
                // <GWText2> receives an empty array, while <GWText3> and <GWText4> are still
                // filled in below.
                fields.Add(new ReplacementField("<GWText2>", false, sections.ToArray()));
                fields.Add(new ReplacementField("<GWText3>", false, new ParaReplacementFieldSection("", "5.5 There is no longer any stamp duty on goodwill.")));
                // The payment date string appears twice in this sentence, once as the due date and
                // once describing the gain. Both come from the same tax-year value.
                fields.Add(new ReplacementField("<GWText4>", false, new ParaReplacementFieldSection("", "6.5 If we do sell goodwill of " + goodwillValue + " to the new company then on " + CGTPayDate + " there is likely to be further personal tax of " + CGTGoodwillTax + " in respect of the " + CGTPayDate + " capital gain on the goodwill sold.")));
            } else {
                fields.Add(new ReplacementField("<GWText2>", false, new ParaReplacementFieldSection("", "")));
                fields.Add(new ReplacementField("<GWText3>", false, new ParaReplacementFieldSection("", "")));
                fields.Add(new ReplacementField("<GWText4>", false, new ParaReplacementFieldSection("", "")));
            }

            // <STTTNIC> is the default route's total tax, the same figure used as the first chart
            // bar.
            fields.Add(new ReplacementField("<STTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r1.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            // <Gwill>, <FinalPay> and <CGTGwill> are added whatever the goodwill value, so they
            // appear even when the goodwill paragraphs are empty.
            fields.Add(new ReplacementField("<Gwill>", false, new ParaReplacementFieldSection("", goodwillValue)));
            fields.Add(new ReplacementField("<FinalPay>", false, new ParaReplacementFieldSection("", CGTPayDate)));
            fields.Add(new ReplacementField("<CGTGwill>", false, new ParaReplacementFieldSection("", CGTGoodwillTax)));

            // From here on, the tag prefix names the route: ST is the default result, SR the
            // salary result, DR the dividend result and YR the adjusted result. When editing a
            // tag, keep the prefix matched to its result variable.
            fields.Add(new ReplacementField("<YRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r4.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            // Tax on dividends is calculated directly from partners, the salary input and the tax
            // year, rather than read from the dividend route's result.
            fields.Add(new ReplacementField("<TaxOnDividends>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(calculator.IncomeTaxOnDividendPlusPaymentsOnAccount(p.Partners, illustrationPage.SummaryInput.SalaryPer, hmrc), countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<SRTaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r2.TaxableProfit.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<DRTaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r3.TaxableProfit.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<YRTaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r4.TaxableProfit.Value, countryInfoPage.CurrencySymbol))));
            // <TaxableProfit> is filled from the default route's drawings figure.
            fields.Add(new ReplacementField("<TaxableProfit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r1.Drawings.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<SRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r2.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<DRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r3.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<YRCorpTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r4.CorporationTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<STIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r1.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<SRIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r2.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<DRIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r3.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<YRIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r4.IncomeTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<STNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r1.ClassIIPlusClassIVNIC, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<SRNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r2.ClassINIC, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<DRNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r3.ClassINIC, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<YRNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r4.ClassINIC, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<STTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r1.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<SRTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r2.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<DRTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r3.TotalTax.Value, countryInfoPage.CurrencySymbol))));
            fields.Add(new ReplacementField("<YRTTNIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(r4.TotalTax.Value, countryInfoPage.CurrencySymbol))));

            // The array keeps insertion order, including tags added more than once, such as
            // <STTTNIC> and <YRCorpTax>.
            return fields.ToArray();
        }

    }
}
