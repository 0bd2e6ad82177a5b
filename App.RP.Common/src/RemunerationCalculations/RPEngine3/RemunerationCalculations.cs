/*
 * Entry point for the engine's solution list, pricing and strategy-removal checks. The solution
 * list from YourSolutionStrategy is cached per instance. YourSolutionsFormulas recalculates and
 * replaces it on every call, while Pricing calculates it only when nothing is cached yet. Pricing
 * therefore reuses whatever list is cached, even if the page has changed since. Pricing then
 * passes that list to the shared PricingStrategy, plus a freshly computed custom solution when the
 * request is not from the solutions screen. The two Check methods decide whether the interest or
 * hedge-fund strategy is dropped and return the message to show.
 */
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions;
using App.RP.Common.RemunerationCalculations.RPEngine3.CustomSolutionCal;

namespace App.RP.Common.RemunerationCalculations.RPEngine3
{
    class RemunerationCalculations : IRemunerationCalculations
    {
        private YourSolutionStrategy _yourSolutionStrategy;
        private PricingStrategy _pricingStrategy;
        private CustomSolutionStrategy _customSolutionStrategy;

        /// <summary>
        /// Null until the first calculation, so GetCachedYourSolutions returns null before then.
        /// </summary>
        private IList<Solution> _cachedYourSolution;

        /// <summary>
        /// Formats amounts in the hedge-fund messages with comma digit groups and no decimals.
        /// </summary>
        private const string _formatString = "###,###,##0";

        public RemunerationCalculations()
        {
            _yourSolutionStrategy = new YourSolutionStrategy();
            // The custom strategy is left null here and created on first use by
            // GetCustomSolutionStrategy.
            _pricingStrategy = new PricingStrategy();
        }

        public IList<Solution> YourSolutionsFormulas(IllustrationPage illustrationPage)
        {
            UpdateYourSolutions(illustrationPage);
            return _cachedYourSolution;
        }

        public IList<Solution> GetCachedYourSolutions()
        {
            return _cachedYourSolution;
        }

        public IList<PriceOption> Pricing(IllustrationPage illustrationPage, bool fromYourSolutions, out bool largeCompany)
        {
            if (_cachedYourSolution == null)
            {
                UpdateYourSolutions(illustrationPage);
            }

            if (fromYourSolutions)
            {
                return _pricingStrategy.CalculateFormulas(illustrationPage, fromYourSolutions, _cachedYourSolution, null, out largeCompany);
            }
            else
            {
                // The custom solution is recalculated on every call rather than cached.
                var customSolution = GetCustomSolutionStrategy().SolutionFormulas(illustrationPage);
                return _pricingStrategy.CalculateFormulas(illustrationPage, fromYourSolutions, _cachedYourSolution, customSolution, out largeCompany);
            }
        }

        private void UpdateYourSolutions(IllustrationPage illustrationPage)
        {
            _cachedYourSolution = _yourSolutionStrategy.CalculateFormulas(illustrationPage);
        }

        public ICustomSolutionStrategy GetCustomSolutionStrategy()
        {
            if (_customSolutionStrategy == null)
            {
                _customSolutionStrategy = new CustomSolutionStrategy();
            }
            return _customSolutionStrategy;
        }

        /// <summary>
        /// Returns true with a message when the interest strategy must be dropped, and a zero loan
        /// balance is checked first. Example: DirLoan 100000 and ITLoan 0.05 give a limit of 5000.
        /// Distribute 6000 then removes the strategy, while 5000 keeps it.
        /// </summary>
        public bool CheckRemoveInterest(IllustrationPage page,
                                        out string messInterest)
        {
            messInterest = null;
            if (page.DirLoan == 0)
            {
                messInterest = "The Interest strategy has been removed as the balance of the director's loan account is £0.";
                return true;
            }
            else if (page.Distribute > (page.DirLoan * page.ITLoan))
            {
                messInterest = string.Format(
                    "The Interest strategy has been removed as it does not work above the balance of the director's loan account multiplied by the borrowing rate (£{0}).",
                    (page.DirLoan * page.ITLoan).ToString("###,###,###,##0"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// The checks run in order and the first failing one sets the message. They test for no
        /// third-party fee, then, for a gross distribution, Distribute below MinAlchemyCon.
        /// Otherwise they test whether the trade amount is below MinAlchemyCon.
        /// </summary>
        public bool CheckRemoveHedgeFund(IllustrationPage page,
                                         double thirdPartyFee, double lessAlchemyDirectTrade,
                                         out string messHedgeFund)
        {
            messHedgeFund = null;

            if (thirdPartyFee == 0)
            {
                messHedgeFund = string.Format("The Alpha Index Trades strategy has been removed because there is no third party fee set.");
                return true;
            }

            if (page.DataEntry.GrossDistribution)
            {
                if (page.Distribute < page.MinAlchemyCon)
                {
                    messHedgeFund = string.Format("The Alpha Index Trades strategy has been removed as you are distributing less than £{0}. ", page.MinAlchemyCon.ToString(_formatString));
                    return true;
                }
            }
            else
            {
                if (lessAlchemyDirectTrade < page.MinAlchemyCon)
                {
                    messHedgeFund = string.Format("The Alpha Index Trades strategy has been removed as the amount that would be used in the trades (£{0}) is less than £{1}.",
                                    lessAlchemyDirectTrade.ToString(_formatString),
                                    page.MinAlchemyCon.ToString(_formatString));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Always true for this engine.
        /// </summary>
        public bool SupportsHedgeFund()
        {
            return true;
        }
    }
}
