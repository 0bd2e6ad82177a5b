/*
 * Builds the tag-to-text replacements for two parts of a proposal's tax workings, each as an array
 * of ReplacementField pairs of a tag such as <BusName> and a paragraph or table section. The
 * second-part method works on one selected partner. It takes the excluding figures from a helper
 * through out values, then runs salary, car benefit and dividend through the ITaxCalculator band
 * by band, with each result feeding the next, and ends with NIC and spouse fields from two more
 * helpers. The third-part method repeats the partner and spouse chains for every partner of the
 * selected project, builds one four-column table from them and adds summed totals.
 */
using Lib.Common.PDF;
using App.ITP.Common.Internals;
using Lib.Common.Pages;
using Lib.Common.Externals;
using System;
using System.Collections.Generic;
using System.Linq;
using App.ITP.Common.TaxCalculations;
using App.ITP.Common.Pages;

namespace App.ITP.Common.ProposalMode
{
    internal static partial class ProposalModeControllerFieldReplacer
    {
        #region Replacement fields

        #region Workings_2ndPart

        private static ReplacementField[] GetWorkingsSecondPartReplacementFields(ClientPage clientPage,
            ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, 
            ITaxCalculator calculator, InternalPartner selectedPartner, bool showPartnerName, Route route)
        {
            // Fields are appended as each figure is computed, and the returned array keeps that
            // order.
            List<ReplacementField> fields = new List<ReplacementField>();

            // Every paragraph section in this file is built with an empty first argument and the
            // text as the second.
            fields.Add(new ReplacementField("<BusName>", false,
                new ParaReplacementFieldSection("", clientPage.BusinessName)));

            // The symbol is placed here once, and each amount in this method is formatted with
            // string.Empty instead of a symbol. The third part passes the symbol into every
            // amount.
            fields.Add(new ReplacementField("<CurrencySymbol>", false,
                new ParaReplacementFieldSection("", countryInfoPage.CurrencySymbol)));

            #region TaxPayable_Excl

            int otherIncome;
            int totalIncome;
            int taxPayableExcluding;
            // The helper fills the three out values, which the including workings below depend on,
            // so it must run first. otherIncome feeds the unused-band calls and
            // taxPayableExcluding feeds the final tax figure for the business income.
            fields.AddRange(GetWorkingsSecondPartTaxPayableExcludingReplacementFields(hmrc, countryInfoPage, calculator, selectedPartner, showPartnerName, out otherIncome, out totalIncome, out taxPayableExcluding));

            #endregion

            #region TaxPayable_Incl

            // Salary depends on the route, the partner, the page's SalaryPer value and hmrc.ITPA.
            // It is rounded half away from zero, and that same int feeds GrossDividend, the income
            // total, both unused-band calls and both NIC calls.
            int salary = Convert.ToInt32(Math.Round(calculator.GetSalary(route, selectedPartner, illustrationPage.SummaryInput.SalaryPer, hmrc.ITPA), MidpointRounding.AwayFromZero));
            fields.Add(new ReplacementField("<Salary>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(salary, string.Empty))));

            // Car benefit comes from the partner's Inco and CarBik and is rounded the same way. It
            // counts toward total income and the unused-band calls. The employer NIC call further
            // down takes Inco and CarBik directly instead of this figure.
            int carBenefitInKind = Convert.ToInt32(Math.Round(calculator.CarBenefitInKind(selectedPartner.Inco, selectedPartner.CarBik), MidpointRounding.AwayFromZero));
            fields.Add(new ReplacementField("<CarBenefit>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(carBenefitInKind, string.Empty))));

            // GrossDividend takes the rounded salary as an argument, so salary must be computed
            // first. A different salary changes the dividend as well as the total.
            int grossDividend = Convert.ToInt32(Math.Round(calculator.GrossDividend(selectedPartner.RIncome, selectedPartner.SpDiv, salary, hmrc.CTCredit, hmrc.DivAll), MidpointRounding.AwayFromZero));
            fields.Add(new ReplacementField("<GrossDividend>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(grossDividend, string.Empty))));

            // totalIncome arrives from the excluding helper holding the figure it used, and
            // from here on it is the total income including salary, car benefit and gross
            // dividend. This must run after the helper fills it and before the allowance below. For
            // example, 10000 plus 8000 salary, 2000 car benefit and 30000 dividend gives 50000.
            totalIncome += salary + carBenefitInKind + grossDividend;

            // The allowance is computed on the including total, not on the excluding income, so it
            // may differ from the excluding allowance. Its truncated int feeds the taxable income
            // and both unused-band calls.
            int personalAllowanceInc = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalIncome);
            fields.Add(new ReplacementField("<PersonalAllowanceInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(personalAllowanceInc, string.Empty))));

            // The truncated taxable income is the base that every including band call below
            // divides up.
            int taxableIncomeInc = (int)calculator.TaxableIncome(totalIncome, personalAllowanceInc);
            fields.Add(new ReplacementField("<TaxableIncomeInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableIncomeInc, string.Empty))));

            // The basic-band amount is passed on to TaxedAt40Gross, DividendTaxedAt0 and
            // TaxedAt45Gross, so it must be computed before all three.
            int taxableAtITBasicInc = (int)calculator.TaxedAt20Gross(grossDividend, taxableIncomeInc, 0, 
                totalIncome, hmrc.ITHighBand, hmrc.ITPA, hmrc.DivAll);
            fields.Add(new ReplacementField("<TaxableAtITBasicInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtITBasicInc, string.Empty))));
            // Each income band's tax is TaxedAtTotal of the band amount and that band's rate from
            // hmrc. The higher and additional bands repeat this pairing with ITHigher and ITAdd.
            int taxedAtITBasicInc = (int)calculator.TaxedAtTotal(taxableAtITBasicInc, hmrc.ITBasic);
            fields.Add(new ReplacementField("<TaxedAtITBasicInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITBasicInc, string.Empty))));

            // The higher-band amount takes the basic-band amount, and both then feed
            // TaxedAt45Gross. The variable has no Inc suffix, but it fills the
            // <TaxableAtITHigherInc> tag.
            int taxableAtITHigher = (int)calculator.TaxedAt40Gross(grossDividend, taxableIncomeInc, 
                taxableAtITBasicInc, hmrc.ITHighBand, hmrc.ITAddBand);
            fields.Add(new ReplacementField("<TaxableAtITHigherInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtITHigher, string.Empty))));
            int taxedAtITHigher = (int)calculator.TaxedAtTotal(taxableAtITHigher, hmrc.ITHigher);
            fields.Add(new ReplacementField("<TaxedAtITHigherInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITHigher, string.Empty))));

            //start the dividend workings
            fields.Add(new ReplacementField("<CTDivs>", false,
                new ParaReplacementFieldSection("", (hmrc.CTDivs * 100).ToString())));
            // Both unused-band figures take salary, car benefit, the helper's otherIncome, the
            // including allowance and gross dividend. The basic figure uses ITHighBand and the
            // higher figure uses ITAddBand. Both are rounded to int, and only DividendTaxedAt325
            // uses them.
            int unBasicRateBeforeDiv = Convert.ToInt32(Math.Round(calculator.UnusedBasicRateBandsBeforeDiv(salary, carBenefitInKind, otherIncome, hmrc.ITHighBand, personalAllowanceInc, hmrc.DivAll, grossDividend), MidpointRounding.AwayFromZero));
            int unHigherRateBeforeDiv = Convert.ToInt32(Math.Round(calculator.UnusedHigherRateBandsBeforeDiv(salary, carBenefitInKind, otherIncome, hmrc.ITAddBand, personalAllowanceInc, hmrc.DivAll, grossDividend), MidpointRounding.AwayFromZero));
            // <CTDivs> above, this tag and <ARDivs> below print an hmrc rate multiplied by 100
            // with plain ToString, so a rate held as 0.2 shows as 20, with no currency formatting.
            fields.Add(new ReplacementField("<BRDivs>", false,
                new ParaReplacementFieldSection("", (hmrc.BRDivs * 100).ToString())));
            // The same basic unused-band call runs again here, without rounding. DividendTaxedAt0
            // receives this raw value, while DividendTaxedAt325 receives the rounded int, so the
            // two can differ by up to half a unit.
            double unusedBasicRateBandsBeforeDiv = calculator.UnusedBasicRateBandsBeforeDiv(salary, carBenefitInKind, otherIncome, hmrc.ITHighBand, personalAllowanceInc, hmrc.DivAll, grossDividend);
            // The zero-rate dividend amount depends on the basic-band amount and is passed to
            // DividendTaxedAt375 below.
            int taxableAtBRDivs = (int)calculator.DividendTaxedAt0(grossDividend, taxableIncomeInc, taxableAtITBasicInc, hmrc.ITHighBand, unusedBasicRateBandsBeforeDiv);
            fields.Add(new ReplacementField("<TaxableAtBRDivs>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtBRDivs, string.Empty))));
            // This dividend band is taxed through TaxedAtTotal with BRDivs, like the income bands,
            // and does not use CTCredit.
            int taxedAtBRDivs = (int)calculator.TaxedAtTotal(taxableAtBRDivs, hmrc.BRDivs);
            fields.Add(new ReplacementField("<TaxedAtBRDivs>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtBRDivs, string.Empty))));
            // This takes the gross dividend and the two rounded unused-band figures. Its result
            // goes with the zero-rate amount into DividendTaxedAt375.
            int taxableAtCTDivs = (int)calculator.DividendTaxedAt325(grossDividend, unBasicRateBeforeDiv, unHigherRateBeforeDiv);
            fields.Add(new ReplacementField("<TaxableAtCTDivs>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtCTDivs, string.Empty))));
            // The CTDivs and ARDivs bands are taxed through TaxedAtDividendTotal, which also takes
            // hmrc.CTCredit, unlike TaxedAtTotal.
            int taxedAtCTDivs = (int)calculator.TaxedAtDividendTotal(taxableAtCTDivs, hmrc.CTCredit, hmrc.CTDivs);
            fields.Add(new ReplacementField("<TaxedAtCTDivs>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtCTDivs, string.Empty))));
            fields.Add(new ReplacementField("<ARDivs>", false,
                new ParaReplacementFieldSection("", (hmrc.ARDivs * 100).ToString())));
            // This band comes last among the dividend bands because it takes both the zero-rate
            // amount and the CTDivs amount.
            int taxableAtARDivs = (int)calculator.DividendTaxedAt375(grossDividend, 
                taxableIncomeInc, taxableAtBRDivs, taxableAtCTDivs, hmrc.ITAddBand);
            fields.Add(new ReplacementField("<TaxableAtARDivs>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtARDivs, string.Empty))));
            int taxedAtARDivs = (int)calculator.TaxedAtDividendTotal(taxableAtARDivs, 
                hmrc.CTCredit, hmrc.ARDivs);
            fields.Add(new ReplacementField("<TaxedAtARDivs>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtARDivs, string.Empty))));
            //end the dividend workings

            int taxableAtITAddInc = (int)calculator.TaxedAt45Gross(grossDividend, taxableIncomeInc, taxableAtITBasicInc, 
                taxableAtITHigher, hmrc.ITAddBand);
            fields.Add(new ReplacementField("<TaxableAtITAddInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtITAddInc, string.Empty))));
            // The additional-band amount above takes the basic and higher amounts. It uses none of
            // the dividend figures even though it is computed after them.
            int taxedAtITAddInc = (int)calculator.TaxedAtTotal(taxableAtITAddInc, hmrc.ITAdd);
            fields.Add(new ReplacementField("<TaxedAtITAddInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITAddInc, string.Empty))));

            // The six taxed amounts go in as basic, zero-rate dividend, higher, additional, CTDivs
            // and ARDivs. The ints widen to double in the array.
            int taxPayableTotalInc = (int)calculator.TotalTaxPayable(new double[] { taxedAtITBasicInc, taxedAtBRDivs, taxedAtITHigher, taxedAtITAddInc, taxedAtCTDivs, taxedAtARDivs });
            fields.Add(new ReplacementField("<TaxPayableIncluding>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxPayableTotalInc, string.Empty))));

            // This combines the tax from the excluding workings, returned through
            // taxPayableExcluding, with the including total. The result fills <TaxPayableTotal>,
            // not <TaxPayableIncluding>.
            int taxPayableForBusinessIncome = (int)calculator.TaxPayableForBusinessIncome(taxPayableExcluding, taxPayableTotalInc);
            // The third part computes the same combined figure for each partner and sums it into
            // <TotalIncomeTax>.
            fields.Add(new ReplacementField("<TaxPayableTotal>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxPayableForBusinessIncome, string.Empty))));

            #endregion

            #region ClassNIC

            // Employee NIC uses only the rounded salary, with 0 for the two trailing arguments,
            // and is truncated to int.
            int classINICTotal = (int)calculator.ClassIEmployeesNIC(salary, hmrc, 0, 0);
            fields.Add(new ReplacementField("<ClassINICTotal>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(classINICTotal, string.Empty))));

            // Employer NIC takes the rounded salary plus the partner's raw Inco and CarBik. It is
            // truncated here, whereas the third part keeps it as double.
            int classIANICTotal = (int)calculator.ClassIAEmployersNIC(salary, selectedPartner.Inco, selectedPartner.CarBik, hmrc, 0);
            fields.Add(new ReplacementField("<ClassIANICTotal>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(classIANICTotal, string.Empty))));
            #endregion

            #region SpouseWorkings

            int otherIncomeSpouse;
            int taxPayableExcludingSpouse;
            // The spouse excluding helper must run first, because the including helper needs the
            // otherIncomeSpouse and taxPayableExcludingSpouse values it sets.
            fields.AddRange(GetWorkingsSecondPartSpouseTaxPayableExcludingReplacementFields(hmrc, calculator, selectedPartner, showPartnerName, out otherIncomeSpouse, out taxPayableExcludingSpouse));
            fields.AddRange(GetWorkingsSecondPartSpouseTaxPayableIncludingReplacementFields(hmrc, calculator, selectedPartner, otherIncomeSpouse, taxPayableExcludingSpouse));

            #endregion

            // ToArray returns a new array, so the list is not exposed to the caller.
            return fields.ToArray();
        }

        #endregion //Workings_2ndPart

        #region Workings_3rdPart


        /// <summary>
        /// Builds the all-partner summary. Each partner gets a row with income tax for business
        /// income, employee NIC and employer NIC, followed by a row for that partner's spouse that
        /// carries only tax. The three partner columns are then totalled. The route and SalaryPer
        /// value apply to every partner. A project with no partners gives a table with no cells and
        /// sums of zero.
        /// </summary>
        private static ReplacementField[] GetWorkingsThirdPartReplacementFields(ClientPage clientPage, 
            ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, 
            ITaxCalculator calculator, Route route)
        {
            List<ReplacementField> fields = new List<ReplacementField>();

            fields.Add(new ReplacementField("<BusName>", false,
                new ParaReplacementFieldSection("", clientPage.BusinessName)));

            // Each row adds exactly four cells, and the spouse row is padded with two empty ones,
            // to match the 4 passed to CreateTableFromCells.
            List<TableCell> cells = new List<TableCell>();
            InternalProject project = illustrationPage.SelectedProject;
            // Every array below has one slot per partner, and index i always refers to
            // Partners[i]. otherIncome is copied from each partner's OIncome up front.
            int[] otherIncome = project.Partners.Select(partner => partner.OIncome).ToArray();
            int[] incomeAllowance = new int[project.Partners.Length];
            int[] income = new int[project.Partners.Length];
            int[] current20Band = new int[project.Partners.Length];
            int[] taxedAt20 = new int[project.Partners.Length];
            int[] current40Band = new int[project.Partners.Length];
            int[] taxedAt40 = new int[project.Partners.Length];
            int[] current45Band = new int[project.Partners.Length];
            int[] taxedAt45 = new int[project.Partners.Length];
            int[] taxPayableExcludingDividends = new int[project.Partners.Length];
            int[] salary = new int[project.Partners.Length];
            int[] grossDividend = new int[project.Partners.Length];
            int[] carBenefitInKind = new int[project.Partners.Length];
            int[] totalIncomeInc = new int[project.Partners.Length];
            int[] personalAllowanceInc = new int[project.Partners.Length];
            int[] taxableIncomeInc = new int[project.Partners.Length];
            int[] unBasicRateBeforeDiv = new int[project.Partners.Length];
            int[] unHigherRateBeforeDiv = new int[project.Partners.Length];
            int[] taxableAtBRDivs = new int[project.Partners.Length];
            int[] taxedAtBRDivs = new int[project.Partners.Length];
            int[] taxableAt20Gross = new int[project.Partners.Length];
            int[] taxedAt20Gross = new int[project.Partners.Length];
            int[] taxableAt40Gross = new int[project.Partners.Length];
            int[] taxedAt40Gross = new int[project.Partners.Length];
            double[] unusedBasicRateBandsBeforeDiv = new double[project.Partners.Length];
            int[] taxableAt325 = new int[project.Partners.Length];
            int[] taxedAt325 = new int[project.Partners.Length];
            int[] taxableAt45 = new int[project.Partners.Length];
            int[] taxedAt45Gross = new int[project.Partners.Length];
            int[] taxableAt375 = new int[project.Partners.Length];
            int[] taxedAt375 = new int[project.Partners.Length];
            int[] taxPayableIncludingDividends = new int[project.Partners.Length];
            int[] taxPayableForBusinessIncome = new int[project.Partners.Length];
            int[] classINIC = new int[project.Partners.Length];
            double[] classIANIC = new double[project.Partners.Length];

            // spouseIncome and the arrays prefixed standard hold the spouse workings, keyed by the
            // same partner index.
            int[] spouseIncome = new int[project.Partners.Length];

            int[] standardIncomeAllowance = new int[project.Partners.Length];
            int[] standardTaxableIncome = new int[project.Partners.Length];
            int[] payCurrent20 = new int[project.Partners.Length];
            int[] standardTaxedAt20 = new int[project.Partners.Length];
            int[] standardTaxable40 = new int[project.Partners.Length];
            int[] standardTaxedAt40 = new int[project.Partners.Length];
            int[] standardTaxable45 = new int[project.Partners.Length];
            int[] standardTaxedAt45 = new int[project.Partners.Length];
            int[] standardTaxPayableExcludingDividends = new int[project.Partners.Length];

            int[] standardGrossDividend = new int[project.Partners.Length];
            int[] standardTotalIncomeInc = new int[project.Partners.Length];
            int[] standardPersonalAllowanceInc = new int[project.Partners.Length];
            int[] standardTaxableIncomeInc = new int[project.Partners.Length];
            int[] standardUnBasicRateBeforeDiv = new int[project.Partners.Length];
            int[] standardUnHigherRateBeforeDiv = new int[project.Partners.Length];
            int[] standardTaxableAt20Gross = new int[project.Partners.Length];
            int[] standardTaxedAt20Gross = new int[project.Partners.Length];
            int[] standardTaxableAt40Gross = new int[project.Partners.Length];
            int[] standardTaxedAt40Gross = new int[project.Partners.Length];
            int[] standardTaxableBRDivs = new int[project.Partners.Length];
            int[] standardTaxedAtBRDivs = new int[project.Partners.Length];
            int[] standardTaxable325 = new int[project.Partners.Length];
            int[] standardTaxedAt325 = new int[project.Partners.Length];
            int[] standardTaxable45Gross = new int[project.Partners.Length];
            int[] standardTaxedAt45Gross = new int[project.Partners.Length];
            int[] standardTaxable375 = new int[project.Partners.Length];
            int[] standardTaxedAt375 = new int[project.Partners.Length];

            // These two hold each spouse's including total and the combined figure shown in the
            // spouse row.
            int[] standardTotalTaxPayable = new int[project.Partners.Length];
            int[] spouseTotalTaxPayable = new int[project.Partners.Length];

            // Each pass fills index i of every array and adds eight cells, the partner row then
            // the spouse row, so three partners give 24 cells in six rows.
            for (int i = 0; i < project.Partners.Length; i++)
            {
                // The excluding workings run on OIncome alone: allowance, taxable income, then
                // three bands starting from 0.
                incomeAllowance[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, otherIncome[i]);
                income[i] = (int)calculator.TaxableIncome(otherIncome[i], incomeAllowance[i]);
                // The excluding path uses TaxedAt20, TaxedAt40 and TaxedAt45, not the Gross
                // variants. The basic amount feeds TaxedAt40, while TaxedAt45 needs only the
                // income and ITAddBand.
                current20Band[i] = (int)calculator.TaxedAt20(income[i], 0, hmrc.ITHighBand);
                taxedAt20[i] = (int)calculator.TaxedAtTotal(current20Band[i], hmrc.ITBasic);
                current40Band[i] = (int)calculator.TaxedAt40(income[i], 0, current20Band[i], hmrc.ITHighBand, hmrc.ITAddBand);
                taxedAt40[i] = (int)calculator.TaxedAtTotal(current40Band[i], hmrc.ITHigher);
                current45Band[i] = (int)calculator.TaxedAt45(income[i], hmrc.ITAddBand);
                taxedAt45[i] = (int)calculator.TaxedAtTotal(current45Band[i], hmrc.ITAdd);
                // Only the three excluding band taxes are added, and the result is later combined
                // with the including total.
                taxPayableExcludingDividends[i] = (int)calculator.TotalTaxPayable(new double[] { taxedAt20[i], taxedAt40[i], taxedAt45[i] });

                // These mirror the second part's including workings for this partner. Salary,
                // dividend and car benefit are each rounded half away from zero, and salary[i]
                // must exist before the dividend call.
                salary[i] = Convert.ToInt32(Math.Round(calculator.GetSalary(route, project.Partners[i], illustrationPage.SummaryInput.SalaryPer, hmrc.ITPA), MidpointRounding.AwayFromZero));
                grossDividend[i] = Convert.ToInt32(Math.Round(calculator.GrossDividend(project.Partners[i].RIncome, project.Partners[i].SpDiv, 
                    salary[i], hmrc.CTCredit, hmrc.DivAll), MidpointRounding.AwayFromZero));
                carBenefitInKind[i] = Convert.ToInt32(Math.Round(calculator.CarBenefitInKind(
                    project.Partners[i].Inco, project.Partners[i].CarBik), MidpointRounding.AwayFromZero));
                // The total adds OIncome directly. For example, 8000 salary, 2000 car benefit,
                // 10000 other income and 30000 dividend give 50000. The allowance is then
                // recomputed on that total.
                totalIncomeInc[i] = salary[i] + carBenefitInKind[i] + project.Partners[i].OIncome + grossDividend[i];
                personalAllowanceInc[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalIncomeInc[i]);
                taxableIncomeInc[i] = (int)calculator.TaxableIncome(totalIncomeInc[i], personalAllowanceInc[i]);
                // The band chain runs in the same order as in the second part. The basic amount
                // feeds the higher, zero-rate dividend and additional calls.
                taxableAt20Gross[i] = (int)calculator.TaxedAt20Gross(grossDividend[i], taxableIncomeInc[i], 0,
                    totalIncomeInc[i], hmrc.ITHighBand, hmrc.ITPA, hmrc.DivAll);
                taxedAt20Gross[i] = (int)calculator.TaxedAtTotal(taxableAt20Gross[i], hmrc.ITBasic);
                taxableAt40Gross[i] = (int)calculator.TaxedAt40Gross(grossDividend[i], taxableIncomeInc[i], taxableAt20Gross[i], hmrc.ITHighBand, hmrc.ITAddBand);
                taxedAt40Gross[i] = (int)calculator.TaxedAtTotal(taxableAt40Gross[i], hmrc.ITHigher);
                // These rounded unused-band figures feed only DividendTaxedAt325.
                unBasicRateBeforeDiv[i] = Convert.ToInt32(Math.Round(calculator.UnusedBasicRateBandsBeforeDiv(salary[i], carBenefitInKind[i], 
                    project.Partners[i].OIncome, hmrc.ITHighBand, personalAllowanceInc[i], hmrc.DivAll, grossDividend[i]), MidpointRounding.AwayFromZero));
                unHigherRateBeforeDiv[i] = Convert.ToInt32(Math.Round(calculator.UnusedHigherRateBandsBeforeDiv(salary[i], carBenefitInKind[i], 
                    project.Partners[i].OIncome, hmrc.ITAddBand, personalAllowanceInc[i], hmrc.DivAll, grossDividend[i]), MidpointRounding.AwayFromZero));
                // The raw, unrounded basic figure feeds DividendTaxedAt0, as in the second part.
                unusedBasicRateBandsBeforeDiv[i] = calculator.UnusedBasicRateBandsBeforeDiv(salary[i], carBenefitInKind[i],
                   project.Partners[i].OIncome, hmrc.ITHighBand, personalAllowanceInc[i], hmrc.DivAll, grossDividend[i]);
                taxableAtBRDivs[i] = (int)calculator.DividendTaxedAt0(grossDividend[i], taxableIncomeInc[i], taxableAt20Gross[i], hmrc.ITHighBand, unusedBasicRateBandsBeforeDiv[i]);
                taxedAtBRDivs[i] = (int)calculator.TaxedAtTotal(taxableAtBRDivs[i], hmrc.BRDivs);
                taxableAt325[i] = (int)calculator.DividendTaxedAt325(grossDividend[i], unBasicRateBeforeDiv[i], unHigherRateBeforeDiv[i]);
                taxedAt325[i] = (int)calculator.TaxedAtDividendTotal(taxableAt325[i], hmrc.CTCredit, hmrc.CTDivs);
                taxableAt375[i] = (int)calculator.DividendTaxedAt375(grossDividend[i], taxableIncomeInc[i], taxableAtBRDivs[i], taxableAt325[i], hmrc.ITAddBand);
                taxedAt375[i] = (int)calculator.TaxedAtDividendTotal(taxableAt375[i], hmrc.CTCredit, hmrc.ARDivs);
                taxableAt45[i] = (int)calculator.TaxedAt45Gross(grossDividend[i], taxableIncomeInc[i], taxableAt20Gross[i], taxableAt40Gross[i], hmrc.ITAddBand);
                taxedAt45Gross[i] = (int)calculator.TaxedAtTotal(taxableAt45[i], hmrc.ITAdd);
                // The six taxed amounts go in the same order as in the second part, and the next
                // line combines them with the excluding total.
                taxPayableIncludingDividends[i] = (int)calculator.TotalTaxPayable(new double[]{taxedAt20Gross[i], taxedAtBRDivs[i], taxedAt40Gross[i], taxedAt45Gross[i], taxedAt325[i], taxedAt375[i]});
                taxPayableForBusinessIncome[i] = (int)calculator.TaxPayableForBusinessIncome(taxPayableExcludingDividends[i], taxPayableIncludingDividends[i]);
                classINIC[i] = (int)calculator.ClassIEmployeesNIC(salary[i], hmrc, 0, 0);
                // Employer NIC is kept as double without truncation, so its cell and its total use
                // the unrounded figure, unlike the int columns.
                classIANIC[i] = calculator.ClassIAEmployersNIC(
                    salary[i], project.Partners[i].Inco, project.Partners[i].CarBik, hmrc, 0);

                // Each name cell has the flag set to true and each amount cell has it set to
                // false. Amounts carry the currency symbol from the country page.
                cells.Add(new TableCell(project.Partners[i].Name, true, TableReplacementFieldSectionCell.CellAlignment.left));
                cells.Add(new TableCell(FormatDoubleToCurrency(taxPayableForBusinessIncome[i], countryInfoPage.CurrencySymbol), false, TableReplacementFieldSectionCell.CellAlignment.left));
                cells.Add(new TableCell(FormatDoubleToCurrency(classINIC[i], countryInfoPage.CurrencySymbol), false, TableReplacementFieldSectionCell.CellAlignment.left));
                cells.Add(new TableCell(FormatDoubleToCurrency(classIANIC[i], countryInfoPage.CurrencySymbol), false, TableReplacementFieldSectionCell.CellAlignment.left));

                // The spouse workings start from SpIncome and use no salary or car benefit.
                spouseIncome[i] = project.Partners[i].SpIncome;


                // The spouse excluding chain mirrors the partner's but runs on SpIncome.
                standardIncomeAllowance[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, spouseIncome[i]);
                standardTaxableIncome[i] = (int)calculator.TaxableIncome(spouseIncome[i], standardIncomeAllowance[i]);
                payCurrent20[i] = (int)calculator.TaxedAt20(standardTaxableIncome[i], 0, hmrc.ITHighBand);
                standardTaxedAt20[i] = (int)calculator.TaxedAtTotal(payCurrent20[i], hmrc.ITBasic);
                standardTaxable40[i] = (int)calculator.TaxedAt40(standardTaxableIncome[i], 0, payCurrent20[i], hmrc.ITHighBand, hmrc.ITAddBand);
                standardTaxedAt40[i] = (int)calculator.TaxedAtTotal(standardTaxable40[i], hmrc.ITHigher);
                standardTaxable45[i] = (int)calculator.TaxedAt45(standardTaxableIncome[i], hmrc.ITAddBand);
                standardTaxedAt45[i] = (int)calculator.TaxedAtTotal(standardTaxable45[i], hmrc.ITAdd);
                standardTaxPayableExcludingDividends[i] = (int)calculator.TotalTaxPayable(new double[] { standardTaxedAt20[i], standardTaxedAt40[i], standardTaxedAt45[i] });

                // GrossDividendSpouse gets the partner's RIncome and SpDiv, with 0 where the
                // partner's call passes salary. The spouse total is this dividend plus SpIncome.
                standardGrossDividend[i] = Convert.ToInt32(Math.Round(calculator.GrossDividendSpouse(project.Partners[i].RIncome, project.Partners[i].SpDiv,
                    0, hmrc.CTCredit, hmrc.DivAll), MidpointRounding.AwayFromZero));
                standardTotalIncomeInc[i] = standardGrossDividend[i] + spouseIncome[i];
                standardPersonalAllowanceInc[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, standardTotalIncomeInc[i]);
                standardTaxableIncomeInc[i] = (int)calculator.TaxableIncome(standardTotalIncomeInc[i], standardPersonalAllowanceInc[i]);
                // The unused-band calls pass 0, 0 where the partner's calls pass salary and car
                // benefit. Their rounded results feed only DividendTaxedAt325.
                standardUnBasicRateBeforeDiv[i] = Convert.ToInt32(Math.Round(calculator.UnusedBasicRateBandsBeforeDiv(0, 0,
                    spouseIncome[i], hmrc.ITHighBand, standardPersonalAllowanceInc[i], hmrc.DivAll, standardGrossDividend[i]), MidpointRounding.AwayFromZero));
                standardUnHigherRateBeforeDiv[i] = Convert.ToInt32(Math.Round(calculator.UnusedHigherRateBandsBeforeDiv(0, 0,
                    spouseIncome[i], hmrc.ITAddBand, standardPersonalAllowanceInc[i], hmrc.DivAll, standardGrossDividend[i]), MidpointRounding.AwayFromZero));

                standardTaxableAt20Gross[i] = (int)calculator.TaxedAt20Gross(standardGrossDividend[i], standardTaxableIncomeInc[i], 0,
                    standardTotalIncomeInc[i], hmrc.ITHighBand, hmrc.ITPA, hmrc.DivAll);

                standardTaxedAt20Gross[i] = (int)calculator.TaxedAtTotal(standardTaxableAt20Gross[i], hmrc.ITBasic);
                standardTaxableAt40Gross[i] = (int)calculator.TaxedAt40Gross(standardGrossDividend[i], standardTaxableIncomeInc[i],
                    standardTaxableAt20Gross[i], hmrc.ITHighBand, hmrc.ITAddBand);
                standardTaxedAt40Gross[i] = (int)calculator.TaxedAtTotal(standardTaxableAt40Gross[i], hmrc.ITHigher);
                // The unused basic figure is computed inline here, unrounded, so DividendTaxedAt0
                // receives the raw value, as it does on the partner path.
                standardTaxableBRDivs[i] = (int)calculator.DividendTaxedAt0(standardGrossDividend[i], standardTaxableIncomeInc[i],
                    standardTaxableAt20Gross[i], hmrc.ITHighBand, calculator.UnusedBasicRateBandsBeforeDiv(0, 0,
                    spouseIncome[i], hmrc.ITHighBand, standardPersonalAllowanceInc[i], hmrc.DivAll, standardGrossDividend[i]));
                standardTaxedAtBRDivs[i] = (int)calculator.TaxedAtTotal(standardTaxableBRDivs[i], hmrc.BRDivs);

                standardTaxable325[i] = (int)calculator.DividendTaxedAt325(standardGrossDividend[i],
                    standardUnBasicRateBeforeDiv[i], standardUnHigherRateBeforeDiv[i]);
                standardTaxedAt325[i] = (int)calculator.TaxedAtDividendTotal(standardTaxable325[i], hmrc.CTCredit, hmrc.CTDivs);

                standardTaxable45Gross[i] = (int)calculator.TaxedAt45Gross(standardGrossDividend[i], standardTaxableIncomeInc[i],
                    standardTaxableAt20Gross[i], standardTaxableAt40Gross[i], hmrc.ITAddBand);
                standardTaxedAt45Gross[i] = (int)calculator.TaxedAtTotal(standardTaxable45Gross[i], hmrc.ITAdd);

                standardTaxable375[i] = (int)calculator.DividendTaxedAt375(standardGrossDividend[i],
                    standardTaxableIncomeInc[i], standardTaxableBRDivs[i], standardTaxable325[i], hmrc.ITAddBand);
                standardTaxedAt375[i] = (int)calculator.TaxedAtDividendTotal(standardTaxable375[i], hmrc.CTCredit, hmrc.ARDivs);

                // The six spouse taxed amounts are listed in the same order as the partner's.
                standardTotalTaxPayable[i] = (int)calculator.TotalTaxPayable(new double[]
                {
                            standardTaxedAt20Gross[i], standardTaxedAtBRDivs[i],
                            standardTaxedAt40Gross[i], standardTaxedAt45Gross[i],
                            standardTaxedAt325[i], standardTaxedAt375[i]
                });

                // Excluding and including totals are combined through the same
                // TaxPayableForBusinessIncome call used for partners.
                spouseTotalTaxPayable[i] = (int)calculator.TaxPayableForBusinessIncome(standardTaxPayableExcludingDividends[i], standardTotalTaxPayable[i]);
                // The spouse row prefixes the partner's name and carries only the tax.
                cells.Add(new TableCell("Spouse of " + project.Partners[i].Name, true, TableReplacementFieldSectionCell.CellAlignment.left));
                cells.Add(new TableCell(FormatDoubleToCurrency(spouseTotalTaxPayable[i], countryInfoPage.CurrencySymbol), false, TableReplacementFieldSectionCell.CellAlignment.left));
                // These two empty cells keep the spouse row at four cells, so the next partner's
                // row stays aligned.
                cells.Add(new TableCell("", false, TableReplacementFieldSectionCell.CellAlignment.left));
                cells.Add(new TableCell("", false, TableReplacementFieldSectionCell.CellAlignment.left));

            }

            // The table is built once, after the loop, with partner and spouse rows interleaved.
            fields.Add(new ReplacementField("<PartnerInformation>", false,
                CreateTableFromCells(cells, 4)));

            // The totals cover partner rows only, and spouse tax is not added. Enumerable.Sum over
            // int throws OverflowException if the total exceeds the int range.
            fields.Add(new ReplacementField("<TotalIncomeTax>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxPayableForBusinessIncome.Sum(), countryInfoPage.CurrencySymbol))));

            fields.Add(new ReplacementField("<TotalClassINIC>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(classINIC.Sum(), countryInfoPage.CurrencySymbol))));

            // This is a double sum of the unrounded employer NIC values, so it can include
            // fractions that the int totals cannot.
            fields.Add(new ReplacementField("<TotalClassIANIC>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(classIANIC.Sum(), countryInfoPage.CurrencySymbol))));

            // The fields come back in the order added: business name, partner table, then the
            // three totals.
            return fields.ToArray();
        }

        #endregion //Workings_3rdPart
        #endregion //Replacement fields
    }
}
