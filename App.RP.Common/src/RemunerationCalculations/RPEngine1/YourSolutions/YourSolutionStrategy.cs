/*
 * Runs the five extraction strategies in a fixed order against the same page and collects one
 * Solution from each. Then, for the third strategy onward, it recomputes the potential tax saving
 * against the second result. That means the bonus strategy must stay at index 1 for the
 * comparisons to hold.
 */
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.Pages;


namespace App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions
{
    public class YourSolutionStrategy
    {
        public IList<Solution> CalculateFormulas(IllustrationPage page)
        {
            var  strategys = new BaseSolutionFomulas[]
            {
            new SolutionDoNothingFomulas(page),
            new SolutionBonusFomulas(page),
            new SolutionDividendFomulas(page),
            new SolutionInterestFomulas(page),
            new SolutionHedgeFundFomulas(page),
            };


            IList<Solution> solutions = new List<Solution>();

            foreach (var strateg in strategys)
            {
                solutions.Add(strateg.CalculateSolution());
            }

            if (solutions.Count > 1)
            {
                // Starting at index 2 skips Do Nothing and Bonus, so their PotentialTaxSaving is
                // left as CalculateSolution set it.
                for (var i = 2; i < solutions.Count; i++)
                {
                    var strategy = strategys[i];
                    strategy.UpdatePotentialTaxSaving(solutions[i], solutions[1]);
                }

            }

            return solutions;
        }
    }
}
