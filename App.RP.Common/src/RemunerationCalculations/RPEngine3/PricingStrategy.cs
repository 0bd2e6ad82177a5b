/*
 * Turns the tax savings of already calculated solutions into three priced service options.
 * CalculateFormulas stores the page, the solution list and an optional custom solution in fields.
 * It then chooses the large- or small-company path by comparing a distribution amount with
 * MinAlchemyCon. Both paths first refill the tax-saving fields from fixed list positions and
 * derive a saving spread. They scale that spread by page rates, clamp each tier between a page
 * floor and ceiling, round to the nearest 10 and subtract 1. Each option also carries the tax
 * saving it is quoted with. Because all inputs live in fields, each call overwrites the previous
 * call's state.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.RP.Common.RemunerationCalculations.RPEngine3
{
    class PricingStrategy
    {
        private IllustrationPage _page;
        private bool _isYourSolutions;
        private IList<Solution> _solutions;
        private Solution _customSolution;

        /// <summary>
        /// Tax savings read from the solution list by ReloadTaxSavingValues. A _tsCustom value of
        /// -1 means there is no custom solution, and the min/max expressions below swap in neutral
        /// values for it.
        /// </summary>
        private double _tsDividend;
        private double _tsInterest;
        private double _tsHedgeFund;
        private double _tsCustom;

        /// <summary>
        /// The fields are assigned before anything else because IsLargeCompany and both
        /// calculations read them. The largeCompany output reports which path produced the options.
        /// </summary>
        public IList<PriceOption> CalculateFormulas(IllustrationPage page, bool isFromYourSolutions, IList<Solution> solutions, Solution customSolution, out bool largeCompany)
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

        /// <summary>
        /// From the solutions screen the test uses Distribute; otherwise it uses HedgeFundRoute,
        /// and a null route means small company. A value equal to MinAlchemyCon counts as large.
        /// </summary>
        private bool IsLargeCompany
        {
            get
            {
                if (_isYourSolutions)
                {
                    return _page.Distribute >= _page.MinAlchemyCon;
                }
                else
                {
                    if (_page.HedgeFundRoute != null)
                        return _page.HedgeFundRoute.Value >= _page.MinAlchemyCon;
                    return false;
                }
            }
        }

        private IList<PriceOption> CalculateSmallCompany()
        {
            ReloadTaxSavingValues();
            // A _tsCustom of -1 becomes 0 for the maximum and int.MaxValue for the minimum, so it
            // can win neither comparison. The hedge-fund saving is not part of this spread.
            // Example: dividend 3000, interest 5000 and no custom solution give max 5000, min 3000
            // and a difference of 2000.
            var max = Math.Max(_tsDividend, Math.Max(_tsInterest, _tsCustom == -1 ? 0 : _tsCustom));
            var min = Math.Min(_tsDividend, Math.Min(_tsInterest, _tsCustom == -1 ? int.MaxValue : _tsCustom));
            // The spread passes through float before being stored as double, so it keeps only
            // float precision.
            double taxSavingDifference = Convert.ToSingle(max - min);

            // Each tier's estimate is the spread times that tier's rate; a spread of 2000 with
            // SmallCoStd 0.5 gives a standard estimate of 1000.
            var valueCostEstimateAmount = taxSavingDifference * _page.SmallCoValue;
            var standardCostEstimateAmount = taxSavingDifference * _page.SmallCoStd;
            var premiumCostEstimateAmount = taxSavingDifference * _page.SmallCoPrem;

            // The standard and premium floors scale SmallCoMin by each tier's rate relative to the
            // value rate.
            var valueMin = _page.SmallCoMin;
            var standardMin = valueMin * (_page.SmallCoStd / _page.SmallCoValue);
            var premiumMin = valueMin * (_page.SmallCoPrem / _page.SmallCoValue);

            // The ceilings scale SmallCoMax by rate ratios taken against SmallCoPrem.
            var valueMax = _page.SmallCoMax;
            var standardMax = valueMax * (_page.SmallCoStd / _page.SmallCoPrem);
            var premiumMax = valueMax * (_page.SmallCoValue / _page.SmallCoPrem);

            // Each cost is the estimate raised to its floor when below the ceiling, or the ceiling
            // otherwise. It is then rounded to a multiple of 10 with Math.Round's default
            // half-to-even rule and reduced by 1, so it ends in 9. Example: 1234 gives
            // Math.Round(123.4)=123, then 1230, then 1229; 125 gives Math.Round(12.5)=12, then
            // 119.
            var valueCost = (int)(Math.Round(((valueCostEstimateAmount < premiumMax ? Math.Max(valueCostEstimateAmount, valueMin) : premiumMax) / 10.0)) * 10) - 1;
            var standardCost = (int)(Math.Round((standardCostEstimateAmount < standardMax ? Math.Max(standardCostEstimateAmount, standardMin) : standardMax) / 10.0) * 10) - 1;
            var premiumCost = (int)(Math.Round((premiumCostEstimateAmount < valueMax ? Math.Max(premiumCostEstimateAmount, premiumMin) : valueMax) / 10.0) * 10) - 1;

            double taxSaving;
            // A custom solution is quoted only when the request is not from the solutions screen.
            // Otherwise the hedge-fund saving counts only once Distribute reaches MinAlchemyCon.
            if ((!_isYourSolutions) && (_customSolution != null))
            {
                taxSaving = _tsCustom;
            }
            else
            {
                taxSaving = _page.Distribute >= _page.MinAlchemyCon ? Math.Max(Math.Max(_tsDividend, _tsInterest), _tsHedgeFund)
                    : Math.Max(_tsDividend, _tsInterest);
            }

            string messInterest;
            // The third option leaves out the interest saving when CheckRemoveInterest reports it
            // removed. A new RemunerationCalculations is built just for this check, and the
            // message is discarded.
            var taxSavingNotInterest = Math.Max(_tsDividend, new RemunerationCalculations().CheckRemoveInterest(_page, out messInterest) ? 0 : _tsInterest);

            // Callers receive the options in the order premium, standard, value.
            IList<PriceOption> result = new List<PriceOption>();
            result.Add(new PriceOption { AmountInvestment = premiumCost, Title = "Option 1 - Premium:", Description = "This premium service is best suited to businesses owners who want to save the maximum amount of tax across a wider range of remuneration and employment issues.", ButtonTitle = "Premium", AmountOfTaxSaved = taxSaving });
            result.Add(new PriceOption { AmountInvestment = standardCost, Title = "Option 2 - Standard:", Description = "This is our most popular option and is for people who want to save tax on extraction.", ButtonTitle = "Standard", AmountOfTaxSaved = taxSaving });
            result.Add(new PriceOption { AmountInvestment = valueCost, Title = "Option 3 - Value:", Description = "This is the best option for people who want to extract cash in the simplest way but not necessarily the most tax effective.", ButtonTitle = "Value", AmountOfTaxSaved = taxSavingNotInterest });

            return result;
        }

        /// <summary>
        /// Uses two spreads. The advanced spread is the larger of the hedge-fund and custom savings
        /// minus the smallest of interest, dividend and custom. The premium spread is the gap
        /// between dividend and interest.
        /// </summary>
        private IList<PriceOption> CalculateLargeCompany()
        {
            ReloadTaxSavingValues();
            var maxTrade = Math.Max(_tsHedgeFund, _tsCustom);
            // Example: hedge fund 20000, dividend 3000, interest 5000 and no custom give maxTrade
            // 20000, max 20000-3000=17000 and min 5000-3000=2000.
            var max = maxTrade - Math.Min(_tsInterest, Math.Min(_tsDividend, _tsCustom == -1 ? int.MaxValue : _tsCustom));
            var min = Math.Max(_tsDividend, _tsInterest) - Math.Min(_tsDividend, _tsInterest);
            // Both spreads are rounded to whole units and narrowed to float.
            double advanceTaxSavingDifference = (float)Math.Round(max, 0);
            double premiumTaxSavingDifference = (float)Math.Round(min, 0);

            var advancedAndPremiumPlusMin = _page.BigCoMin;
            var premiumMin = advancedAndPremiumPlusMin * (_page.BigCoPremPlus / _page.BigCoPrem);

            var advancedAndPremiumPlusMax = _page.BigCoMax;
            var premiumPlusMax = advancedAndPremiumPlusMax * (_page.BigCoPremPlus / _page.BigCoAdd);
            var adMax = (advancedAndPremiumPlusMax * (_page.BigCoPrem / _page.BigCoAdd));

            // The advanced estimate is capped at Preplusmax and has no floor other than the clamp
            // to zero below.
            var advancedCostEstimateAmount = (advanceTaxSavingDifference * _page.BigCoAdd) > _page.Preplusmax ? _page.Preplusmax : (advanceTaxSavingDifference * _page.BigCoAdd);
            var premiumCostEstimateAmount = (premiumTaxSavingDifference * _page.BigCoPrem);
            var premiumPlusCostEstimateAmount = (premiumTaxSavingDifference * _page.BigCoPremPlus);

            // Premium is clamped between BigCoMin and adMax, and premium plus between premiumMin
            // and premiumPlusMax. Both then get the same round-to-10-minus-1 step as the
            // small-company prices, but these costs stay float.
            var premiumCost = (float)(Math.Round(((premiumCostEstimateAmount < adMax ? Math.Max(premiumCostEstimateAmount, advancedAndPremiumPlusMin) : adMax) / 10.0)) * 10) - 1;
            var premiumPlusCost = (float)(Math.Round(((premiumPlusCostEstimateAmount < premiumPlusMax ? Math.Max(premiumPlusCostEstimateAmount, premiumMin) : premiumPlusMax) / 10.0)) * 10) - 1;
            // Only negative estimates are lifted to 0, so a zero estimate yields -1.
            var advancedCost = (float)(Math.Round((Math.Max(advancedCostEstimateAmount, 0) / 10.0)) * 10) - 1;

            // This uses the same selection rule as the small-company path.
            double taxSaving;
            if ((!_isYourSolutions) && (_customSolution != null))
            {
                taxSaving = _tsCustom;
            }
            else
            {
                taxSaving = _page.Distribute >= _page.MinAlchemyCon ? Math.Max(Math.Max(_tsDividend, _tsInterest), _tsHedgeFund)
                    : Math.Max(_tsDividend, _tsInterest);
            }

            string messInterest;
            var taxSavingNotInterest = Math.Max(_tsDividend, new RemunerationCalculations().CheckRemoveInterest(_page, out messInterest) ? 0 : _tsInterest);

            // Options are ordered advanced, premium plus, premium, and only the last uses the
            // saving without interest.
            IList<PriceOption> result = new List<PriceOption>();
            result.Add(new PriceOption { AmountInvestment = advancedCost, Title = "Option 1 - Advanced:", Description = "This is the best option for you if you want to extract cash in the most tax effective way, you are comfortable with any associated risks, and you want the highest level of support.", ButtonTitle = "Advanced", AmountOfTaxSaved = taxSaving });
            result.Add(new PriceOption { AmountInvestment = premiumPlusCost, Title = "Option 2 - Premium Plus:", Description = "This is the best option for you if you want to extract cash in the most tax effective way and you are comfortable with any associated risks and have signed our tax planning risk document.", ButtonTitle = "Premium Plus", AmountOfTaxSaved = taxSaving });
            result.Add(new PriceOption { AmountInvestment = premiumCost, Title = "Option 3 - Premium:", Description = "Given there is risk associated with all planning, this is the best option for people who want to save tax and minimise risk using mainstream planning ideas.", ButtonTitle = "Premium", AmountOfTaxSaved = taxSavingNotInterest });

            return result;
        }

        /// <summary>
        /// All four savings are reset before reading, so values from an earlier call cannot carry
        /// over. Index 2 feeds the dividend saving and index 3 the interest saving. With fewer than
        /// 4 solutions, both stay 0.
        /// </summary>
        private void ReloadTaxSavingValues()
        {
            _tsDividend = 0;
            _tsInterest = 0;
            _tsHedgeFund = 0;
            _tsCustom = -1;

            if (_solutions.Count >= 4)
            {
                _tsDividend = _solutions[2].PotentialTaxSaving;
                _tsInterest = _solutions[3].PotentialTaxSaving;
            }

            // With fewer than 5 solutions, the hedge fund saving stays at 0.
            if (_solutions.Count >= 5)
            {
                _tsHedgeFund = _solutions[4].PotentialTaxSaving;
            }

            // The custom saving is read under the same condition the pricing methods use to quote
            // it.
            if ((!_isYourSolutions) && (_customSolution != null))
            {
                _tsCustom = _customSolution.PotentialTaxSaving;
            }
        }
    }
}
