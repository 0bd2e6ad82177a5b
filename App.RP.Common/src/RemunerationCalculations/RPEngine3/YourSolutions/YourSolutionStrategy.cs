/*
 * Runs every extraction route for one page and returns their solutions in the same fixed order as
 * the calculators.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using System.Collections.Generic;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions {
	public class YourSolutionStrategy {

		public IList<Solution> CalculateFormulas( IllustrationPage page ) {
			BaseSolutionFomulas[] formulases = new BaseSolutionFomulas[] {
				new SolutionDoNothingFomulas(page),
				new SolutionBonusFomulas(page),
				new SolutionDividendFomulas(page),
				new SolutionInterestFomulas(page),
				new SolutionHedgeFundFomulas(page)
			};

			IList<Solution> list = new List<Solution>();

			foreach( BaseSolutionFomulas formulas in formulases ) {
				list.Add( formulas.CalculateSolution() );
			}

			// Routes from index 2 on measure their saving against list[1], the bonus solution, so
			// SolutionBonusFomulas must stay second in the array. The first two solutions get no
			// saving update here.
			if( list.Count > 1 ) {
				for( int i = 2; i < list.Count; i++ ) {
					BaseSolutionFomulas formulas = formulases[i];
					formulas.UpdatePotentialTaxSaving( list[i], list[1] );
				}
			}

			return list;

		}
	}

}
