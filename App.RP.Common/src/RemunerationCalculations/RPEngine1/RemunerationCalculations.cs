/*
 * Coordinates one calculation engine. It computes the your-solutions list through
 * YourSolutionStrategy and caches it. It passes that list to PricingStrategy, together with a
 * custom solution when pricing is not from the your-solutions screen. It also decides whether the
 * interest and hedge-fund strategies must be dropped and with what message. The cache is filled by
 * YourSolutionsFormulas or, on first use, by Pricing, so GetCachedYourSolutions returns null until
 * one of them has run.
 */
using System;
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations.RPEngine1.CustomSolutionCal;
using App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions;

namespace App.RP.Common.RemunerationCalculations.RPEngine1 {
  internal class RemunerationCalculations : IRemunerationCalculations {
    private YourSolutionStrategy _yourSolutionStrategy;
    private PricingStrategy      _pricingStrategy;


    private CustomSolutionStrategy _customSolutionStrategy;

    private IList<Solution> _cachedYourSolution;

    /// <summary>
    /// Groups thousands and shows no decimals; in an English culture 1234567.8 prints as 1,234,568.
    /// </summary>
    private const string _formatString = "###,###,##0";

    public RemunerationCalculations() {
      _yourSolutionStrategy = new YourSolutionStrategy();
      _pricingStrategy = new PricingStrategy();
    }

    public IList<Solution> YourSolutionsFormulas( IllustrationPage illustrationPage ) {
      UpdateYourSolutions( illustrationPage );
      return _cachedYourSolution;
    }

    public IList<Solution> GetCachedYourSolutions() {
      return _cachedYourSolution;
    }


    /// <summary>
    /// An existing cache is not recomputed for the page passed here, so after the page changes
    /// YourSolutionsFormulas must run first to refresh it. Outside the your-solutions screen a
    /// custom solution is calculated from the page on every call.
    /// </summary>
    public IList<PriceOption> Pricing( IllustrationPage illustrationPage, bool fromYourSolutions, out bool largeCompany ) {
      if ( _cachedYourSolution == null ) {
        UpdateYourSolutions( illustrationPage );
      }
      if ( fromYourSolutions ) {
        return _pricingStrategy.CalculateFormulas( illustrationPage, fromYourSolutions, _cachedYourSolution, null, out largeCompany );
      }
      Solution cussol = GetCustomSolutionStrategy().SolutionFormulas( illustrationPage );
      return _pricingStrategy.CalculateFormulas( illustrationPage, fromYourSolutions, _cachedYourSolution, cussol, out largeCompany );
    }


    private void UpdateYourSolutions( IllustrationPage illustrationPage ) {
      _cachedYourSolution = _yourSolutionStrategy.CalculateFormulas( illustrationPage );
    }

    /// <summary>
    /// Created on first request and reused afterwards.
    /// </summary>
    public ICustomSolutionStrategy GetCustomSolutionStrategy() {
      if ( _customSolutionStrategy == null ) {
        _customSolutionStrategy = new CustomSolutionStrategy();
      }
      return _customSolutionStrategy;
    }

    #region Hedge Fund/Interest 

    /// <summary>
    /// Returns true with a message when the interest strategy must go: either a zero director's
    /// loan, or Distribute above DirLoan times ITLoan. Example: DirLoan 50000 at ITLoan 0.03 allows
    /// 1500, so Distribute 2000 removes it. The message is null when the result is false.
    /// </summary>
    public bool CheckRemoveInterest( IllustrationPage page, out string messInterest ) {
      messInterest = null;
      if ( page.DirLoan == 0 ) {
        messInterest = "The Interest strategy has been removed as the balance of the director's loan account is £0.";
        return true;
      }
      if ( page.Distribute > ( page.DirLoan * page.ITLoan ) ) {
        messInterest =
          $"The Interest strategy has been removed as it does not work above the balance of the director's loan account multiplied by the borrowing rate (£{ ( page.DirLoan * page.ITLoan ).ToString( "###,###,###,##0" ) }).";
        return true;
      }
      return false;
    }


    /// <summary>
    /// A zero third party fee removes the strategy before anything else. After that, gross
    /// distribution tests Distribute against MinAlchemyCon, and net distribution tests
    /// lessAlchemyDirectTrade against it.
    /// </summary>
    public bool CheckRemoveHedgeFund( IllustrationPage page, double thirdPartyFee, double lessAlchemyDirectTrade, out string messHedgeFund ) {
      messHedgeFund = null;
      if ( thirdPartyFee == 0 ) {
        messHedgeFund = $"The Alpha Index Trades strategy has been removed because there is no third party fee set.";
        return true;
      }
      if ( page.DataEntry.GrossDistribution ) {
        if ( page.Distribute < page.MinAlchemyCon ) {
          messHedgeFund = $"The Alpha Index Trades strategy has been removed as you are distributing less than £{ page.MinAlchemyCon.ToString(  _formatString  ) }. ";
          return true;
        }
      } else if ( lessAlchemyDirectTrade < page.MinAlchemyCon ) {
        messHedgeFund = $"The Alpha Index Trades strategy has been removed as the amount that would be used in the trades (£{ lessAlchemyDirectTrade.ToString( _formatString ) }) is less than £{ page.MinAlchemyCon.ToString(  _formatString  ) }.";
        return true;
      }
      return false;
    }

    #endregion

    public bool SupportsHedgeFund() {
      return true;
    }
  }
}
