/*
 * Declares the tax engine's operations. Each of the four route methods returns a Result. The
 * salary, dividend and adjusted routes take the default route's Result and an int salary
 * percentage, so the default route must be calculated first. The other members expose intermediate
 * steps as separate functions of plain numbers, partner lists and an HMRCYear: goodwill figures,
 * gains, income tax bands, dividend bands and the national insurance classes.
 */
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using Lib.Common.Externals;
using Lib.Common.Pages;
using System.Collections.Generic;

namespace App.ITP.Common.TaxCalculations
{
    /// <summary>
    /// Route choice taken by GetSalary; it has no member for the default route.
    /// </summary>
    public enum Route
    {
        Salary,
        Dividend,
        Adjusted
    }


    public interface ITaxCalculator
    {
        /// <summary>
        /// Calculates the tax and values associated with selecting the Default Route
        /// </summary>
        /// <param name="project">The project being calculated</param>
        /// <param name="clientPage">The client page to get information from</param>
        /// <returns>The result ready for showing to the user</returns>
        Result CalculateDefaultRoute(InternalProject project, ClientPage clientPage, HMRCYear options);

        /// <summary>
        /// Calculates the tax and values associated with selecting the Salary Route
        /// </summary>
        /// <param name="project">The project being calculated</param>
        /// <param name="defaultResult">The tax values from the default route</param>
        /// <returns>The result ready for showing to the user</returns>
        Result CalculateSalaryRoute(InternalProject project, Result defaultResult, HMRCYear options, int salaryPer);

        /// <summary>
        /// Calculates the tax and values associated with selecting the Dividend Route
        /// </summary>
        /// <param name="project">The project being calculated</param>
        /// <param name="defaultResult">The tax values from the default route</param>
        /// <returns>The result ready for showing to the user</returns>
        Result CalculateDividendRoute(InternalProject project, Result defaultResult, HMRCYear options, int salaryPer);

        /// <summary>
        /// Calculates the tax and values associated with selecting the Adjusted Route
        /// </summary>
        /// <param name="project">The project being calculated</param>
        /// <param name="defaultResult">The tax values from the default route</param>
        /// <returns>The result ready for showing to the user</returns>
        Result CalculateAdjustedRoute(InternalProject project, Result defaultResult, HMRCYear options, int salaryPer);

        /// <summary>
        /// Takes the goodwill amount GWill, the chosen planning option and two flags, and returns a
        /// double that GoodwillAdditionalInvestment can take as its goodwillSavings.
        /// </summary>
        double GoodwillSavings(
            IEnumerable<InternalPartner> partners,
            IllustrationOptions.PlanningOptionsOnGoodwill selectedPlanningOption,
            bool compareGoodwillWithSalaryOrDividend,
            bool ERelief,
            double GWill,
            HMRCYear options
        );

        /// <summary>
        /// Takes the whole IllustrationOptions rather than an HMRCYear, unlike the other members.
        /// </summary>
        double GoodwillAdditionalInvestment(double goodwillSavings, IllustrationOptions options);

        /// <summary>
        /// Differs from the goodwill members that follow only by its extra ERelief flag.
        /// </summary>
        double CGTGoodwill(
            IEnumerable<InternalPartner> partners,
            bool ERelief,
            double GWill,
            HMRCYear options);

        /// <summary>
        /// GW_CT, GW_ITDiv, GWIT_Salary, GW_NIC and GW_ERNIC share one signature: partners,
        /// goodwill amount and HMRCYear in, a double out.
        /// </summary>
        double GW_CT(IEnumerable<InternalPartner> partners,
                     double GWill,
                     HMRCYear options
        );

        double GW_ITDiv(IEnumerable<InternalPartner> partners,
                        double GWill,
                        HMRCYear options
        );

        double GWIT_Salary(IEnumerable<InternalPartner> partners,
                           double GWill,
                           HMRCYear options
        );

        double GW_NIC(IEnumerable<InternalPartner> partners,
                      double GWill,
                      HMRCYear options
        );

        double GW_ERNIC(IEnumerable<InternalPartner> partners,
                        double GWill,
                        HMRCYear options
        );

