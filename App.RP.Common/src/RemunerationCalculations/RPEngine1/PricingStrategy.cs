/*
 * Turns the potential tax savings of a list of solutions into three priced service options, with
 * one set of tiers for a large company and another for a small one. CalculateFormulas stores its
 * arguments in instance fields, reports which tier set applies through its out parameter and
 * branches on IsLargeCompany. Both pricing paths first call ReloadTaxSavingValues, which reads
 * savings from fixed positions in the solution list into shared fields. Each price is a saving
 * spread times a page rate, held between a scaled floor and cap, rounded to tens and lowered by
 * one. The private members read the fields that CalculateFormulas sets, so it must run first, and
 * each call overwrites the previous call's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine1 {
  internal class PricingStrategy {

    private IllustrationPage _page;
    private bool             _isYourSolutions;
    private IList<Solution>  _solutions;
    private Solution         _customSolution;

    /// <summary>
    /// Savings filled in by ReloadTaxSavingValues. _tsCustom is -1 when no custom saving applies,
    /// and the min and max formulas below replace that sentinel so it does not count.
    /// </summary>
    private double _tsDividend, _tsInterest, _tsHedgeFund, _tsCustom;

    public IList<PriceOption> CalculateFormulas( IllustrationPage page, bool isFromYourSolutions, IList<Externals.Solution> solutions,
                                                 Externals.Solution customSolution, out bool largeCompany ) {
      this._page            = page;
      this._isYourSolutions = isFromYourSolutions;
      this._solutions       = solutions;
      this._customSolution  = customSolution;

      // The flag handed back to the caller comes from the same property that picks the branch
      // below, so the two match.
      largeCompany = IsLargeCompany;

      if ( IsLargeCompany ) return CalculateLargeCompany();
      return CalculateSmallCompany();
    }

    #region Private method

    /// <summary>
    /// From the your-solutions screen the company is large when Distribute reaches MinAlchemyCon.
    /// Otherwise HedgeFundRoute must have a value that reaches it, and a null route counts as
    /// small. Example: MinAlchemyCon 100000 and Distribute 120000 gives large.
    /// </summary>
    private bool IsLargeCompany {
      get {
        if ( _isYourSolutions ) {
          return _page.Distribute >= _page.MinAlchemyCon;
        }
        return _page.HedgeFundRoute != null && _page.HedgeFundRoute.Value >= _page.MinAlchemyCon;
      }
    }

    private IList<PriceOption> CalculateSmallCompany() {
      ReloadTaxSavingValues();

      // The -1 custom sentinel becomes 0 on the maximum side and int.MaxValue on the minimum side,
      // so it wins neither. The hedge fund saving is left out of the small-company spread.
      // Example: dividend 5000, interest 8000 and no custom give max 8000, min 5000 and a spread
      // of 3000.
      double taxSaveMax       = Math.Max( _tsDividend, Math.Max( _tsInterest, _tsCustom == -1 ? 0 : _tsCustom ) );
      double taxSaveMin       = Math.Min( _tsDividend, Math.Min( _tsInterest, _tsCustom == -1 ? int.MaxValue : _tsCustom ) );
      // The spread passes through single precision before it is widened back to double.
      double howMoreTaxWeSave = Convert.ToSingle( taxSaveMax - taxSaveMin );

      ////investment
      double investmentValue   = howMoreTaxWeSave * _page.SmallCoValue;
      double investmentStd     = howMoreTaxWeSave * _page.SmallCoStd;
      double investmentPremium = howMoreTaxWeSave * _page.SmallCoPrem;

      // Floors: the Value option's floor is SmallCoMin. The Standard and Premium floors are that
      // minimum scaled by their rate relative to SmallCoValue, so the three floors keep the same
      // ratios as the rates.
      double minPrice = _page.SmallCoMin;
      double yvalue   = minPrice * ( _page.SmallCoStd / _page.SmallCoValue );
      double zvalue   = minPrice * ( _page.SmallCoPrem / _page.SmallCoValue );

      // Caps: SmallCoMax caps the Premium option, and the Standard and Value caps are it scaled by
      // their rate relative to SmallCoPrem.
      double maxPrice = _page.SmallCoMax;
      double maxyvalue = maxPrice * ( _page.SmallCoStd / _page.SmallCoPrem );
      double maxevalue = maxPrice * ( _page.SmallCoValue / _page.SmallCoPrem );

      // An amount that reaches its cap takes the cap; otherwise it is raised to its floor. It is
      // then rounded to the nearest ten (Math.Round sends halves to the even ten) and reduced by
      // one, so prices end in 9. Example: 1234 inside its bounds gives 123.4, then 123, then 1230,
      // then 1229.
      int floatInvestmentValue   = ( int )( Math.Round( ( investmentValue < maxevalue ? Math.Max( investmentValue, minPrice ) : maxevalue ) / 10 ) * 10 ) - 1;
      int floatInvestmentStd     = ( int )( Math.Round( ( investmentStd < maxyvalue ? Math.Max( investmentStd, yvalue ) : maxyvalue ) / 10 ) * 10 ) - 1;
      int floatInvestmentPremium = ( int )( Math.Round( ( investmentPremium < maxPrice ? Math.Max( investmentPremium, zvalue ) : maxPrice ) / 10 ) * 10 ) - 1;

      double taxSaved;
      // The headline saving is the custom saving when a custom solution came with a call that is
      // not from the your-solutions screen. Otherwise the hedge fund saving only competes when
      // Distribute reaches MinAlchemyCon.
      if ( !_isYourSolutions && _customSolution != null ) {
        taxSaved = _tsCustom;
      } else {
        taxSaved = _page.Distribute >= _page.MinAlchemyCon ? Math.Max( Math.Max( _tsDividend, _tsInterest ), _tsHedgeFund ) : Math.Max( _tsDividend, _tsInterest );
      }

      // Listed as Premium, Standard, Value. The Value option reports only the better of the
      // dividend and interest savings, whatever the company route.
      double smallCoTaxSaved = Math.Max( _tsDividend, _tsInterest );

      IList<PriceOption> temp = new List<PriceOption> {
                                                        new PriceOption {
                                                                          AmountInvestment = floatInvestmentPremium,
                                                                          Title = "Option 1 - Premium:",
                                                                          Description =
                                                                              "This premium service is best suited to businesses owners who want to save the maximum amount of tax across a wider range of remuneration and employment issues.",
                                                                          ButtonTitle = "Premium",
                                                                          AmountOfTaxSaved = taxSaved
                                                                        },
                                                        new PriceOption {
                                                                          AmountInvestment = floatInvestmentStd,
                                                                          Title = "Option 2 - Standard:",
                                                                          Description = "This is our most popular option and is for people who want to save tax on extraction.",
                                                                          ButtonTitle = "Standard",
                                                                          AmountOfTaxSaved = taxSaved
                                                                        },
                                                        new PriceOption {
                                                                          AmountInvestment = floatInvestmentValue,
                                                                          Title = "Option 3 - Value:",
                                                                          Description =
                                                                              "This is the best option for people who want to extract cash in the simplest way but not necessarily the most tax effective.",
                                                                          ButtonTitle = "Value",
                                                                          AmountOfTaxSaved = smallCoTaxSaved
                                                                        }
                                                      };
      return temp;
    }

    private IList<PriceOption> CalculateLargeCompany() {
      ReloadTaxSavingValues();

      // The large-company spread runs from the better of the hedge fund and custom savings down to
      // the lowest of interest, dividend and custom, with the -1 sentinel replaced by int.MaxValue
      // on the minimum side. Example: hedge fund 20000, interest 8000, dividend 5000 and no custom
      // give 20000 - 5000 = 15000.
      double howMoreTaxWeSave = Math.Max( _tsHedgeFund, _tsCustom ) - Math.Min( _tsInterest, Math.Min( _tsDividend, _tsCustom == -1 ? int.MaxValue : _tsCustom ) );
      // The narrower spread between dividend and interest alone prices the two Premium tiers; with
      // the figures above it is 3000.
      double smallCoTaxSaved  = Math.Max( _tsDividend, _tsInterest ) - Math.Min( _tsDividend, _tsInterest );

      // Both spreads are rounded to whole units and narrowed to float before pricing.
      var l1 = ( float )Math.Round( howMoreTaxWeSave, 0 );
      var l2 = ( float )Math.Round( smallCoTaxSaved, 0 );

      /////pricing
      double minPrice = _page.BigCoMin;
      double maxPrice = _page.BigCoMax;

      // investment
      double investmentPlus    = l1 * _page.BigCoAdd > _page.Preplusmax ? _page.Preplusmax : ( l1 * _page.BigCoAdd );
      // The Advanced amount just above uses the wide spread l1 at the BigCoAdd rate and is capped
      // at Preplusmax. Premium and Premium Plus scale the narrow spread l2 instead.
      double investmentAdd     = l2 * _page.BigCoPrem;
      double investmentPremium = l2 * _page.BigCoPremPlus;

      // Premium Plus is floored at BigCoMin scaled by its rate relative to BigCoPrem. The two caps
      // scale BigCoMax by each rate relative to BigCoAdd.
      double yvalue = minPrice * ( _page.BigCoPremPlus / _page.BigCoPrem );

      double xvalue1 = maxPrice * ( _page.BigCoPremPlus / _page.BigCoAdd );
      double xvalue2 = maxPrice * ( _page.BigCoPrem / _page.BigCoAdd );


      // Advanced is held only at zero from below. Example: l1 15000 at BigCoAdd 0.1 gives 1500,
      // which is under Preplusmax and becomes 1499.
      double floatInvestmentPlus    = ( float )( Math.Round( Math.Max( investmentPlus, 0 ) / 10 ) * 10 ) - 1;
      // Premium is held between BigCoMin and xvalue2, and Premium Plus between yvalue and xvalue1,
      // with the same round-to-ten-less-one step as the small-company path.
      double floatInvestmentAdd     = ( float )( Math.Round( ( investmentAdd < xvalue2 ? Math.Max( investmentAdd, minPrice ) : xvalue2 ) / 10 ) * 10 ) - 1;
      double floatInvestmentPremium = ( float )( Math.Round( ( investmentPremium < xvalue1 ? Math.Max( investmentPremium, yvalue ) : xvalue1 ) / 10 ) * 10 ) - 1;


      double taxSaved;
      // Same headline-saving rule as the small-company path.
      if ( !_isYourSolutions && _customSolution != null ) {
        taxSaved = _tsCustom;
      } else {
        taxSaved = ( _page.Distribute >= _page.MinAlchemyCon ) ? Math.Max( Math.Max( _tsDividend, _tsInterest ), _tsHedgeFund ) : Math.Max( _tsDividend, _tsInterest );
      }

      double largeCoTaxSaved = Math.Max( _tsDividend, _tsInterest );

      // Listed as Advanced, Premium Plus, Premium. The last reports only the better of the
      // dividend and interest savings.
      IList<PriceOption> temp = new List<PriceOption> {
                                                        new PriceOption {
                                                                          AmountInvestment = floatInvestmentPlus,
                                                                          Title = "Option 1 - Advanced:",
                                                                          Description =
                                                                              "This is the best option for you if you want to extract cash in the most tax effective way, you are comfortable with any associated risks, and you want the highest level of support.",
                                                                          ButtonTitle = "Advanced",
                                                                          AmountOfTaxSaved = taxSaved
                                                                        },
                                                        new PriceOption {
                                                                          AmountInvestment = floatInvestmentPremium,
                                                                          Title = "Option 2 - Premium Plus:",
                                                                          Description =
                                                                              "This is the best option for you if you want to extract cash in the most tax effective way and you are comfortable with any associated risks and have signed our tax planning risk document.",
                                                                          ButtonTitle = "Premium Plus",
                                                                          AmountOfTaxSaved = taxSaved
                                                                        },
                                                        new PriceOption {
                                                                          AmountInvestment = floatInvestmentAdd,
                                                                          Title = "Option 3 - Premium:",
                                                                          Description =
                                                                              "Given there is risk associated with all planning, this is the best option for people who want to save tax and minimise risk using mainstream planning ideas.",
                                                                          ButtonTitle = "Premium",
                                                                          AmountOfTaxSaved = largeCoTaxSaved
                                                                        }
                                                      };
      return temp;
    }

    /// <summary>
    /// Resets every saving before reading, so nothing carries over from an earlier call. Dividend
    /// and interest come from positions 2 and 3 and need at least four solutions, otherwise both
    /// stay 0. The custom saving is read only when a custom solution accompanies a call not from
    /// the your-solutions screen; otherwise it stays -1.
    /// </summary>
    private void ReloadTaxSavingValues() {
      _tsDividend  = 0;
      _tsInterest  = 0;
      _tsHedgeFund = 0;
      _tsCustom    = -1;
      if ( _solutions.Count >= 4 ) {
        _tsDividend = _solutions[2].PotentialTaxSaving;
        _tsInterest = _solutions[3].PotentialTaxSaving;
      }
      if ( _solutions.Count >= 5 ) {
        // The hedge fund saving is reset above, so with fewer than five solutions it stays 0.
        _tsHedgeFund = _solutions[4].PotentialTaxSaving;
      }
      if ( !_isYourSolutions && _customSolution != null ) {
        _tsCustom = _customSolution.PotentialTaxSaving;
      }
    }

    #endregion
  }
}
