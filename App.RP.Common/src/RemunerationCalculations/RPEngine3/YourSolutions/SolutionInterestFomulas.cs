/*
 * Works out the loan-interest route: the whole of Distribute is paid as interest, which lowers
 * profit before corporation tax and is added to each director's income by share. CT4 applies the
 * three-band corporation tax to the reduced profit and EIT4 sums the extra personal tax. The two
 * rate methods divide by Distribute rounded to an int.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using System;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions {
	class SolutionInterestFomulas : BaseSolutionFomulas {
		public SolutionInterestFomulas( IllustrationPage page ) : base( page ) {
		}
		public override string Title {
			get {
				return "Interest";
			}
		}
		public override void UpdatePotentialTaxSaving( Solution solution, Solution preSolution ) {
			int deduct4 = OriginalCorporationTax();
			solution.PotentialTaxSaving = Math.Round( -solution.AdditionalPersonalTax - solution.LessCorporationTax - deduct4 - SubPotentialCal( preSolution ) );
		}
		public override Solution CalculateSolution() {
			Solution solution = base.CalculateSolution();

			// Interest equals the requested distribution in full, with no fee or gross-up.
			solution.LessInterestOnLoanAccounts = Page.Distribute;
			solution.RevisedProfitChareableToCorporationTax = solution.ExistingProfitChareableToCorporationTax - solution.LessInterestOnLoanAccounts;
			solution.LessCorporationTax = this.CT4();
			solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax;
			solution.EffectiveRateOfPersonalTax = EPTR4();
			solution.AdditionalPersonalTax = EIT4();
			solution.NetAmountRecieved = solution.LessInterestOnLoanAccounts - solution.AdditionalPersonalTax;
			solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE4();

			return solution;
		}
		internal int CT4()
		//`=IF((K5-B2)>=Settings!$B$12;(K5-B2)*Settings!$B$14;
		//IF(K5-B2<Settings!$B$13;(K5-B2)*Settings!$B$15;(K5-B2)*Settings!$B$14-(Settings!$B$12-(K5-B2))*Settings!$B$16))

		{
			int CT4_z = 0;
			double K5B7 = 0.0;
			// Profit after the interest is deducted. The bands then match CT1 and CT3, so the full
			// rate applies once this reaches CTProfitBig.
			K5B7 = Page.PCTCT - Page.Distribute;

			if( K5B7 >= Page.CTProfitBig )
				CT4_z = (int)Math.Round( K5B7 * Page.CTFull, 0 );
			else {
				if( K5B7 < Page.CTProfitSmall )
				{
					double CT4_y = 0.0;
					CT4_y = K5B7 * Page.CTSmall;
					CT4_z = (int)Math.Round( CT4_y, 0 );
				} else {
					double CT4_y = 0.0;
					CT4_y = K5B7 * Page.CTFull - (Page.CTProfitBig - K5B7) * Page.CTMargFrac;
					CT4_z = (int)Math.Round( CT4_y, 0 );
				}
			}
			return CT4_z;
		}
		internal double EIT4()//Additional Personal Tax
		{
			double total = 0.0;

			foreach( Director director in Page.DataEntry.Directors ) {
				// Tax with the director's share of interest, less tax without it; shares multiply
				// Distribute as fractions.
				double DG27 = CalculationOfIncomeTax( (director.SalaryAlreadyPaid + director.OtherTaxableIncome + Page.Distribute * director.GetPercentageOfShares()), 2 ); //DG27
				double DG26 = CalculationOfIncomeTax( director.SalaryAlreadyPaid + director.OtherTaxableIncome, 2 ); //DG26
				total += (DG27 - DG26);
			}

			return total;
		}
		internal double EPTR4() //Effective rate of personal tax
		{
			double EPTR4_z = 0.0;

			if( Page.Distribute > 0 ) {
				EPTR4_z = (EIT4() / System.Convert.ToInt32( Page.Distribute ));
			} else {
				EPTR4_z = 0.0;
			}
			return (float)Math.Round( EPTR4_z, 4 );
		}
		internal double ETROE4()
		{
			// When Distribute rounds to 0 there is no extraction, so the rate is 0.
			if( System.Convert.ToInt32( Page.Distribute ) == 0 )
				return 0.0;
			// Corporation tax after interest plus personal tax, less CTIDN2, over the rounded
			// distribution.
			return (float)Math.Round( (CT4() + EIT4() - CTIDN2()) / System.Convert.ToInt32( Page.Distribute ), 4 );
		}
		private double InterestOnLoanAccountsPerDirector( int z,int distibute ) {
			return distibute * Page.DataEntry.Directors[z].GetPercentageOfShares();
		}
	}
}
