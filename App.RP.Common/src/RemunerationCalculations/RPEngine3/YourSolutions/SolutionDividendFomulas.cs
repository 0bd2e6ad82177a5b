/*
 * Works out the dividend route: corporation tax on the full profit, the dividend paid from what is
 * left, and the extra personal tax each director pays on their share. CalculateSolution fills the
 * base Solution using CT3, AFD3, EIT3 and the two rate methods. None of these caches anything, so
 * AFD3 and EIT3 are recomputed from Page many times per call. EIT3 sums, per director, the tax
 * including the grossed-up dividend less the tax on salary and other income alone.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using Lib.Common;
using System;
using System.Linq;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions {
	class SolutionDividendFomulas : BaseSolutionFomulas {
		public SolutionDividendFomulas( IllustrationPage page ) : base( page ) {
		}
		public override string Title {
			get {
				return "Dividend";
			}
		}
		/// <summary>
		/// The saving is the negated extra personal tax less SubPotentialCal of the comparison
		/// solution, rounded to whole units.
		/// </summary>
		public override void UpdatePotentialTaxSaving( Solution solution, Solution preSolution ) {
			solution.PotentialTaxSaving = Math.Round( -solution.AdditionalPersonalTax - SubPotentialCal( preSolution ) );
		}
		public override Solution CalculateSolution() {

			Solution solution = base.CalculateSolution();

			// Corporation tax below is still taken on Page.PCTCT through CT3, not on this revised
			// profit.
			solution.RevisedProfitChareableToCorporationTax = solution.ExistingProfitChareableToCorporationTax - (solution.LessBonus + solution.LessEmployersNIC);
			solution.LessCorporationTax = CT3();
			solution.LessDividend = AFD3();
			solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax - solution.LessDividend;
			solution.EffectiveRateOfPersonalTax = EPTR3();
			solution.AdditionalPersonalTax = EIT3();
			solution.NetAmountRecieved = solution.LessDividend - solution.AdditionalPersonalTax;
			solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE3();

			return solution;
		}
		/// <summary>
		/// Applies three bands on PCTCT: the full rate at or above CTProfitBig, the small rate
		/// below CTProfitSmall, and in between the full rate less CTMargFrac times the gap to
		/// CTProfitBig. For example, PCTCT 100000, CTProfitBig 300000, CTFull 0.25 and CTMargFrac
		/// 0.015 give 25000 - 3000 = 22000.
		/// </summary>
		internal int CT3() {

			double DB8 = 0.0;
			if( Page.PCTCT >= Page.CTProfitBig ) {
				DB8 = Page.PCTCT * Page.CTFull;
			} else {
				if( Page.PCTCT < Page.CTProfitSmall ) {
					DB8 = Page.PCTCT * Page.CTSmall;
				} else {
					DB8 = Page.PCTCT * Page.CTFull - (Page.CTProfitBig - Page.PCTCT) * Page.CTMargFrac;
				}
			}
			return (int)Math.Round( DB8, 0 );
		}
		/// <summary>
		/// Y4   dividend
		/// </summary>
		internal int AFD3()
		{
			// Guards the division by PCTCT below.
			if( Page.PCTCT == 0.0 ) {
				return 0;
			} else {
				double Y4 = 0.0;
				if( !Page.DataEntry.GrossDistribution ) //Net output
				{
					// Net mode scales the requested amount by the share of profit left after tax.
					// For example, Distribute 10000, PCTCT 50000 and CT3 10000 give 10000 - 2000 =
					// 8000.
					Y4 = Page.Distribute - CT3() * Page.Distribute / Page.PCTCT;
				} else {
					Y4 = Page.Distribute; //gross
				}
				return (int)Math.Round( Y4 );
			}
		}
		internal double EPTR3() //Effective rate of personal tax
		{
			if( AFD3() > 0 ) {
				// Divides the extra tax by the dividend grossed up by 1/(1 - CTCredit). The float
				// cast trims precision before the value widens back to double.
				return (float)Math.Round( EIT3() / (AFD3() * (1.0 / (1.0 - Page.CTCredit))), 4 );
			} else {
				return 0.0;
			}
		}
		public double CalDividendGross( Director director ) {
			// Takes the director's fractional share of AFD3, grossed up by 1/(1 - CTCredit) and
			// rounded to whole units.
			return Math.Round( director.GetPercentageOfShares() * AFD3() / (1.0d - Page.CTCredit), 0 );
		}
		public double CalAllowance( Director director ) {
			double grossDividend = CalDividendGross( director );
			double C25 = Math.Round( director.SalaryAlreadyPaid + director.OtherTaxableIncome + grossDividend, 0 );

			// Uses the same taper as PersonalAllowance but on income that includes the gross
			// dividend. The Math.Abs and negation below force the result to zero or less.
			double AllPayable = 0.0;
			if( C25 < Page.AllAdd ) {
				AllPayable = Page.ITPA;
			} else {
				if( ((C25 - Page.AllAdd) / 2.0) < Page.ITPA ) {
					AllPayable = Page.ITPA - ((C25 - Page.AllAdd) / 2.0);
				} else {
					AllPayable = Page.ITPA - Page.ITPA;
				}
			}
			AllPayable = 0.0d - Math.Abs( AllPayable );

			return AllPayable;
		}
		internal double EIT3() //the additional personal tax
		{
			double total = 0.0;
			foreach( Director director in Page.DataEntry.Directors ) {
				double grossDividend = CalDividendGross( director );
				double allowance = CalAllowance( director );
				// The room left below ITHighBand after salary, other income and the negative
				// allowance, floored at zero.
				double D69 = Page.ITHighBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome + allowance);
				if( D69 < 0 ) //max
					D69 = 0.0;
				double unusedHigherRateAllowance = 0.0;//MIN(D70;I11)
				// Room in the higher band is ITAddBand less salary and other income, capped at the
				// band width ITAddBand - ITHighBand and floored at zero below.
				if( Page.ITAddBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome) < Page.ITAddBand - Page.ITHighBand ) {
					unusedHigherRateAllowance = Page.ITAddBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome);
				} else {
					unusedHigherRateAllowance = Page.ITAddBand - Page.ITHighBand;
				}

				if( unusedHigherRateAllowance < 0 ) //max
					unusedHigherRateAllowance = 0.0;

				double C31 = CalculationOfIncomeTaxDividend( Math.Round( director.SalaryAlreadyPaid + director.OtherTaxableIncome, 0 ), Math.Round( director.SalaryAlreadyPaid + director.OtherTaxableIncome + grossDividend, 0 ), Math.Round( grossDividend, 0 ), Math.Round( D69, 0 ), Math.Round( unusedHigherRateAllowance, 0 ) );
				double C26 = CalculationOfIncomeTax( director.SalaryAlreadyPaid + director.OtherTaxableIncome, 0 );

				double DP6 = C31 - C26;
				total += DP6;

			}

			return total;
		}
		/// <param name="taxableIncomeBeforeTax">Salary + other income</param>
		internal double CalculationOfIncomeTaxDividend( double taxableIncomeBeforeTax, double taxableIncomeIncludingTax, double grossDividend, double unusedBasicRateAllowance, double unusedHigherRateAllowance )//calculation of additional tax liablity
		{
			// Negative income on either figure yields no tax; the single | evaluates both
			// comparisons.
			if( taxableIncomeBeforeTax < 0 | taxableIncomeIncludingTax < 0 ) {
				return 0.0;
			} else {
				double D26 = 0.0;
				if( taxableIncomeIncludingTax < Page.AllAdd )
					D26 = Page.ITPA;
				else if( (taxableIncomeIncludingTax - Page.AllAdd) / 2 < Page.ITPA )
					D26 = Page.ITPA - (taxableIncomeIncludingTax - Page.AllAdd) / 2;
				else
					D26 = Page.ITPA - Page.ITPA;
				D26 = 0.0d - Math.Abs( D26 );

				// Slices taxable income: D33, D35 and D37 are non-dividend income in the basic
				// band, the higher band and above ITAddBand. D34, D36 and D38 are the dividend
				// falling in the basic, higher and top bands.
				double D32 = taxableIncomeIncludingTax + D26; //D26:Total allowable Deduction
				double D33 = Math.Max( Math.Min( taxableIncomeBeforeTax + D26, Page.ITHighBand ), 0.0 );

				double D34 = Math.Min( grossDividend, unusedBasicRateAllowance );//unusedBasicRateAllowance=D69
				double D35 = Math.Max( Math.Min( D32 - grossDividend - D33, Page.ITAddBand - Page.ITHighBand ), 0.0 );
				double D36 = Math.Min( unusedHigherRateAllowance, grossDividend - D34 ); //unusedHigherRateAllowance =D70

				double D37 = 0.0d;
				if( D32 > Page.ITAddBand )//if Salary is more than the Addional tax limit
					D37 = D32 - grossDividend - Page.ITAddBand;
				else
					D37 = 0.0d;
				D37 = Math.Max( D37, 0.0d );

				double D38 = grossDividend - D34 - D36;
				// The dividend allowance DivAll is used up against the dividend slices in band
				// order. With DivAll 2000, D34 1500 and D36 3000, D39 is 1500, D40 is 500 and D41
				// is 0.
				double D39 = Math.Max( Math.Min( Page.DivAll, D34 ), 0.0d );
				double D40 = Math.Max( Math.Min( Page.DivAll - D39, D36 ), 0.0d );
				double D41 = Math.Max( Math.Min( Page.DivAll - D40 - D39, D38 ), 0.0d );

				// Each slice is taxed at its band rate and rounded. Dividend slices are taxed net
				// of their allowance share, and the higher and top dividend rates are reduced by
				// CTCredit.
				double D44 = (float)Math.Round( Page.ITBasic * D33, 0 );

				//Publisher has added personal dividend allowance	
				double D45 = Math.Round( Page.BRDivs * (D34 - D39), 0 );

				double D46 = (float)Math.Round( Page.ITHigher * D35, 0 );

				//Publisher has added personal dividend allowance
				double D47 = (float)Math.Round( (Page.CTDivs - Page.CTCredit) * (D36 - D40), 0 );

				double D48 = (float)Math.Round( Page.ITAdd * D37, 0 );

				//Publisher has added personal dividend allowance
				double D49 = (float)Math.Round( (D38 - D41) * (Page.ARDivs - Page.CTCredit), 0 );

				return D44 + D45 + D46 + D47 + D48 + D49;
			}
		}
		internal double ETROE3() //Effective tax rate on extraction, including fees
		{
			// The dividend is grossed up by 1/(1 - CTCredit). When AFD3 is 0 the result is 0.
			if( AFD3() <= 0 )
				return 0.0;
			// Computes the same ratio as EPTR3.
			return (float)Math.Round( EIT3() / (AFD3() * (1.0 / (1.0 - Page.CTCredit))), 4 );
		}
	}
}
