/*
 * Runs every extraction route for one illustration page and returns their Solutions in a fixed
 * order. That order matters: the follow-up pass compares each route from index 2 onward against
 * the solution at index 1.
 */
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine2.YourSolutions
{

    public class YourSolutionStrategy
    {

        /// <summary>
        /// Function calculates all formulas for your solution
        /// </summary>
        public IList<Solution> CalculateFormulas(IllustrationPage page)
        {
            // Array order sets the list positions: do nothing 0, bonus 1, dividend 2, interest 3,
            // trade 4.
            BaseSolutionFomulas[] solutions = { new SolutionDoNothingFomulas(page), new SolutionBonusFomulas(page), new SolutionDividendFomulas(page), new SolutionInterestFomulas(page), new SolutionHedgeFundFomulas(page) };
            IList<Solution> solutionList = new List<Solution>();
            foreach (var solution in solutions)
            {
                solutionList.Add(solution.CalculateSolution());
            }

            //update potential tax saving
            if (solutionList.Count > 1)
            {
                // Do nothing and bonus keep the saving set in CalculateSolution. The rest are
                // measured against the bonus solution at index 1, so every solution must be
                // calculated before this loop runs.
                for (var i = 2; i < solutionList.Count; i++)
                {
                    var function = solutions[i];
                    function.UpdatePotentialTaxSaving(solutionList[i], solutionList[1]);
                }
            }
            return solutionList;
        }
    }
}