        /// <summary>
        /// Takes only three numbers, with no partner list or HMRCYear.
        /// </summary>
        double GoodwillTakenAsCashDividend(double taxableGainOnGoodwill, double CTCredit, double DivAll);

        /// <summary>
        /// Shares its parameter list with PotentialTaxSavingWithFurtherAdvancedPlanning; unlike
        /// GoodwillSavings, neither takes a planning option.
        /// </summary>
        double PotentialSavingsOnSellingGoodwill(
            IEnumerable<InternalPartner> partners,
            bool compareGoodwill,
            bool ERelief,
            double GWill,
            HMRCYear options
        );

        double PotentialTaxSavingWithFurtherAdvancedPlanning(
            IEnumerable<InternalPartner> partners,
            bool compareGoodwill,
            bool ERelief,
            double GWill,
            HMRCYear options
        );

        /// <summary>
        /// Works on one partner and needs the owner count, which NumberOfBusinessOwners can supply
        /// from the partner list.
        /// </summary>
        double TaxableGainOnGoodwillTransferred(
            InternalPartner partner,
            int ownersCount,
            double GWill
        );

        /// <summary>
        /// Starts a chain on plain doubles: the taxable gain feeds this and
        /// GainLiableToCapitalGainsTax, whose result is the gainLiableToCapitalGains argument of
        /// the next three members.
        /// </summary>
        double LessAnnualExemption(double Aexempt, double taxableGainOnGoodwill);

        double GainLiableToCapitalGainsTax(double taxableGainOnGoodwill, double lessAnnual);

        double EnterprenuersRate(bool enterprenuerReliefAvailable, double gainLiableToCapitalGains, double EntRate);

        /// <summary>
        /// CapitalGainsTax and HigherCapitalGains take the same arguments, including total income
        /// and the HMRCYear.
        /// </summary>
        double CapitalGainsTax(bool enterprenuerReliefAvailable, double totalIncome, double gainLiableToCapitalGains, HMRCYear options);

        double HigherCapitalGains(bool enterprenuerReliefAvailable, double totalIncome, double gainLiableToCapitalGains, HMRCYear options);

        double CalculateNetProfit(double turn, double cos, double ohds);

        /// <summary>
        /// Both dividend income tax members take salaryPer as a double, whereas the route methods
        /// take it as an int.
        /// </summary>
        double IncomeTaxOnDividendPlusPaymentsOnAccount(
            IEnumerable<InternalPartner> partners,
            double salaryPer,
            HMRCYear options
        );

        
        double IncomeTaxOnDividend(
            IEnumerable<InternalPartner> partners,
            double salaryPer,
            HMRCYear options
        );

        double AdjustedSpouseIncomeTax(
            IEnumerable<InternalPartner> partners,
            HMRCYear options
        );

        /// <summary>
        /// The car flag inco also appears in CarBenefitInKind, ClassIAEmployersNIC and the two
        /// vehicle members, each time paired with an amount.
        /// </summary>
        double TotalIncome(bool inco, double oIncome, double rIncome, double carBIK);

        /// <summary>
        /// GrossDividend and GrossDividendSpouse share one parameter list; only their names tell
        /// them apart.
        /// </summary>
        double GrossDividend(double rincome, double spDiv, double salary, double CTCredit, double DivAll);

        double GrossDividendSpouse(double rincome, double spDiv, double salary, double CTCredit, double DivAll);

        /// <summary>
        /// Works on one partner rather than the partner list, with the Route choosing the case.
        /// </summary>
        double GetSalary(Route route,
                          InternalPartner partner,
                          double salaryPer,
                          double ITPA);

        double CarBenefitInKind(bool inco, double carBIK);

        /// <summary>
        /// Its result is the allowance argument of TaxableIncome, and both take
        /// totalPersonalIncome.
        /// </summary>
        double Allowance(double itpa, double alladd, double totalPersonalIncome);

        double TaxableIncome(double totalPersonalIncome, double allowance);

        double TaxPayableForBusinessIncome(double totalTaxPayableAfterOtherIncome, double totalTaxPayableAfterRequiredIncome);

