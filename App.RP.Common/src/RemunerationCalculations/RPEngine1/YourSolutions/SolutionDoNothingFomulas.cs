/*
 * Gives the baseline where nothing is extracted: corporation tax is charged on the existing
 * profit, and the rest is retained.
 */
using System;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions
{
    class SolutionDoNothingFomulas : BaseSolutionFomulas
    {
        public SolutionDoNothingFomulas(IllustrationPage page) : base(page)
        {
        }

        public override Solution CalculateSolution()
        {
            var solution =  base.CalculateSolution();

            solution.LessCorporationTax = CT1();
            // There is no bonus, dividend or interest to deduct, so the retained profit is simply
            // profit less corporation tax.
            solution.RetainedProfit = solution.ExistingProfitChareableToCorporationTax - solution.LessCorporationTax;

            return solution;
        }

        public override string Title {
            get
            {
                return "Do Nothing";

            }
        }

        /// <summary>
        /// Uses the same three-band corporation tax rule as the other strategies: full rate, small
        /// rate, or full rate less marginal relief. It is applied to PCTCT and rounded to a whole
        /// amount.
        /// </summary>
        internal int CT1()
        {
            double CT1;

            if (Page.PCTCT >= Page.CTProfitBig)
            {
                CT1 = Page.PCTCT*Page.CTFull;
            }
            else
            {
                if (Page.PCTCT < Page.CTProfitSmall)
                {
                    CT1 = Page.PCTCT*Page.CTSmall;
                }
                else
                {
                    CT1 = Page.PCTCT*Page.CTFull - (Page.CTProfitBig - Page.PCTCT)*Page.CTMargFrac;
                }
            }
            return (int) Math.Round(CT1);
        }
    }
}
