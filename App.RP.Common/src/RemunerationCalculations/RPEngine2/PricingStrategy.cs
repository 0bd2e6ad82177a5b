/*
 * Turns the potential tax savings of already calculated solutions into three priced service
 * options. CalculateFormulas stores its inputs in fields and picks the large or small tier by
 * comparing the amount distributed, or the hedge fund route, with the page minimum. Each tier
 * first reloads the per-strategy savings from the solution list by position. It then bases each
 * fee on a spread between savings, scales it by page rates, clamps it between a minimum and a
 * maximum, and rounds it to the nearest ten minus one. Each call overwrites the previous call's
 * fields.
 */
using System;
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine2
{
  class PricingStrategy
  {
    private IllustrationPage _page;
    private bool _isYourSolutions;
    private IList<Solution>  _solutions;
    private Solution _customSolution;
    private double _tsDividend;
    private double _tsInterest;
    private double _tsHedgeFund;
    /// <summary>
    /// -1 marks "no custom solution"; the min and max steps swap this for 0 or Int32.MaxValue so it
    /// does not affect the result.
    /// </summary>
    private double _tsCustom;

    /// <summary>
    /// The calculation methods read the inputs only through these fields, so they must be assigned
    /// before IsLargeCompany or either Calculate method runs; largeCompany reports which tier
    /// priced the options.
    /// </summary>
    public IList<PriceOption> CalculateFormulas(IllustrationPage page, bool isFromYourSolutions, IList<Solution> solutions, Solution customSolution,out bool largeCompany)
    {
      _page = page;
      _isYourSolutions = isFromYourSolutions;
      _solutions = solutions;
      _customSolution = customSolution;
      largeCompany = IsLargeCompany;
      if (IsLargeCompany)
        return CalculateLargeCompany();
      return CalculateSmallCompany();
    }

    private bool IsLargeCompany
    {
      get
      {
        // On the custom path a null HedgeFundRoute always counts as small.
        if (_isYourSolutions)
        {
          return _page.Distribute >= _page.MinAlchemyCon;
        }
        else
        {
          if (_page.HedgeFundRoute != null)
          {
            return _page.HedgeFundRoute.Value >= _page.MinAlchemyCon;
          }
          return false;
        }
      }
    }

    private IList<PriceOption> CalculateSmallCompany()
    {
      ReloadTaxSavingValues();
      // Best saving among dividend, interest and custom, with an absent custom counted as 0; e.g.
      // dividend 5000, interest 3000 and no custom give 5000.
      double taxSaving = Math.Max(_tsDividend, Math.Max(_tsInterest, _tsCustom == -1 ?  0 : _tsCustom)); ;
      // Worst saving, with an absent custom replaced by Int32.MaxValue so it is ignored; the
      // example above gives 3000, a range of 2000.
      double taxSaving2 = Math.Min(_tsDividend, Math.Min(_tsInterest, _tsCustom == -1 ? Int32.MaxValue : _tsCustom));
      double taxSavingRange = Convert.ToSingle(taxSaving - taxSaving2);
      var vSolution = taxSavingRange * _page.SmallCoValue;
      var stdSolution = taxSavingRange * _page.SmallCoStd;
      var prem = taxSavingRange * _page.SmallCoPrem;
      var vMinValue = _page.SmallCoMin;
      var stdMinValue = vMinValue * (_page.SmallCoStd / _page.SmallCoValue);
      var premMinValue = vMinValue * (_page.SmallCoPrem / _page.SmallCoValue);
      var vMaxValue = _page.SmallCoMax;
      var stdMaxValue = vMaxValue * (_page.SmallCoStd / _page.SmallCoPrem);
      var vPremMaxValue = vMaxValue * (_page.SmallCoValue / _page.SmallCoPrem);
      // Below the maximum the fee is raised to at least the minimum, otherwise the maximum is
      // used; it is then rounded to tens and reduced by one, e.g. 1234 becomes 1230 and then 1229.
      var v1 = (int) (Math.Round((vSolution < vPremMaxValue ? Math.Max(vSolution, vMinValue) : vPremMaxValue) / 10.0)*10.0) - 1;
      var std1 = (int) (Math.Round((stdSolution < stdMaxValue ? Math.Max(stdSolution, stdMinValue) : stdMaxValue) / 10.0) * 10.0) - 1;
      var prem1 = (int) (Math.Round((prem < vMaxValue ? Math.Max(prem, premMinValue) : vMaxValue) / 10.0) * 10.0) - 1;

      var taxSavingAmount = 0.0;
      // A supplied custom solution shows only its own saving; otherwise the hedge fund saving
      // counts only when the distribution reaches the minimum.
      if (!_isYourSolutions && _customSolution != null)
      {
        taxSavingAmount = _tsCustom;
      }
      else
      {
        taxSavingAmount = _page.Distribute >= _page.MinAlchemyCon
          ? Math.Max(Math.Max(_tsDividend, _tsInterest), _tsHedgeFund)
          : Math.Max(_tsDividend, _tsInterest);
      }

      string mes;
      // The third option shows the dividend saving, plus interest only while CheckRemoveInterest
      // keeps that strategy; the removal message is not used here.
      var taxSavingAmountRemoveInterest = Math.Max(_tsDividend, new RemunerationCalculations().CheckRemoveInterest(_page, out mes) ? 0 : _tsInterest);

      // Options are listed from the highest-priced service to the simplest: Premium, Standard,
      // Value.
      IList<PriceOption> _priceOptions = new List<PriceOption>();
      _priceOptions.Add(new PriceOption
      {
        AmountInvestment = prem1,
        Title = "Option 1 - Premium:",
        Description = "This premium service is best suited to businesses owners who want to save the maximum amount of tax across a wider range of remuneration and employment issues.",
        ButtonTitle = "Premium",
        AmountOfTaxSaved = taxSavingAmount
      });

      _priceOptions.Add(new PriceOption
      {
        AmountInvestment = std1,
        Title = "Option 2 - Standard:",
        Description = "This is our most popular option and is for people who want to save tax on extraction.",
        ButtonTitle = "Standard",
        AmountOfTaxSaved = taxSavingAmount
      });

      _priceOptions.Add(new PriceOption
      {
        AmountInvestment = v1,
        Title = "Option 3 - Value:",
        Description = "This is the best option for people who want to extract cash in the simplest way but not necessarily the most tax effective.",
        ButtonTitle = "Value",
        AmountOfTaxSaved = taxSavingAmountRemoveInterest
      });

      return _priceOptions;
    }

    private IList<PriceOption> CalculateLargeCompany()
    {
      ReloadTaxSavingValues();
      // Spread from the best of hedge fund and custom down to the lowest saving; e.g. hedge fund
      // 9000, dividend 5000, interest 3000 and no custom give 6000.
      double taxSaving = Math.Max(_tsHedgeFund, _tsCustom) - Math.Min(_tsInterest, Math.Min(_tsDividend, _tsCustom == -1 ? Int32.MaxValue : _tsCustom));
      // Spread between dividend and interest only, used for the two Premium fees.
      double taxSavingAdvance = Math.Max(_tsDividend, _tsInterest) - Math.Min(_tsDividend, _tsInterest);

      var vSolution = (float) Math.Round(taxSaving, 0);
      var prem = (float) Math.Round(taxSavingAdvance, 0);
      var vMinValue = _page.BigCoMin;
      var premMinValue = vMinValue * (_page.BigCoPremPlus / _page.BigCoPrem);
      var vMaxValue = _page.BigCoMax;
      var premplusMaxValue = vMaxValue * (_page.BigCoPremPlus / _page.BigCoAdd);
      var premMaxValue = vMaxValue * (_page.BigCoPrem / _page.BigCoAdd);
      // The Advanced fee is capped at Preplusmax but has no minimum applied.
      var vadType = vSolution * _page.BigCoAdd > _page.Preplusmax ? _page.Preplusmax : vSolution * _page.BigCoAdd;
      var prem3 = prem * _page.BigCoPrem;
      var premplus = prem * _page.BigCoPremPlus;
      var prem2 = (float) (Math.Round((prem3 < premMaxValue ? Math.Max(prem3, vMinValue) : premMaxValue) / 10.0) * 10.0) - 1.0;
      var premplus1 = (float)(Math.Round((premplus < premplusMaxValue ? Math.Max(premplus, premMinValue) : premplusMaxValue) / 10.0) * 10.0) - 1.0;
      // Negative values are floored at 0, so a zero saving gives a fee of -1 after the minus one.
      var v = (float)(Math.Round(Math.Max(vadType, 0) / 10.0) * 10.0) - 1.0;

      var taxSavingAmount = 0.0;
      if (!_isYourSolutions && _customSolution != null)
      {
        taxSavingAmount = _tsCustom;
      }
      else
      {
        taxSavingAmount = _page.Distribute >= _page.MinAlchemyCon
          ? Math.Max(Math.Max(_tsDividend, _tsInterest), _tsHedgeFund)
          : Math.Max(_tsDividend, _tsInterest);
      }

      string mes;
      var taxSavingAmountRemoveInterest = Math.Max(_tsDividend, new RemunerationCalculations().CheckRemoveInterest(_page, out mes) ? 0 : _tsInterest);

      // Options are listed as Advanced, Premium Plus, Premium; only the last one uses the saving
      // without a removed interest strategy.
      IList<PriceOption> _priceOptions = new List<PriceOption>();
      _priceOptions.Add(new PriceOption
      {
        AmountInvestment = v,
        Title = "Option 1 - Advanced:",
        Description = "This is the best option for you if you want to extract cash in the most tax effective way, you are comfortable with any associated risks, and you want the highest level of support.",
        ButtonTitle = "Advanced",
        AmountOfTaxSaved = taxSavingAmount
      });

      _priceOptions.Add(new PriceOption
      {
        AmountInvestment = premplus1,
        Title = "Option 2 - Premium Plus:",
        Description = "This is the best option for you if you want to extract cash in the most tax effective way and you are comfortable with any associated risks and have signed our tax planning risk document.",
        ButtonTitle = "Premium Plus",
        AmountOfTaxSaved = taxSavingAmount
      });
      _priceOptions.Add(new PriceOption
      {
        AmountInvestment = prem2,
        Title = "Option 3 - Premium:",
        Description = "Given there is risk associated with all planning, this is the best option for people who want to save tax and minimise risk using mainstream planning ideas.",
        ButtonTitle = "Premium",
        AmountOfTaxSaved = taxSavingAmountRemoveInterest
      });

      return _priceOptions;
    }

    /// <summary>
    /// Solutions are read by position: index 2 is dividend and index 3 is interest, which need at
    /// least 4 entries, and index 4 is Alpha. If the list is too short these stay 0.
    /// </summary>
    private void ReloadTaxSavingValues()
    {
      _tsDividend = 0;
      _tsInterest = 0;
      _tsHedgeFund = 0;
      // Resetting on each call keeps values from an earlier solution list from carrying over.
      _tsCustom = -1;

      if (_solutions.Count >= 4)
      {
        _tsDividend = _solutions[2].PotentialTaxSaving;
        _tsInterest = _solutions[3].PotentialTaxSaving;
      }

      if (_solutions.Count >= 5)
      {
        _tsHedgeFund = _solutions[4].PotentialTaxSaving;
      }

      // The custom saving is loaded only on the custom path and only when a custom solution was
      // supplied.
      if (!_isYourSolutions
          && _customSolution != null)
      {
        _tsCustom = _customSolution.PotentialTaxSaving;
      }

    }

  }
}
