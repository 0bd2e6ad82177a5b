/*
 * Builds the arrays of placeholder-to-content pairs that fill a proposal letter, a direct debit
 * form and a standing order form, each keyed by an angle-bracketed tag such as "<TaxYear>". The
 * proposal method runs the tax calculator's default route and then its adjusted route, and derives
 * the goodwill wording, fees and totals from the selected project, its planning option and the
 * optional extras. The two bank-form methods copy the bank details and signature they are given.
 * The standing order method also recomputes the proposal's total price and rounds it to a whole
 * amount. Each call builds a new list, and the methods share no state besides the shared
 * formatting helpers of this class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using static App.ITP.Common.Internals.IllustrationOptions;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;
using AF.Common;
using Lib.Common.Externals;
using Lib.Common.PDF;
using Lib.Common.Pages;

namespace App.ITP.Common.ProposalMode
{
    internal static partial class ProposalModeControllerFieldReplacer
    {
        /// <summary>
        /// Produces the proposal's fields from the illustration page, tax year, country and client
        /// data. Every tag gets an entry on every call; when a case does not apply, its tag gets an
        /// empty paragraph rather than being skipped.
        /// </summary>
        internal static ReplacementField[] GetProposalReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage,
            HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator, IImage signatureImage, OptionalExtraGroup[] extraGroups)
        {
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            InternalProject project = illustrationPage.SelectedProject;
            // The default route has to be calculated first because the adjusted route below takes
            // its result as an input.
            Result defaultResult = calculator.CalculateDefaultRoute(project, clientPage, hmrc);
            // The adjusted route also depends on the salary figure from the summary input, so
            // changing that input changes the potential saving reported below.
            Result adjustedResult = calculator.CalculateAdjustedRoute(project, defaultResult, hmrc, illustrationPage.SummaryInput.SalaryPer);

            // The "d MMMM yyyy" format gives the day without a leading zero, the full month name
            // in the current culture and a four-digit year.
            replacementFields.Add(new ReplacementField("<DateNow>", false,
                new ParaReplacementFieldSection("", DateTime.Now.ToString("d MMMM yyyy"))));

            replacementFields.Add(new ReplacementField("<BusinessName>", false,
                new ParaReplacementFieldSection("", clientPage.BusinessName)));

            replacementFields.Add(new ReplacementField("<DivisionName>", false,
                new ParaReplacementFieldSection("", AI.UserDivisionName)));

            replacementFields.Add(new ReplacementField("<TaxYear>", false,
                new ParaReplacementFieldSection("", hmrc.Year)));

            // The potential saving comes only from the adjusted route; the default result is used
            // solely to feed that calculation.
            double YRPot = adjustedResult.PotentialTaxSaving;
            replacementFields.Add(new ReplacementField("<YRPotTaxSave>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(YRPot, countryInfoPage.CurrencySymbol))));
            // This is the same saving multiplied before formatting, so a saving of 1,234 is shown
            // as 12,340 with the currency symbol.
            replacementFields.Add(new ReplacementField("<YRPotTaxSavex10>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(YRPot * 10, countryInfoPage.CurrencySymbol))));

            // The goodwill saving is calculated even when the project has no goodwill, so
            // "<GWSaving>" below still shows whatever amount the calculator returns in that case.
            double goodwillSaving = calculator.GoodwillSavings(project.Partners, illustrationPage.Options.SelectedPlanningOption,
                illustrationPage.Options.CompareGoodwillWithSalaryOrDividend, project.ERelief, project.GWill, hmrc);

            string GWillSavings = FormatDoubleToCurrency(goodwillSaving, countryInfoPage.CurrencySymbol);

            string GWillValue = FormatDoubleToCurrency(project.GWill, countryInfoPage.CurrencySymbol);
            string GWillText = "";
            // The goodwill sentence is only built when the goodwill value is positive, so a
            // project without goodwill never reaches the exception in the default branch and gets
            // an empty "<GWText>".
            if (project.GWill > 0)
            {
                // Each known planning option has its own wording around the same two amounts. An
                // option value outside these three throws, but only when goodwill is positive.
                switch (illustrationPage.Options.SelectedPlanningOption)
                {
                    case PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                        GWillText = "In addition, based upon an estimated goodwill value of " + GWillValue + " you may be able to save a further " + GWillSavings + " in tax on transferring your business into a limited company.";
                        break;
                    case PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                        GWillText = "In addition, based upon an estimated goodwill value of " + GWillValue + " you will be able to delay Capital Gains Tax of " + GWillSavings + " until an eventual sale occurs.";
                        break;
                    case PlanningOptionsOnGoodwill.AdvancedPlanning:
                        GWillText = "In addition, based upon an estimated goodwill value of " + GWillValue + " you may be able to save up to a further " + GWillSavings + " in tax by undertaking further advanced planning.";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            replacementFields.Add(new ReplacementField("<GWText>", false,
                new ParaReplacementFieldSection("", GWillText)));

            replacementFields.Add(new ReplacementField("<ServiceLevelName>", false,
                new ParaReplacementFieldSection("", illustrationPage.SelectedServiceLevelName + " Service")));

            replacementFields.Add(new ReplacementField("<ServiceLevelPrice>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(illustrationPage.SelectedServiceLevelPrice, countryInfoPage.CurrencySymbol))));

            // "<ServiceLevelSol1>" and "<ServiceLevelSol2>" both follow the same AddSolicitor
            // flag. The second one is an empty string, not a "without" phrase, when there is no
            // solicitor.
            string solicitorSupportText;
            if (illustrationPage.AddSolicitor)
                solicitorSupportText = "with solicitors support";
            else
                solicitorSupportText = "without solicitors support";
            replacementFields.Add(new ReplacementField("<ServiceLevelSol1>", false,
                new ParaReplacementFieldSection("", solicitorSupportText)));

            replacementFields.Add(new ReplacementField("<ServiceLevelSol2>", false,
                new ParaReplacementFieldSection("", illustrationPage.AddSolicitor ? " including the solicitors fees" : "")));

            replacementFields.Add(new ReplacementField("<GWSaving>", false,
                new ParaReplacementFieldSection("", GWillSavings)));

            // The percentage is written with its default ToString, so its decimal separator and
            // number of digits follow the current culture and the stored value.
            replacementFields.Add(new ReplacementField("<GWrate>", false,
                new ParaReplacementFieldSection("", illustrationPage.Options.GoodwillPercentages.ToString())));

            // The additional investment stays zero without goodwill. That keeps it out of
            // "<TotalPrice>", and "<GWAddInv>" below is left blank rather than showing a zero
            // amount.
            double GWillAdditionalInvestment = 0;
            if (project.GWill > 0)
            {
                GWillAdditionalInvestment = calculator.GoodwillAdditionalInvestment(goodwillSaving, illustrationPage.Options);
            }

            replacementFields.Add(new ReplacementField("<GWAddInv>", false,
                new ParaReplacementFieldSection("", (project.GWill > 0 ? FormatDoubleToCurrency(GWillAdditionalInvestment, countryInfoPage.CurrencySymbol) : ""))));

            // The signature tag always gets an entry: an image section when a signature exists,
            // otherwise an empty paragraph.
            if (signatureImage != null)
                replacementFields.Add(new ReplacementField("<Signature>", false,
                      new ImageReplacementFieldSection(signatureImage)));
            else
                replacementFields.Add(new ReplacementField("<Signature>", false,
                      new ParaReplacementFieldSection("", "")));

            replacementFields.Add(new ReplacementField("<ContactName>", false,
                new ParaReplacementFieldSection("", AI.UserName)));

            // The ∆ marker at the end of the legal-fee phrase is paired with the footnote in
            // "<ServiceLevelSol3>". Both are set only when AddSolicitor is true, so neither
            // appears on its own.
            string legalFeesText = "";
            if (illustrationPage.AddSolicitor)
                legalFeesText = "which includes " + FormatDoubleToCurrency(illustrationPage.SelectedServiceLevelLegalPrice, countryInfoPage.CurrencySymbol) + " legal fees∆";
            replacementFields.Add(new ReplacementField("<ServiceLevelSolInc>", false,
                new ParaReplacementFieldSection("", legalFeesText)));

            string solicitorEngagementNote = "";
            if (illustrationPage.AddSolicitor)
                solicitorEngagementNote = "∆ The engagement will be direct with our solicitor and the fee is fixed";
            replacementFields.Add(new ReplacementField("<ServiceLevelSol3>", false,
                new ParaReplacementFieldSection("", solicitorEngagementNote)));

            string goodwillFeeText;
            // With positive goodwill, "<GWText2>" becomes a section headed "Further Savings". Its
            // four paragraphs are joined with \r\n, and the goodwill percentage appears twice in
            // the fee paragraph. Without goodwill, both the heading and the text are empty.
            if (project.GWill > 0)
            {
                goodwillFeeText = "On top of this we identified that further savings could be made regarding the transfer of Goodwill to the new company.\r\n";
                goodwillFeeText += "Obviously at this stage, it is impossible to say how much work will be required to achieve this result. We also cannot guarantee exactly how much tax we will be able to save you, if any.\r\n";
                goodwillFeeText += "Although we could bill you based on the number of hours we spend on this project, I am sure that you don’t want any surprise bills. So in the spirit of our “No Surprises” fixed fee policy if we can save you " + GWillSavings + " your investment in our further services will be " + FormatDoubleToCurrency(GWillAdditionalInvestment, countryInfoPage.CurrencySymbol) + " plus VAT. If we are able to find even bigger tax savings as a result of our negotiations with H M Revenue & Customs we will invoice you " + illustrationPage.Options.GoodwillPercentages.ToString() + "% of the tax saved. And if we are unable to obtain this level of tax savings we will reduce our fee again to " + illustrationPage.Options.GoodwillPercentages.ToString() + "% of the tax saved.\r\n";
                goodwillFeeText += "In other words, we promise that we will save you significantly more in tax than our fees regardless of how long we need to spend negotiating with H M Revenue & Customs.\r\n";

                replacementFields.Add(new ReplacementField("<GWText2>", false,
                        new ParaReplacementFieldSection("Further Savings", goodwillFeeText)));
            }
            else
                replacementFields.Add(new ReplacementField("<GWText2>", false,
                        new ParaReplacementFieldSection("", "")));

            // The summary line has three outcomes. No goodwill gives "Not Applicable"; the
            // deferral option gives the "Delaying" wording; either of the other options keeps the
            // default wording.
            string goodwillSummaryLine = "Saving you additional tax on Goodwill";
            if (project.GWill > 0)
            {
                if (illustrationPage.Options.SelectedPlanningOption == PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale)
                    goodwillSummaryLine = "Delaying tax on Goodwill into the future";
            }
            else
                goodwillSummaryLine = "Not Applicable";

            replacementFields.Add(new ReplacementField("<GWText3>", false,
                new ParaReplacementFieldSection("", goodwillSummaryLine)));

            // The VAT rate is multiplied by 100 before being written, so a stored rate of 0.2
            // renders as "20".
            replacementFields.Add(new ReplacementField("<VAT>", false,
                new ParaReplacementFieldSection("", (hmrc.VAT * 100).ToString())));

            //Options Table
            List<TableCell> cells = new List<TableCell>();
            // The extras table has three columns and is filled as one flat list of cells. Each
            // group adds a heading row whose name cell is the only one with the true flag,
            // followed by empty tick and price cells, and then one row per item. The cell count
            // therefore stays a multiple of three.
            foreach (var extraGroup in extraGroups)
            {
                cells.Add(new TableCell(extraGroup.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left)); //Name
                cells.Add(new TableCell("", false, TableReplacementFieldSectionCell.CellAlignment.Left)); //tick
                cells.Add(new TableCell("", false, TableReplacementFieldSectionCell.CellAlignment.Left)); //price
                foreach (var optionalExtra in extraGroup.Items)
                {
                    cells.Add(new TableCell(optionalExtra.Name, false, TableReplacementFieldSectionCell.CellAlignment.Left)); //Name
                    // Selected extras are marked with a "√" character and unselected ones get an
                    // empty cell. The price is shown whether or not the item is selected.
                    cells.Add(new TableCell(optionalExtra.Selected ? "√" : "", false, TableReplacementFieldSectionCell.CellAlignment.Left)); //Tick
                    cells.Add(new TableCell(FormatDoubleToCurrency(optionalExtra.Price, countryInfoPage.CurrencySymbol), false, TableReplacementFieldSectionCell.CellAlignment.Right)); //Price
                }
            }

            // The 3 must match the number of cells added per row above, or rows would be split
            // across the wrong columns.
            replacementFields.Add(new ReplacementField("<OptionalExtras>", false, CreateTableFromCells(cells, 3)));

            // The total is the service level price plus the goodwill additional investment plus
            // the prices of selected extras only. For example, 1,000 + 500 + selected extras of
            // 200 and 50 gives 1,750. The figure is not rounded here, and this is the only field
            // built with a true flag.
            replacementFields.Add(new ReplacementField("<TotalPrice>", true,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(illustrationPage.SelectedServiceLevelPrice + GWillAdditionalInvestment +
                                                                       extraGroups.SelectMany(group => group.Items)
                                                                           .Where(extra => extra.Selected)
                                                                           .Select(extra => extra.Price)
                                                                           .Sum(), countryInfoPage.CurrencySymbol))));

            return replacementFields.ToArray();
        }

        /// <summary>
        /// Builds the direct debit form's fields by copying the bank details as they are passed,
        /// with no checking or reformatting.
        /// </summary>
        internal static ReplacementField[] GetDirectDebitReplacementFields(string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature)
        {
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            replacementFields.Add(new ReplacementField("<BankAccountName>", false,
                new ParaReplacementFieldSection("", bankAccountName)));

            replacementFields.Add(new ReplacementField("<accnumber>", false,
                new ParaReplacementFieldSection("", bankAccountNumber)));

            replacementFields.Add(new ReplacementField("<sortco>", false,
                new ParaReplacementFieldSection("", bankSortCode)));

            replacementFields.Add(new ReplacementField("<BankNameAddress>", false,
                new ParaReplacementFieldSection("", bankAddress)));

            // The date uses the current culture's short date format, unlike the spelled-out month
            // in the proposal's "<DateNow>".
            replacementFields.Add(new ReplacementField("<Date>", false,
                new ParaReplacementFieldSection("", DateTime.Now.ToShortDateString())));

            // This form uses the lowercase "<signature>" tag, so its template must spell the tag
            // that way rather than as the proposal's "<Signature>". An empty paragraph stands in
            // when there is no image.
            if (signature != null)
                replacementFields.Add(new ReplacementField("<signature>", false,
                      new ImageReplacementFieldSection(signature)));
            else
                replacementFields.Add(new ReplacementField("<signature>", false,
                      new ParaReplacementFieldSection("", "")));
            return replacementFields.ToArray();
        }

        /// <summary>
        /// Builds the standing order form's fields. It combines the client's bank details, the
        /// accountant's bank details from the company settings, and a monthly total recomputed from
        /// the illustration page.
        /// </summary>
        internal static ReplacementField[] GetStandingOrderReplacementFields(IApplicationInterface aI, CompanySettingsPage companySettings, CountryInfoPage countryInfoPage,
            ITPIllustrationPage illustrationPage, HMRCYear hmrc, ITaxCalculator calculator, string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature)
        {
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            // "<banknameaddress>" is filled from bankAddress; the bankName parameter is not placed
            // in any field.
            replacementFields.Add(new ReplacementField("<banknameaddress>", false,
                new ParaReplacementFieldSection("", bankAddress)));

            replacementFields.Add(new ReplacementField("<accountantbanknameaddress>", false,
                new ParaReplacementFieldSection("", companySettings.BankAddress)));

            replacementFields.Add(new ReplacementField("<divisionname>", false,
                new ParaReplacementFieldSection("", aI.UserDivisionName)));

            replacementFields.Add(new ReplacementField("<accountantbankaccountnumber>", false,
                new ParaReplacementFieldSection("", companySettings.BankAccountNumber)));

            replacementFields.Add(new ReplacementField("<accountantbanksortcode>", false,
                new ParaReplacementFieldSection("", companySettings.BankSortCode)));

            replacementFields.Add(new ReplacementField("<bankaccountname>", false,
                new ParaReplacementFieldSection("", bankAccountName)));

            replacementFields.Add(new ReplacementField("<accnumber>", false,
                new ParaReplacementFieldSection("", bankAccountNumber)));

            replacementFields.Add(new ReplacementField("<sortco>", false,
                new ParaReplacementFieldSection("", bankSortCode)));

            if (signature != null)
                replacementFields.Add(new ReplacementField("<signature>", false,
                      new ImageReplacementFieldSection(signature)));
            else
                replacementFields.Add(new ReplacementField("<signature>", false,
                      new ParaReplacementFieldSection("", "")));

            replacementFields.Add(new ReplacementField("<Date>", false,
                new ParaReplacementFieldSection("", DateTime.Now.ToShortDateString())));


            InternalProject project = illustrationPage.SelectedProject;

            // The goodwill saving and additional investment are recomputed with the same calls and
            // inputs as in the proposal method, so both documents derive the goodwill amount the
            // same way.
            double goodwillSaving = calculator.GoodwillSavings(project.Partners, illustrationPage.Options.SelectedPlanningOption,
                illustrationPage.Options.CompareGoodwillWithSalaryOrDividend, project.ERelief, project.GWill, hmrc);

            double GWillAdditionalInvestment = 0;
            if (project.GWill > 0)
            {
                GWillAdditionalInvestment = calculator.GoodwillAdditionalInvestment(goodwillSaving, illustrationPage.Options);
            }

            // Unlike the proposal, the extras here come from
            // illustrationPage.Options.OptionalExtraGroups, and the sum is rounded to a whole
            // number with ties away from zero. For example, 1,249.5 becomes 1,250 and 1,249.4
            // becomes 1,249.
            int total = (int)Math.Round(illustrationPage.SelectedServiceLevelPrice + GWillAdditionalInvestment +
                                        illustrationPage.Options.OptionalExtraGroups
                                            .SelectMany(group => group.Items)
                                            .Where(extra => extra.Selected)
                                            .Select(extra => extra.Price)
                                            .Sum(), MidpointRounding.AwayFromZero);

            // The same rounded integer feeds both the figure and the worded amount, so the two
            // always agree.
            replacementFields.Add(new ReplacementField("<MonthlyTotal>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(total, countryInfoPage.CurrencySymbol))));

            replacementFields.Add(new ReplacementField("<MonthlyTotalWorded>", false,
                new ParaReplacementFieldSection("", NumberToWords(total))));

            // The start date is always today's date in the short format, and the pay day and
            // number of months below are fixed at "1".
            replacementFields.Add(new ReplacementField("<startdate>", false,
                new ParaReplacementFieldSection("", DateTime.Now.ToShortDateString())));

            replacementFields.Add(new ReplacementField("<payday>", false,
                new ParaReplacementFieldSection("", "1")));

            replacementFields.Add(new ReplacementField("<PayMonths>", false,
                new ParaReplacementFieldSection("", "1")));

            return replacementFields.ToArray();
        }
    }
}