        /// <summary>
        /// The band members chain: TaxedAt20's result is an input of TaxedAt40, and TaxedAtTotal
        /// applies a rate to any band amount.
        /// </summary>
        double TaxedAt20(double taxableIncome, double taxedAt0, double ITHighBand);

        double TaxedAt40(double taxableIncome, double taxedAt0, double taxedAt20, double ITHighBand, double ITAddBand);

        double TaxedAt45(double taxableIncome, double ITAddBand);

        double TaxedAtTotal(double taxedAt, double rate);

        /// <summary>
        /// Dividend bands chain the same way: DividendTaxedAt0 and DividendTaxedAt325 feed
        /// DividendTaxedAt375, and the unused band values come from the two members below.
        /// </summary>
        double DividendTaxedAt0(double grossDividend, double taxableIncome, double taxedAt20, double ITHighBand, double unusedBasicRateBandsBeforeDiv);

        double DividendTaxedAt325(double grossDividend, double unusedBasicRateBandsBeforeDiv, double unusedHigherRateBandsBeforeDiv);

        double DividendTaxedAt375(double grossDividend, double taxableIncome, double dividendTaxedAt0, double dividendTaxedAt325, double ITAddBand);

        /// <summary>
        /// The two unused-band members differ only in taking ITHighBand or ITAddBand.
        /// </summary>
        double UnusedBasicRateBandsBeforeDiv(double salary, double carBenefit, double otherIncome, double ITHighBand, double Allowance, double divAll, double dividend);

        double UnusedHigherRateBandsBeforeDiv(double salary, double carBenefit, double otherIncome, double ITAddBand, double Allowance, double divAll, double dividend);

        /// <summary>
        /// Gross variants chain through their taxedAt20 and taxedAt40 arguments into TaxedAt40Gross
        /// and TaxedAt45Gross; TaxedAtDividendTotal then combines an amount with CTCredit and a
        /// rate.
        /// </summary>
        double TaxedAt20Gross(double grossDividend, double taxableIncome, double taxedAt0, double totalPersonalIncome, double ITHighBand, double ITPA, double DivAll);

        double TaxedAt40Gross(double grossDividend, double taxableIncome, double taxedAt20, double ITHighBand, double ITAddBand);

        double TaxedAt45Gross(double grossDividend, double taxableIncome, double taxedAt20, double taxedAt40, double ITAddBand);

        double TaxedAtDividendTotal(double taxedAt, double CTCredit, double Rate);
        
        /// <summary>
        /// Accepts any number of amounts through params, including none.
        /// </summary>
        double TotalTaxPayable(params double[] values);
        
        /// <summary>
        /// The goodwill and existing-income arguments default to 0, so a plain call passes only the
        /// pay figure and the HMRCYear.
        /// </summary>
        double ClassIEmployeesNIC(double salary, HMRCYear options, double goodwillSalary = 0, double existingIncomeClassINIC = 0);

        double ClassIEmployersNIC(double rincome, HMRCYear options, double goodwillSalary = 0, double existingIncomeClassINIC = 0);

        /// <summary>
        /// Employer NIC on salary, plus the car benefit only when the car flag inco is set.
        /// </summary>
        double ClassIAEmployersNIC(double salary, bool inco, double carBIK, HMRCYear options, double existingClassIEmployersNIC = 0);

        /// <summary>
        /// ClassIINIC and ClassIVNIC take the same inputs: a profit share and a fixed allocation of
        /// profits.
        /// </summary>
        double ClassIINIC(double shareOfPartnershipProfits, double fixedAllocationOfProfits, HMRCYear options);

        double ClassIVNIC(double shareOfPartnershipProfits, double fixedAllocationOfProfits, HMRCYear options);

        double BusinessMileagePaymentsMadeByCompany(bool inco, double pCar);

        double VehicleRunningCostsInCompany(bool inco, double runCost);

        /// <summary>
        /// Returns an int count, whereas most other members return doubles.
        /// </summary>
        int NumberOfBusinessOwners(IEnumerable<InternalPartner> partners); 
    }
}
