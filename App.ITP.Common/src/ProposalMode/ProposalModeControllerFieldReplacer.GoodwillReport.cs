/*
 * Builds the full set of placeholder replacements for a goodwill report, worded according to which
 * of three goodwill planning options is selected on the illustration page. The single method reads
 * client, division and tax-year details, then asks the tax calculator for the goodwill, savings
 * and salary-versus-dividend figures. It formats those figures with the country's currency symbol
 * and splices them into fixed report sentences. Sections two and four are assembled as lists of
 * sections; a bar chart in section two and a comparison table are produced only for the option
 * that sells goodwill to the new company. Everything is built from locals on each call and
 * returned as an array.
 */
using System.Collections.Generic;
using System;
using Lib.Common.PDF.Chart;
using Lib.Common.PDF;
using Lib.Common.Pages;
using AF.Common;
using System.Linq;

namespace App.ITP.Common.ProposalMode
{
    /// <summary>
    /// Houses all replacement field functions for Word or Pdf Generation
    /// </summary>
    internal static partial class ProposalModeControllerFieldReplacer
    {
        /// <summary>
        /// The hmrc argument supplies the tax year text and the payment date, and it is passed to
        /// every calculator call. countryInfoPage supplies only the currency symbol, and clientPage
        /// supplies only the business name. None of the arguments is checked for null before it is
        /// used.
        /// </summary>
        internal static ReplacementField[] GetGoodwillReportReplacementFields(IApplicationInterface AI, Pages.ITPIllustrationPage illustrationPage, Lib.Common.Externals.HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, TaxCalculations.ITaxCalculator calculator)
        {
            // Entries are appended in report order, and the final ToArray keeps that order for the
            // caller.
            List<ReplacementField> replacementFields = new List<ReplacementField>();
            // Every goodwill value, partner list and ERelief value below is read from this
            // selected project, so the figures always describe the project chosen on the
            // illustration page.
            Internals.InternalProject p = illustrationPage.SelectedProject;

            // Date Replacements
            replacementFields.Add(new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", clientPage.BusinessName)));
            // DateTime.Now is read at the moment of the call and formatted with the current
            // culture as full weekday name, two-digit day, full month name and four-digit year.
            // The report date is therefore the generation time, not any project date.
            replacementFields.Add(new ReplacementField("<Date>", false, new ParaReplacementFieldSection("", DateTime.Now.ToString("dddd, dd MMMM yyyy"))));
            // The <DivisionName> placeholder is filled from the UserCompanyName property, while
            // the address and telephone below come from the division properties.
            replacementFields.Add(new ReplacementField("<DivisionName>", false, new ParaReplacementFieldSection("", AI.UserCompanyName)));

            replacementFields.Add(new ReplacementField("<DivisionAddress>", false, new ParaReplacementFieldSection("", AI.UserDivisionAddress)));
            // Only the telephone value gets a fixed label prefix, so an empty number still
            // produces "Tel. number: " with nothing after it.
            replacementFields.Add(new ReplacementField("<DivisionTelephone>", false, new ParaReplacementFieldSection("", "Tel. number: " + AI.UserDivisionWorkTelephone)));

            // The same planning-option switch recurs several times below. Each one starts from an
            // empty string and has no default, so an option outside the three listed cases leaves
            // that text empty rather than failing.
            string fgwText1 = "";
            switch (illustrationPage.Options.SelectedPlanningOption)
            {
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    fgwText1 = "Possible tax savings on selling goodwill";
                    break;
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                    fgwText1 = "Possible tax saved now by deferring the gain on Goodwill";
                    break;
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    fgwText1 = "Possible tax savings on goodwill";
                    break;
            }
            // fgwText1 is reused later as <SectionTwoTitle>, so changing these strings changes
            // both this heading and the section two title.
            replacementFields.Add(new ReplacementField("<GWText1>", false, new ParaReplacementFieldSection("", fgwText1)));

            // Likewise, fgwText2 becomes <SectionFourTitle> further down.
            string fgwText2 = "";
            switch (illustrationPage.Options.SelectedPlanningOption)
            {
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    fgwText2 = "Impact of selling goodwill and alternatives";
                    break;
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                    fgwText2 = "Options regarding deferring Gain on Goodwill";
                    break;
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    fgwText2 = "Planning options in respect of Goodwill";
                    break;
            }
            replacementFields.Add(new ReplacementField("<GWText2>", false, new ParaReplacementFieldSection("", fgwText2)));
            // The tax year is taken from hmrc.Year as given, with no formatting applied here.
            replacementFields.Add(new ReplacementField("<TaxYear>", false, new ParaReplacementFieldSection("", hmrc.Year)));
            
            // gW and p.GWill are the same value. The CGT call below reads p.GWill directly, while
            // the section two calculator calls use gW.
            int gW = p.GWill;
            // The currency symbol comes from the country page and is applied to every money value
            // in the report through this same formatter.
            string fGWText = FormatDoubleToCurrency(gW, countryInfoPage.CurrencySymbol);
            // The sentences below present fCgtGW as the Capital Gains Tax on goodwill. It is also
            // the third bar of the chart and the goodwill column of the table, so all three places
            // always show the same figure.
            double fCgtGW = calculator.CGTGoodwill(p.Partners, p.ERelief, p.GWill, hmrc);
            string fCGTText = FormatDoubleToCurrency(fCgtGW, countryInfoPage.CurrencySymbol);
            // ToShortDateString uses the current culture's short date pattern, so the payment date
            // in the text follows the machine's regional settings.
            string fPayDate = hmrc.FinalPay.ToShortDateString();
            string fGWText3 = "";
            // Here the Sell option describes the fund created in the company. Defer and Advanced
            // share one sentence quoting the goodwill value, the Capital Gains Tax and the payment
            // date.
            switch (illustrationPage.Options.SelectedPlanningOption)
            {
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    fGWText3 = "As you can see from section 2 of this report, selling goodwill to the company could create an estimated fund of " + fGWText + " within the company, from which you can draw cash.";
                    break;
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                // Defer has no body of its own and falls through to this shared case.
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    fGWText3 = "Based upon the estimated value of goodwill of " + fGWText + " and proposed date of incorporation, Capital Gains Tax of " + fCGTText + " would normally become due for payment by " + fPayDate + ".";
                    break;
            }
            replacementFields.Add(new ReplacementField("<GWText3>", false, new ParaReplacementFieldSection("", fGWText3)));


            // Unlike the CGT figure, the savings figure depends on the selected option and on the
            // CompareGoodwillWithSalaryOrDividend setting, so one goodwill value yields different
            // savings text per option. It is computed once and reused in GWText4, GWText5 and
            // sections two and four.
            double fSavings = calculator.GoodwillSavings(p.Partners, illustrationPage.Options.SelectedPlanningOption, illustrationPage.Options.CompareGoodwillWithSalaryOrDividend, p.ERelief, p.GWill, hmrc);
            string fSavingsText = FormatDoubleToCurrency(fSavings, countryInfoPage.CurrencySymbol);
            string gWText4 = "";
            switch (illustrationPage.Options.SelectedPlanningOption)
            {
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    // For the Sell option the Capital Gains Tax sentence appears here in GWText4,
                    // whereas for Defer and Advanced it was already stated in GWText3. These two
                    // slots therefore carry different kinds of sentence depending on the option.
                    gWText4 = "Based upon the estimated value of goodwill and proposed date of incorporation, Capital Gains Tax of " + fCGTText + " will become due for payment by " + fPayDate + ".";
                    break;
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                    gWText4 = "As you can see from section 2 of this report, you will be able to delay Capital Gains Tax of " + fSavingsText + " until an eventual disposal.";
                    break;
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    gWText4 = "As you can see from section 2 of this report, you will be able to save Tax of up to " + fSavingsText + " by undertaking further planning.";
                    break;
            }
            replacementFields.Add(new ReplacementField("<GWText4>", false, new ParaReplacementFieldSection("", gWText4)));

            // Only Sell follows up with a savings sentence here; Advanced points the reader to
            // section four instead.
            string gWText5 = "";
            switch (illustrationPage.Options.SelectedPlanningOption)
            {
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    gWText5 = "Despite this payment you will still enjoy possible tax savings of " + fSavingsText + " by selling goodwill to the new company. ";
                    break;
                // The Defer case adds nothing, so <GWText5> is replaced with an empty string for
                // that option.
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                    break;
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    gWText5 = "The options and issues are covered in overview in section 4.";
                    break;
            }
            replacementFields.Add(new ReplacementField("<GWText5>", false, new ParaReplacementFieldSection("", gWText5)));
            // Defer maps to "1.6", and every other option maps to "1.7", including any value
            // outside the three cases. Defer is also the one option whose GWText5 stays empty.
            replacementFields.Add(new ReplacementField("<ForewordLastIndex>", false, new ParaReplacementFieldSection("", illustrationPage.Options.SelectedPlanningOption == Internals.IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale ? "1.6" : "1.7")));
            // Section Two

            // Corporation Tax
            double fCorporationTax = calculator.GW_CT(p.Partners, gW, hmrc) * -1;
            // The corporation tax figure just above is negated, so a calculator result of 2,000
            // becomes -2,000 and reduces the salary total. With salary income tax of 9,000 and NIC
            // of 3,000, the salary total is -2,000 + 9,000 + 3,000 = 10,000. These four figures
            // are computed for every option but are only displayed by the Sell branch's chart and
            // table.
            double fIncomeTaxSalary = calculator.GWIT_Salary(p.Partners, gW, hmrc);
            double fIncomeTaxDividend = calculator.GW_ITDiv(p.Partners, gW, hmrc);
            double fNIC = calculator.GW_NIC(p.Partners, gW, hmrc);

            // Section two's title is the same text as <GWText1>.
            replacementFields.Add(new ReplacementField("<SectionTwoTitle>", false, new ParaReplacementFieldSection("", fgwText1)));
            // The list is typed as the base section class so it can hold both paragraph sections
            // and the chart section added in the Sell branch.
            List<ReplacementFieldSection> l2Str = new List<ReplacementFieldSection>();
            // Each paragraph string below carries its own trailing \r\n line break, and the
            // numbering is written into the text itself.
            switch (illustrationPage.Options.SelectedPlanningOption)
            {
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:

                    // Main Text
                    l2Str.Add(new ParaReplacementFieldSection("", "2.1 Based upon the information available, selling goodwill to the company could be the most beneficial overall.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.2 Appendix 1 summarises the potential tax savings that could be enjoyed if goodwill was sold to the limited company. With the current generous Entrepreneur’s Relief and low rates of Capital Gains Tax, selling goodwill to the company is a tax efficient way to realise part of the business growth now.\r\n"));
                    // This caption puts its text in the first constructor argument and leaves the
                    // second empty, the reverse of the other paragraphs here and the same layout
                    // as the Route headings in section four. The spaces sit in a verbatim literal
                    // and are kept exactly, while the trailing "\r\n" is a separate regular
                    // literal and so is a real line break.
                    l2Str.Add(new ParaReplacementFieldSection(@"                         Possible tax on estimated value of " + fGWText + " goodwill             Graph 1 " + "\r\n", ""));
                    // One unnamed legend entry carries three values whose order must match Labels.
                    // The salary value is the same sum shown in the table's total row, followed by
                    // the dividend income tax and then the goodwill Capital Gains Tax.
                    ChartData chart = new ChartData()
                    {
                        Labels = new string[] { "Salary", "Dividend", "Goodwill" },
                        LegendEntries = new LegendEntry[] { new LegendEntry() { Name = "", Values = new double[] { fCorporationTax + fIncomeTaxSalary + fNIC, fIncomeTaxDividend, fCgtGW } } }
                    };

                    // The chart sits between paragraphs 2.2 and 2.3, since 2.3 and 2.4 describe
                    // its three columns.
                    l2Str.Add(new ChartReplacementFieldSection(chart, Lib.Common.PDF.Chart.ChartShapeType.Bar));


                    l2Str.Add(new ParaReplacementFieldSection("", "2.3 Graph 1 summarises the same figures as Appendix 1. The first column shows the possible tax if a gross salary equivalent to the goodwill value was taken from the company. The second column shows the possible tax if a dividend equivalent to the goodwill value was taken from the company.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.4 The third column shows the possible tax bill on selling the goodwill to the company and creating a resource from which funds can be drawn as and when the company makes profits.\r\n"));
                    break;
                // The Defer text quotes fSavingsText as the tax that can be delayed. Neither this
                // branch nor the Advanced one adds a chart.
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:

                    // Main Text
                    l2Str.Add(new ParaReplacementFieldSection("", "2.1 Based upon the information available, deferring the Capital Gains Tax due on Goodwill transferred to the company could be the most beneficial overall.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.2 Based upon our initial estimate of the value of your goodwill the Capital Gains Tax that can be delayed is " + fSavingsText + ".\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.3 You can effectively transfer your current business to the new company and roll over the taxable gain into the new company shares or within the new business.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.4 There are a number of conditions that must be met in order for gains to be rolled over.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.5 There are a number of options, each with their own implications and we will cover these as part of our process. Section 4 provides a summary overview of the options available.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.6 There is no maximum period of time that the taxable gain can be rolled over for.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.7 The taxable gain rolled over will become payable on the eventual sale or disposal, whether to a third party or someone connected to you. Hence you are more likely to be in a position of receiving money prior to having to pay the Capital Gains Tax.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.8 The amount of tax payable will very much depend upon the rules and tax rates in force at the time of sale or disposal. And so there is always a possibility that the amount of tax due on the gain deferred could be higher or lower than paying it now.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.9 There are other alternatives to deferring the Capital Gain and we would be happy to explore these with you should you wish.\r\n"));
                    break;
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:

                    // Main Text
                    l2Str.Add(new ParaReplacementFieldSection("", "2.1 Based upon our initial estimate of the value of your goodwill of " + fGWText + ", " + "a tax saving of up to " + fSavingsText + " can be achieved with further planning.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.2 The exact saving will depend upon on number of issues, including the final value of Goodwill agreed with HM Revenue & Customs, the decisions taken, and the tax rates prevailing at the time.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.3 This means that we can take advantage now of the current value of " + fGWText + ", " + "that you have built up in the business, rather than wait until you sell or retire.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.4 The type of planning undertaken and decisions made will impact on how and when you benefit from this value and we are happy to talk through these.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.5 Goodwill may be defined as the amount a business is worth over and above its net asset value.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.6 HM Revenue & Customs refer to 3 types of goodwill for businesses. For the purposes of Capital Gains Taxation and the proposed incorporation we are only interested in one type of goodwill.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.7 The valuation of this type of goodwill is not straight forward and a number of factors need to be taken into account.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.8 In order to be able to take advantage of the value of goodwill built up in the business we will need to negotiate the value with HM Revenue & Customs.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.9 In order to undertake the negotiations with HM Revenue & Customs we will need to reconsider recent accounts, business documents and undertake a detailed review of the business.\r\n"));
                    l2Str.Add(new ParaReplacementFieldSection("", "2.10 There are other alternatives to the further advanced planning and we would be happy to explore these with you should you wish.\r\n"));
                    break;
            }


            // If the option matches no case, l2Str stays empty and <SectionTwoText> is added with
            // no sections.
            replacementFields.Add(new ReplacementField("<SectionTwoText>", false, l2Str.ToArray()));

            // Section four's title reuses fgwText2, the same text as <GWText2>.
            replacementFields.Add(new ReplacementField("<SectionFourTitle>", false, new ParaReplacementFieldSection("", fgwText2)));

            // Section Four
            List<ParaReplacementFieldSection> sFourStr = new List<ParaReplacementFieldSection>();
            // sFourStr holds only paragraph sections because no branch of section four adds a
            // chart or table.
            switch (illustrationPage.Options.SelectedPlanningOption)
            {
                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.1 When goodwill is sold to the company, the value will then appear on the company balance sheet as an asset.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.2 As the company is new it won’t have any cash to pay for the purchase of the goodwill, trade or assets. The unpaid purchase monies will appear as a debt in the company and be credited to a director’s loan account for you.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.3 As this money is owed to you, when the money becomes available in the company you can draw it down without any further tax consequences, providing you have paid the Capital Gains Tax due on the sale of goodwill by " + fPayDate + ".\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.4 Based upon the estimated value of goodwill the possible Capital Gains Tax payable could be " + fCGTText + ".\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.5 As there is no longer any stamp duty on goodwill, there is no extra tax cost for the company purchasing goodwill.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.6 Should you wish not to pay the Capital Gains Tax now there are a couple of options open. However with both options there would be no proceeds due from the company on which you can draw out at a later date.\r\n"));
                    // Sub-points a and b use a tab after the letter and carry no number, and the
                    // line between them continues point a, so the numbering resumes at 4.7 after
                    // them.
                    sFourStr.Add(new ParaReplacementFieldSection("", "a.\tThe first option is where you effectively gift your business and assets to the company, and any gain arising would then become the companies liability should it ever sell the trade and assets.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "A claim is required, but it would avoid the need to agree a value now for goodwill with HMRC. There are a number of conditions to meet, including the trading status of the business.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "b.\tThe alternative is where the company issues shares to you as purchase consideration for all the trade and assets. Any taxable gain would then not become payable until you sell those shares in the future.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.7 With both options there are issues to consider and criteria to meet and we will cover these should you prefer to defer the taxable gain.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.8 There are other alternatives that we can consider and talk through should you wish. \r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.9 Our incorporation service will take you through the key decisions and options that need to be made at the outset, and then ensure that the most tax efficient steps are taken to transfer the business across as smoothly as possible.\r\n"));
                    break;

                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.1 Based upon the estimated value of goodwill of " + fGWText + ", the possible Capital Gains Tax payable would normally be " + fCGTText + ", and be due for payment by " + fPayDate + ".\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.2 There are a number of ways to defer the Capital Gains Tax on the Goodwill being transferred to the new company.\r\n"));
                    // The "Route 1" and "Route 2" headings put their text in the first argument
                    // and only a line break in the second. The paragraph numbering continues
                    // across both routes, from 4.3 to 4.14.
                    sFourStr.Add(new ParaReplacementFieldSection("Route 1", "\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.3 The first is to roll over the taxable gain into the value of the new company shares.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.4 The benefit of this route is that the gain (and resulting tax) only become payable when you eventually sell or dispose of the shares.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.5 The exact amount of tax that will be payable in the future will be dependant upon the tax rules at the time and your exact personal circumstances. Hence the amount of tax payable in the future could be higher or lower than paying the tax now.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.6 There are certain conditions that need to be met, including making sure that all of the existing business assets are transferred into the new company, with the only exception being cash on hand at the date of transfer.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.7 Another condition is that the business is transferred as a ‘going concern’. In other words the business continues to trade without interruption before and after the transfer into the new company.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.8 The transfer of trade and assets into the new company must be made wholly or partly in exchange for new shares in the new company.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.9 It is possible to make sure that we take advantage of your current unused annual exemption for Capital Gains Tax purposes and we will look at this as part of our incorporation process.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("Route 2", "\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.10 The second is to roll over the taxable gain into the value of the assets transferred across.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.11 The trade and assets are effectively given to the new company.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.12 A claim is made to roll over the taxable gain into the value of the assets given to the new company.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.13 Hence the gain and resulting tax only becomes due when the company disposes of the assets in due course.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.14 Our incorporation service will take you through the key decisions and options that need to be made at the outset, and then ensure that the most tax efficient steps are taken to transfer the business across as smoothly as possible.\r\n"));
                    break;

                case Internals.IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.1 Based upon our initial estimate of the value of your goodwill of " + fGWText + ", " + "a tax saving of up to " + fSavingsText + " can be achieved with further planning.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.2 The exact saving will depend upon on number of issues, including the final value of Goodwill agreed with HM Revenue & Customs, the type of planning undertaken and decisions made.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.3 As with all tax planning there are risks, including that HM Revenue & Customs may challenge the planning.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.4 The planning options available will vary depending upon the prevailing legislation, and your circumstances at the time.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.5 If you are interested in undertaking further planning we will provide an overview of the current options available for your circumstances, the relating issues and potential tax savings as part of the incorporation service.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.6 Whilst the potential tax savings can be up to " + fSavingsText + ", the exact amount of savings will depend upon the final planning undertaken, the value of goodwill and your circumstances.\r\n"));
                    sFourStr.Add(new ParaReplacementFieldSection("", "4.7 Our incorporation service will take you through the key decisions and options that need to be made at the outset, and then ensure that the most tax efficient steps are taken to transfer the business across as smoothly as possible.\r\n"));
                    break;
            }
            replacementFields.Add(new ReplacementField("<SectionFourText>", false, sFourStr.ToArray()));


            // The comparison table exists only for the Sell option, matching the chart in section
            // two. The other options get a single empty paragraph in the else branch, so <GWTable>
            // is still present in the result.
            if (illustrationPage.Options.SelectedPlanningOption == Internals.IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany)
            {
                // Indexing is row first, then column, from zero within 21 rows and 4 columns. Only
                // rows 1, 2, 9, 11, 13, 15 and 18 are filled, and other rows are left unset.
                // Column 0 holds the left-aligned labels, while columns 1 to 3 are salary,
                // dividend and goodwill.
                TableReplacementFieldSection tableSection = new TableReplacementFieldSection(21, 4);

                // Rows 1 and 2 form a two-line column heading, for example "Take as" over "salary"
                // in column 1. Column 0 of these rows stays unset.
                tableSection[1, 1] = new TableReplacementFieldSectionCell("Take as", false);
                tableSection[1, 2] = new TableReplacementFieldSectionCell("Take as", false);
                tableSection[1, 3] = new TableReplacementFieldSectionCell("Sell goodwill", false);
                tableSection[2, 1] = new TableReplacementFieldSectionCell("salary", false);
                tableSection[2, 2] = new TableReplacementFieldSectionCell("dividend", false);
                tableSection[2, 3] = new TableReplacementFieldSectionCell("To company", false);

                // Each tax line sits only in the columns it applies to: Capital Gains Tax under
                // goodwill, corporation tax and NIC under salary, and income tax under both salary
                // and dividend.
                tableSection[9, 0] = new TableReplacementFieldSectionCell("Capital Gains Tax", false, TableReplacementFieldSectionCell.CellAlignment.Left);
                tableSection[9, 3] = new TableReplacementFieldSectionCell(fCGTText, false);
                tableSection[11, 0] = new TableReplacementFieldSectionCell("Corporation Tax Saved", false, TableReplacementFieldSectionCell.CellAlignment.Left);
                tableSection[11, 1] = new TableReplacementFieldSectionCell(FormatDoubleToCurrency(fCorporationTax, countryInfoPage.CurrencySymbol), false);
                tableSection[13, 0] = new TableReplacementFieldSectionCell("Income Tax", false, TableReplacementFieldSectionCell.CellAlignment.Left);
                tableSection[13, 1] = new TableReplacementFieldSectionCell(FormatDoubleToCurrency(fIncomeTaxSalary, countryInfoPage.CurrencySymbol), false);
                tableSection[13, 2] = new TableReplacementFieldSectionCell(FormatDoubleToCurrency(fIncomeTaxDividend, countryInfoPage.CurrencySymbol), false);
                tableSection[15, 0] = new TableReplacementFieldSectionCell("National Insurance", false, TableReplacementFieldSectionCell.CellAlignment.Left);
                tableSection[15, 1] = new TableReplacementFieldSectionCell(FormatDoubleToCurrency(fNIC, countryInfoPage.CurrencySymbol), false);

                // The total row is the only one built with the second flag set to true, and its
                // three values repeat the chart's three bars.
                tableSection[18, 0] = new TableReplacementFieldSectionCell("Total Tax / NIC", true, TableReplacementFieldSectionCell.CellAlignment.Left);
                // This is the same sum as the chart's first value, so with the 2,000 / 9,000 /
                // 3,000 example above the cell shows the currency form of 10,000.
                tableSection[18, 1] = new TableReplacementFieldSectionCell(FormatDoubleToCurrency(fCorporationTax + fIncomeTaxSalary + fNIC, countryInfoPage.CurrencySymbol), true);
                tableSection[18, 2] = new TableReplacementFieldSectionCell(FormatDoubleToCurrency(fIncomeTaxDividend, countryInfoPage.CurrencySymbol), true);
                tableSection[18, 3] = new TableReplacementFieldSectionCell(fCGTText, true);
                // The table field carries three sections in order: an introductory line quoting
                // the goodwill value, an empty paragraph, and then the table.
                replacementFields.Add(new ReplacementField("<GWTable>", false, new ParaReplacementFieldSection("", "Using a value for Goodwill of " + fGWText), new ParaReplacementFieldSection("", ""), tableSection));
            }
            else
                replacementFields.Add(new ReplacementField("<GWTable>", false, new ParaReplacementFieldSection("", "")));
            // The result always has 17 entries, one for each placeholder key added above, because
            // every Add is unconditional except <GWTable>, which both branches add.
            return replacementFields.ToArray();
        }
    }
}
