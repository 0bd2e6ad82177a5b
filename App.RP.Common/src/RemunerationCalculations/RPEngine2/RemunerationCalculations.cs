/*
 * Coordinates the solution and pricing strategies for an illustration page and caches the last
 * computed solution list. Pricing reuses that list and only computes it when none exists yet;
 * YourSolutionsFormulas always recomputes it. On the custom path, a custom solution is built fresh
 * on each call and passed to pricing. The class also holds the rules that drop the Interest and
 * Alpha Index Trades strategies, returning a message explaining each removal.
 */
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations.RPEngine2.CustomSolutionCal;
using App.RP.Common.RemunerationCalculations.RPEngine2.YourSolutions;


namespace App.RP.Common.RemunerationCalculations.RPEngine2
{
    class RemunerationCalculations : IRemunerationCalculations
    {

        private YourSolutionStrategy _yourSolutionStrategy;
        private PricingStrategy _pricingStrategy;
        private CustomSolutionStrategy _customSolutionStrategy;


        public RemunerationCalculations()
        {
            _yourSolutionStrategy = new YourSolutionStrategy();
            _pricingStrategy = new PricingStrategy();

        }

        /// <summary>
        /// Null until YourSolutionsFormulas or Pricing first runs; it is set only through
        /// UpdateYourSolutions.
        /// </summary>
        private IList<Solution> _cachedYourSolution;

        public IList<Solution> YourSolutionsFormulas(IllustrationPage illustrationPage)
        {
            UpdateYourSolutions(illustrationPage);
            return _cachedYourSolution;
        }

        /// <summary>
        /// Returns null if nothing has been calculated yet.
        /// </summary>
        public IList<Solution> GetCachedYourSolutions()
        {
            return _cachedYourSolution;
        }

        /// <summary>
        /// The cached list is reused even when a different page is passed, so call
        /// YourSolutionsFormulas first for the solutions to reflect this page.
        /// </summary>
        public IList<PriceOption> Pricing(IllustrationPage illustrationPage, bool fromYourSolutions,out bool largeCompany)
        {
            if (_cachedYourSolution == null)
            {
                UpdateYourSolutions(illustrationPage);
            }

            if (fromYourSolutions)
            {
                return _pricingStrategy.CalculateFormulas(illustrationPage, fromYourSolutions, _cachedYourSolution, null,out largeCompany);
            }
            else
            {
                Solution customSolution = GetCustomSolutionStrategy().SolutionFormulas(illustrationPage);

                return _pricingStrategy.CalculateFormulas(illustrationPage, fromYourSolutions, _cachedYourSolution, customSolution, out largeCompany);
            }

        }


        private void UpdateYourSolutions(IllustrationPage illustrationPage)
        {
            _cachedYourSolution = _yourSolutionStrategy.CalculateFormulas(illustrationPage);

        }


        /// <summary>
        /// Created on first request, and the same instance is returned afterwards.
        /// </summary>
        public ICustomSolutionStrategy GetCustomSolutionStrategy()
        {
            if (_customSolutionStrategy == null)
            {
                _customSolutionStrategy = new CustomSolutionStrategy();
            }
            return _customSolutionStrategy;
        }

        /// <summary>
        /// Groups thousands with no decimals, e.g. 1234567.8 is shown as "1,234,568".
        /// </summary>
        const string _formatString = "###,###,##0";

      /// <summary>
      /// The message stays null when the strategy is kept. For example, a loan balance of 100000
      /// and a rate of 0.05 give a limit of 5000: distributing 6000 removes the strategy, while
      /// 5000 keeps it.
      /// </summary>
      public bool CheckRemoveInterest(IllustrationPage page, out string messInterest)
      {
        messInterest = null;
        if (page.DirLoan == 0)
        {
          messInterest = "The Interest strategy has been removed as the balance of the director's loan account is £0.";
          return true;
        } else
          if (page.Distribute > page.DirLoan*page.ITLoan)
          {
            messInterest =
              string.Format(
                "The Interest strategy has been removed as it does not work above the balance of the director's loan account multiplied by the borrowing rate (£{0}).",
                (page.DirLoan*page.ITLoan).ToString("###,###,###,##0"));
            return true;
          }

        return false;
      }
      /// <summary>
      /// A zero fee always removes the strategy. Otherwise a gross distribution is tested against
      /// the minimum and a net one tests the trade amount instead; equal to the minimum keeps it.
      /// </summary>
      public bool CheckRemoveHedgeFund(IllustrationPage page, double thirdPartyFee, double lessAlchemyDirectTrade, out string messHedgeFund)
      {
        messHedgeFund = null;
        if (thirdPartyFee == 0)
        {
          messHedgeFund = string.Format("The Alpha Index Trades strategy has been removed because there is no third party fee set.");
          return true;
        } else
        {
          if (page.DataEntry.GrossDistribution)
          {
            if (page.Distribute < page.MinAlchemyCon)
            {
              messHedgeFund =
                string.Format(
                  "The Alpha Index Trades strategy has been removed as you are distributing less than £{0}. ",
                  page.MinAlchemyCon.ToString(_formatString));
              return true;
            }
          }
          else
            if (lessAlchemyDirectTrade < page.MinAlchemyCon)
            {
              messHedgeFund =
                string.Format(
                  "The Alpha Index Trades strategy has been removed as the amount that would be used in the trades (£{0}) is less than £{1}.",
                  lessAlchemyDirectTrade.ToString(_formatString), page.MinAlchemyCon.ToString(_formatString));
              return true;
            }
          return false;
        }
      }

      public bool SupportsHedgeFund()
      {
        return true;
      }
    }
}
