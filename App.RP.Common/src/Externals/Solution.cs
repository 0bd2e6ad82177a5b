/*
 * Holds one computed remuneration result as a flat set of named amounts. They run from profit
 * before director salary, through the deductions, corporation tax and retained profit, to the
 * personal tax figures, the net amount received and the potential tax saving. Apart from the
 * title, every member is a public double with get and set, and nothing here computes or checks
 * them, so they are only consistent if the code that fills them keeps them so.
 */
namespace App.RP.Common.Externals
{
    public class Solution
    {
        public string Title { get; set; }

        public double ProfitBeforeDirectorSalary { get; set; }
        public double LessDirectorSalary { get; set; }
        public double LessEmployersNICWas { get; set; }
        public double ExistingProfitChareableToCorporationTax { get; set; }
        public double LessBonus { get; set; }
        public double LessEmployersNIC { get; set; }
        public double LessThirdPartyFees { get; set; }
        public double LessInterestOnLoanAccounts { get; set; }
        public double ExistingProfitChareableToCorporationTaxNA { get; set; }
        public double LessHedgeFundTrade { get; set; }
        public double RevisedProfitChareableToCorporationTax { get; set; }
        public double LessCorporationTax { get; set; }
        public double LessDividend { get; set; }
        public double RevisedProfitChareableToCorporationTaxNA { get; set; }
        public double RetainedProfit { get; set; }
        /// <summary>
        /// Rates are stored as doubles like the amounts, so nothing here shows whether a rate is
        /// held as a fraction or a percentage.
        /// </summary>
        public double EffectiveRateOfPersonalTax { get; set; }
        public double AdditionalEmployeesNIC { get; set; }
        public double AdditionalPersonalTax { get; set; }
        public double ThirdPartyPersonalFees { get; set; }
        public double PaymentToCompany { get; set; }
        public double NetAmountRecieved { get; set; }
        public double EffectiveTaxRateOnExtractionIncludingFees { get; set; }
        public double PotentialTaxSaving { get; set; }
        public double PersonalTaxTotal { get; set; }
    }
}
