/*
 * Works out the baseline where nothing is extracted: corporation tax on the full chargeable profit
 * and the profit retained after it.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using System;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions {
	class SolutionDoNothingFomulas : BaseSolutionFomulas {
		public SolutionDoNothingFomulas( IllustrationPage page ) : base( page ) {
		}
		public override Solution CalculateSolution() {
			Solution solution = base.CalculateSolution();

			solution.LessCorporationTax = CT1();
			solution.RetainedProfit = solution.ExistingProfitChareableToCorporationTax - solution.LessCorporationTax;
			return solution;
		}
		public override string Title {
			get {
				return "Do Nothing";
			}
		}
		/// <summary>
		/// CT1
		/// </summary>
		internal int CT1()
		{
			// Applies the same three-band marginal calculation on PCTCT as CT3 in the dividend
			// route, rounded to whole units.
			double DF8 = 0.0;
			if( Page.PCTCT >= Page.CTProfitBig ) {
				DF8 = Page.PCTCT * Page.CTFull;
			} else {
				if( Page.PCTCT < Page.CTProfitSmall ) {
					DF8 = Page.PCTCT * Page.CTSmall;
				} else {
					DF8 = Page.PCTCT * Page.CTFull - (Page.CTProfitBig - Page.PCTCT) * Page.CTMargFrac;
				}
			}
			return (int)Math.Round( DF8, 0 );
		}
	}
}
