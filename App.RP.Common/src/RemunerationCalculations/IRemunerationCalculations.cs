/*
 * Internal contract for the calculations on an illustration page. It covers the standard solutions
 * and the pricing, checks on whether the interest and hedge fund routes must be removed (each
 * giving out a message), the custom solution strategy and the cached solutions.
 */
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations
{
    internal interface IRemunerationCalculations
    {
        IList<Solution> YourSolutionsFormulas(IllustrationPage page);
        bool CheckRemoveInterest(IllustrationPage page, out string messInterest);
        bool CheckRemoveHedgeFund(IllustrationPage page, double thirdPartyFee, double lessAlchemyDirectTrade, out string messHedgeFund);
        bool SupportsHedgeFund();
        /// <summary>
        /// largeCompany is an out value that reports which set of pricing options applies.
        /// </summary>
        IList<PriceOption> Pricing(IllustrationPage page, bool fromYourSolutions, out bool largeCompany);

        ICustomSolutionStrategy GetCustomSolutionStrategy();

        IList<Solution> GetCachedYourSolutions();
    }
}
