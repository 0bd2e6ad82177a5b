/*
 * Builds the replacement fields that fill the workings sections of a proposal document for the
 * salary, dividend and adjusted ("your") routes. Each field pairs a placeholder tag such as
 * <Salary> with a paragraph or a table that takes its place. The salary route does its income tax
 * and NIC arithmetic here through the ITaxCalculator, band by band. The dividend and adjusted
 * routes hand off to shared first, second and third part builders in the same partial class,
 * passing a Route value. Second parts work on one selected partner, and third parts cover every
 * partner of the page's selected project.
 */
using AF.Common;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;
using Lib.Common.Externals;
using Lib.Common.PDF;
using Lib.Common.Pages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.ITP.Common.ProposalMode
{
    internal static partial class ProposalModeControllerFieldReplacer
    {
        /// <summary>
        /// Builds one partner's salary route workings. It takes that partner's income and tax from
        /// the shared helper, adds the salary and car benefit on top, and reworks the tax bands on
        /// the new total. It then sets the difference against the helper's figure and adds Class 1
        /// and 1A NIC on the salary. showPartnerName is only passed on to the helper.
        /// </summary>
        internal static ReplacementField[] GetWorkingsSalaryRouteSecondPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator, InternalPartner selectedPartner, bool showPartnerName)
        {
            List<ReplacementField> fieldsList = new List<ReplacementField>();

            fieldsList.Add(new ReplacementField("<BusName>", false, new ParaReplacementFieldSection("", clientPage.BusinessName)));

            fieldsList.Add(new ReplacementField("<CurrencySymbol>", false, new ParaReplacementFieldSection("", countryInfoPage.CurrencySymbol)));

            // The helper's fields go into the list before this route's figures, and two of its out
            // values feed the steps below. totalPersonalIncome is the base that salary and car
            // benefit are added to, and taxPayableExcluding is compared with the tax including
            // them. Its first out value is discarded.
            fieldsList.AddRange(GetWorkingsSecondPartTaxPayableExcludingReplacementFields(hmrc, countryInfoPage, calculator, selectedPartner, showPartnerName, out _, out int totalPersonalIncome, out int taxPayableExcluding));

            // Rounded half away from zero before the int cast, so 20,000.5 becomes 20,001 rather
            // than the 20,000 that Math.Round's default banker's rounding gives. This rounded
            // salary is reused in total income and in both NIC calculations.
            int salary = (int)Math.Round(calculator.GetSalary(Route.Salary, selectedPartner, illustrationPage.SummaryInput.SalaryPer, hmrc.ITPA), MidpointRounding.AwayFromZero);
            // Only the number is passed to the formatter here, because the symbol fills its own
            // <CurrencySymbol> field; the third part passes the symbol in instead.
            fieldsList.Add(new ReplacementField("<Salary>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(salary))));

            int carBenifitInKind = (int)Math.Round(calculator.CarBenefitInKind(selectedPartner.Inco, selectedPartner.CarBik), MidpointRounding.AwayFromZero);
            fieldsList.Add(new ReplacementField("<CarBenefit>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(carBenifitInKind))));

            // Worked example: personal income 30,000, salary 20,001 and car benefit 3,000 give
            // 53,001, which drives the allowance and every band below.
            int totalIncome = totalPersonalIncome + salary + carBenifitInKind;

            // The allowance is worked out from the total including salary and car benefit, so it
            // depends on the salary chosen. The int cast truncates toward zero, so 12,000.9
            // becomes 12,000.
            int adjustedPersonalAllowance = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalIncome);
            fieldsList.Add(new ReplacementField("<PersonalAllowanceInc>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(adjustedPersonalAllowance))));

            int taxableIncome = (int)calculator.TaxableIncome(totalIncome, adjustedPersonalAllowance);
            fieldsList.Add(new ReplacementField("<TaxableIncomeInc>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableIncome))));

            // The bands must be worked out in this order. The higher band call takes the basic
            // band amount found here, and each TaxedAtTotal applies an hmrc rate to the band
            // amount just before it.
            int taxableAtITBasicInc = (int)calculator.TaxedAt20(taxableIncome, 0, hmrc.ITHighBand);
            fieldsList.Add(new ReplacementField("<TaxableAtITBasicInc>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtITBasicInc))));

            int taxedAtITBasicInc = (int)calculator.TaxedAtTotal(taxableAtITBasicInc, hmrc.ITBasic);
            fieldsList.Add(new ReplacementField("<TaxedAtITBasicInc>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITBasicInc))));

            int taxableAtITHigherInc = (int)calculator.TaxedAt40(taxableIncome, 0, taxableAtITBasicInc, hmrc.ITHighBand, hmrc.ITAddBand);
            fieldsList.Add(new ReplacementField("<TaxableAtITHigherInc>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtITHigherInc))));

            int taxedAtITHigherInc = (int)calculator.TaxedAtTotal(taxableAtITHigherInc, hmrc.ITHigher);
            fieldsList.Add(new ReplacementField("<TaxedAtITHigherInc>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITHigherInc))));

            // The additional band is derived from taxable income and the additional band threshold
            // alone, without the lower band amounts.
            int taxableAtITAddInc = (int)calculator.TaxedAt45(taxableIncome, hmrc.ITAddBand);
            fieldsList.Add(new ReplacementField("<TaxableAtITAddInc>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtITAddInc))));

            int taxedAtITAddInc = (int)calculator.TaxedAtTotal(taxableAtITAddInc, hmrc.ITAdd);
            fieldsList.Add(new ReplacementField("<TaxedAtITAddInc>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITAddInc))));

            // Each band tax passed in has already been truncated by its own int cast.
            int taxPayableIncluding = (int)calculator.TotalTaxPayable(taxedAtITBasicInc, taxedAtITHigherInc, taxedAtITAddInc);
            fieldsList.Add(new ReplacementField("<TaxPayableIncluding>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxPayableIncluding))));

            // The tax payable excluding, taken from the shared helper, is taken off the tax payable
            // including above. The result is the headline tax figure for this partner.
            int taxPayableTotal = (int)calculator.TaxPayableForBusinessIncome(taxPayableExcluding, taxPayableIncluding);
            fieldsList.Add(new ReplacementField("<TaxPayableTotal>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxPayableTotal))));

            // Replace <ClassINICTotal>
            int classINICTotal = (int)calculator.ClassIEmployeesNIC(salary, hmrc);
            // Employees' NIC is computed on the rounded salary alone, while the employer figure
            // below also takes the partner's Inco and CarBik, the same inputs the car benefit
            // used.
            fieldsList.Add(new ReplacementField("<ClassINICTotal>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(classINICTotal))));

            // Replace <ClassIANICTotal>
            int classIANICTotal = (int)calculator.ClassIAEmployersNIC(salary, selectedPartner.Inco, selectedPartner.CarBik, hmrc);
            // Truncated to an int here, whereas the third part keeps this figure as a double
            // before formatting and summing it.
            fieldsList.Add(new ReplacementField("<ClassIANICTotal>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(classIANICTotal))));

            return fieldsList.ToArray();
        }



        /// <summary>
        /// Builds the all-partner salary route summary. For each partner of the selected project it
        /// works out tax on other income alone and tax with salary and car benefit added, then
        /// compares the two. It returns a four-column table with one row per partner, plus three
        /// totals.
        /// </summary>
        internal static ReplacementField[] GetWorkingsSalaryRouteThirdPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            List<ReplacementField> fieldsList = new List<ReplacementField>();

            fieldsList.Add(new ReplacementField("<BusName>", false, new ParaReplacementFieldSection("", clientPage.BusinessName)));

            InternalProject project = illustrationPage.SelectedProject;
            // Other income by partner index. The loop relies on this array lining up with
            // project.Partners, and reads the same OIncome again when it builds total income.
            int[] partnerIncomes = project.Partners.Select(partner => partner.OIncome).ToArray();

            // Every array holds one entry per partner at the same index. The arrays without a
            // suffix hold tax on other income alone, and those ending in 2 repeat the same steps
            // on total income.
            int[] adjustedPersonalAllowanceForPartners = new int[project.Partners.Length];
            int[] taxableIncomeForPartners = new int[project.Partners.Length];
            int[] taxableAtITBasicIncForPartners = new int[project.Partners.Length];
            int[] taxedAtITBasicIncForPartners = new int[project.Partners.Length];
            int[] taxableAtITHigherIncForPartners = new int[project.Partners.Length];
            int[] taxedAtITHigherIncForPartners = new int[project.Partners.Length];
            int[] taxableAtITAddIncForPartners = new int[project.Partners.Length];
            int[] taxedAtITAddIncForPartners = new int[project.Partners.Length];
            int[] taxPayableIncludingForPartners = new int[project.Partners.Length];
            int[] salariesForPartners = new int[project.Partners.Length];
            int[] carBenifitInKindForPartners = new int[project.Partners.Length];
            int[] totalIncomeForPartners = new int[project.Partners.Length];
            int[] adjustedPersonalAllowanceForPartners2 = new int[project.Partners.Length];
            int[] taxableIncomeForPartners2 = new int[project.Partners.Length];
            int[] taxableAtITBasicIncForPartners2 = new int[project.Partners.Length];
            int[] taxedAtITBasicIncForPartners2 = new int[project.Partners.Length];
            int[] taxableAtITHigherIncForPartners2 = new int[project.Partners.Length];
            int[] taxedAtITHigherIncForPartners2 = new int[project.Partners.Length];
            int[] taxableAtITAddIncForPartners2 = new int[project.Partners.Length];
            int[] taxedAtITAddIncForPartners2 = new int[project.Partners.Length];
            int[] taxPayableIncludingForPartners2 = new int[project.Partners.Length];
            int[] taxPayableTotalForPartners = new int[project.Partners.Length];
            int[] classINICTotalForPartners = new int[project.Partners.Length];
            // Kept as double, unlike the other arrays, so each partner's employer NIC is formatted
            // and summed with its fraction, while the second part truncates the same figure.
            double[] classIANICTotalForPartners = new double[project.Partners.Length];


            List<TableCell> tableCells = new List<TableCell>();
            // With no partners the loop does not run: the table gets no rows and every total sums
            // to zero.
            for (int i = 0; i < project.Partners.Length; i++)
            {
                // First pass: tax on other income only, which takes the place that the tax payable
                // excluding has in the second part.
                adjustedPersonalAllowanceForPartners[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, partnerIncomes[i]);
                taxableIncomeForPartners[i] = (int)calculator.TaxableIncome(partnerIncomes[i], adjustedPersonalAllowanceForPartners[i]);
                taxableAtITBasicIncForPartners[i] = (int)calculator.TaxedAt20(taxableIncomeForPartners[i], 0, hmrc.ITHighBand);
                taxedAtITBasicIncForPartners[i] = (int)calculator.TaxedAtTotal(taxableAtITBasicIncForPartners[i], hmrc.ITBasic);
                taxableAtITHigherIncForPartners[i] = (int)calculator.TaxedAt40(taxableIncomeForPartners[i], 0, taxableAtITBasicIncForPartners[i], hmrc.ITHighBand, hmrc.ITAddBand);
                taxedAtITHigherIncForPartners[i] = (int)calculator.TaxedAtTotal(taxableAtITHigherIncForPartners[i], hmrc.ITHigher);
                taxableAtITAddIncForPartners[i] = (int)calculator.TaxedAt45(taxableIncomeForPartners[i], hmrc.ITAddBand);
                taxedAtITAddIncForPartners[i] = (int)calculator.TaxedAtTotal(taxableAtITAddIncForPartners[i], hmrc.ITAdd);
                taxPayableIncludingForPartners[i] = (int)calculator.TotalTaxPayable(taxedAtITBasicIncForPartners[i], taxedAtITHigherIncForPartners[i], taxedAtITAddIncForPartners[i]);

                // Rounded half away from zero, as in the second part, before it feeds total income
                // and both NIC figures.
                salariesForPartners[i] = (int)Math.Round(calculator.GetSalary(Route.Salary, project.Partners[i], illustrationPage.SummaryInput.SalaryPer, hmrc.ITPA), MidpointRounding.AwayFromZero);
                carBenifitInKindForPartners[i] = (int)Math.Round(calculator.CarBenefitInKind(project.Partners[i].Inco, project.Partners[i].CarBik), MidpointRounding.AwayFromZero);
                // Example: salary 20,001, car benefit 3,000 and other income 25,000 give 48,001
                // for the second pass.
                totalIncomeForPartners[i] = salariesForPartners[i] + carBenifitInKindForPartners[i] + project.Partners[i].OIncome;

                // Second pass: the same band sequence on total income. The higher band again needs
                // the basic band amount from the line before it, so the order of these steps must
                // stay as it is.
                adjustedPersonalAllowanceForPartners2[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalIncomeForPartners[i]);
                taxableIncomeForPartners2[i] = (int)calculator.TaxableIncome(totalIncomeForPartners[i], adjustedPersonalAllowanceForPartners2[i]);
                taxableAtITBasicIncForPartners2[i] = (int)calculator.TaxedAt20(taxableIncomeForPartners2[i], 0, hmrc.ITHighBand);
                taxedAtITBasicIncForPartners2[i] = (int)calculator.TaxedAtTotal(taxableAtITBasicIncForPartners2[i], hmrc.ITBasic);
                taxableAtITHigherIncForPartners2[i] = (int)calculator.TaxedAt40(taxableIncomeForPartners2[i], 0, taxableAtITBasicIncForPartners2[i], hmrc.ITHighBand, hmrc.ITAddBand);
                taxedAtITHigherIncForPartners2[i] = (int)calculator.TaxedAtTotal(taxableAtITHigherIncForPartners2[i], hmrc.ITHigher);
                taxableAtITAddIncForPartners2[i] = (int)calculator.TaxedAt45(taxableIncomeForPartners2[i], hmrc.ITAddBand);
                taxedAtITAddIncForPartners2[i] = (int)calculator.TaxedAtTotal(taxableAtITAddIncForPartners2[i], hmrc.ITAdd);
                taxPayableIncludingForPartners2[i] = (int)calculator.TotalTaxPayable(taxedAtITBasicIncForPartners2[i], taxedAtITHigherIncForPartners2[i], taxedAtITAddIncForPartners2[i]);

                // The first argument is tax on other income and the second is tax on total income,
                // the same order as excluding then including in the second part.
                taxPayableTotalForPartners[i] = (int)calculator.TaxPayableForBusinessIncome(taxPayableIncludingForPartners[i], taxPayableIncludingForPartners2[i]);
                classINICTotalForPartners[i] = (int)calculator.ClassIEmployeesNIC(salariesForPartners[i], hmrc);
                // Class IA NIC total
                classIANICTotalForPartners[i] = calculator.ClassIAEmployersNIC(salariesForPartners[i], project.Partners[i].Inco, project.Partners[i].CarBik, hmrc);

                // Partner name
                tableCells.Add(new TableCell(project.Partners[i].Name, true));
                // Tax payable
                tableCells.Add(new TableCell(FormatDoubleToCurrency(taxPayableTotalForPartners[i], countryInfoPage.CurrencySymbol)));
                // Class I NIC total
                tableCells.Add(new TableCell(FormatDoubleToCurrency(classINICTotalForPartners[i], countryInfoPage.CurrencySymbol)));
                // Class IA NIC total
                tableCells.Add(new TableCell(FormatDoubleToCurrency(classIANICTotalForPartners[i], countryInfoPage.CurrencySymbol)));
            }
            // Each partner adds exactly four cells (name, tax, Class 1 NIC, Class 1A NIC), so a
            // column count of 4 keeps each partner on one row. Adding or removing a cell per
            // partner means changing this number. Only the name cell passes true as its second
            // argument.
            fieldsList.Add(new ReplacementField("<PartnerInformation>", false, CreateTableFromCells(tableCells, 4)));

            // Replace <TotalIncomeTax>
            fieldsList.Add(new ReplacementField("<TotalIncomeTax>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxPayableTotalForPartners.Sum(), countryInfoPage.CurrencySymbol))));

            // Replace <TotalClassINIC>
            fieldsList.Add(new ReplacementField("<TotalClassINIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(classINICTotalForPartners.Sum(), countryInfoPage.CurrencySymbol))));

            // Replace <TotalClassIANIC>
            fieldsList.Add(new ReplacementField("<TotalClassIANIC>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(classIANICTotalForPartners.Sum(), countryInfoPage.CurrencySymbol))));

            // The totals above use Enumerable.Sum, which throws OverflowException if an int sum
            // passes int.MaxValue; the double sum for Class 1A does not throw.
            return fieldsList.ToArray();
        }







        /// <summary>
        /// Dividend route first part: works out the default route for the project and client, then
        /// the dividend route from it, and hands the result to the shared first part builder.
        /// </summary>
        internal static ReplacementField[] GetWorkingsDividendRouteFirstPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            var project = illustrationPage.SelectedProject;

            // This must run first, because the dividend and adjusted route calculations both take
            // the default route as an input.
            var defaultRoute = calculator.CalculateDefaultRoute(project, clientPage, hmrc);
            // Uses the same SalaryPer setting from the summary input that the salary route passes
            // to GetSalary.
            var dividendResult = calculator.CalculateDividendRoute(project, defaultRoute, hmrc, illustrationPage.SummaryInput.SalaryPer);

            return GetFirstPartReplacementFields(clientPage, illustrationPage, hmrc, countryInfoPage, calculator, dividendResult);
        }

        /// <summary>
        /// Delegates to the shared second part builder with Route.Dividend, unlike the salary
        /// route, whose second part is worked out in this file.
        /// </summary>
        internal static ReplacementField[] GetWorkingsDividendRouteSecondPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator, InternalPartner selectedPartner, bool showPartnerName)
        {
            return GetWorkingsSecondPartReplacementFields(clientPage, illustrationPage, hmrc, countryInfoPage, calculator, selectedPartner, showPartnerName, Route.Dividend);
        }

        /// <summary>
        /// Delegates to the shared third part builder, which covers every partner, with
        /// Route.Dividend.
        /// </summary>
        internal static ReplacementField[] GetWorkingsDividendRouteThirdPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            return GetWorkingsThirdPartReplacementFields(clientPage, illustrationPage, hmrc, countryInfoPage, calculator, Route.Dividend);
        }




        /// <summary>
        /// The "your" route maps to Route.Adjusted. It follows the same steps as the dividend first
        /// part, with CalculateAdjustedRoute in place of CalculateDividendRoute.
        /// </summary>
        internal static ReplacementField[] GetWorkingsYourRouteFirstPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            var project = illustrationPage.SelectedProject;

            var defaultRoute = calculator.CalculateDefaultRoute(project, clientPage, hmrc);
            var yourResult = calculator.CalculateAdjustedRoute(project, defaultRoute, hmrc, illustrationPage.SummaryInput.SalaryPer);

            return GetFirstPartReplacementFields(clientPage, illustrationPage, hmrc, countryInfoPage, calculator, yourResult);
        }

        /// <summary>
        /// Same delegation as the dividend second part, but with Route.Adjusted.
        /// </summary>
        internal static ReplacementField[] GetWorkingsYourRouteSecondPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator, InternalPartner selectedPartner, bool showPartnerName)
        {
            return GetWorkingsSecondPartReplacementFields(clientPage, illustrationPage, hmrc, countryInfoPage, calculator, selectedPartner, showPartnerName, Route.Adjusted);
        }

        /// <summary>
        /// Same delegation as the dividend third part, but with Route.Adjusted.
        /// </summary>
        internal static ReplacementField[] GetWorkingsYourRouteThirdPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            return GetWorkingsThirdPartReplacementFields(clientPage, illustrationPage, hmrc, countryInfoPage, calculator, Route.Adjusted);
        }

    }
}
