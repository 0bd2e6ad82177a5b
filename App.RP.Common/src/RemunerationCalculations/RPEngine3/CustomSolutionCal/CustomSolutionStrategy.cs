/*
 * Assembles a full Solution for custom, user-entered values by combining four formula objects for
 * bonus, hedge fund, dividend and interest. The formula objects are created once with no page, and
 * each call to SolutionFormulas first hands all four the same IllustrationPage before any figure
 * is read. The profit lines are built top to bottom: revised profit, corporation tax, dividend and
 * retained profit follow in that order because each step uses the one before it. The call also
 * stores the four net amounts for CachedNetAmounts and compares the result with a bonus-only
 * baseline to give the potential saving.
 */
namespace App.RP.Common.RemunerationCalculations.RPEngine3.CustomSolutionCal
{
    using System;
    using System.Linq;
    using RP.Common.Externals;
    using RP.Common.Pages;
    using RP.Common.RemunerationCalculations.RPEngine3.YourSolutions;

    /// <summary>
    /// This strategy is used when the user enters custom values(directly) when the model is calculating the data.
    /// </summary>
    internal class CustomSolutionStrategy : ICustomSolutionStrategy
    {
        private CustomBonusSolutionFormulas _bonusFormulas;
        private CustomHedgeFundSolutionFormulas _hedgeFundFormulas;
        private CustomDividendSolutionFormulas _dividendFormulas;
        private CustomInterestSolutionFormulas _interestFormulas;

        /// <summary>
        /// Net amounts from the last SolutionFormulas call, in the order bonus, dividend, interest,
        /// hedge fund; null until the first call and replaced on each call.
        /// </summary>
        private double[] _cachedNetAmounts;

        internal CustomSolutionStrategy()
        {
            this._bonusFormulas = new CustomBonusSolutionFormulas();
            this._hedgeFundFormulas = new CustomHedgeFundSolutionFormulas();
            this._dividendFormulas = new CustomDividendSolutionFormulas();
            this._interestFormulas = new CustomInterestSolutionFormulas();
        }

        public Solution SolutionFormulas(IllustrationPage page)
        {
            // These four calls must come first, because the formula objects hold no page until
            // UpdatePage runs and every formula reads Page.
            this._bonusFormulas.UpdatePage(page);
            this._hedgeFundFormulas.UpdatePage(page);
            this._dividendFormulas.UpdatePage(page);
            this._interestFormulas.UpdatePage(page);

            Solution result = this._bonusFormulas.CalculateSolution();
            // Only the leading profit lines are copied from the bonus solution; everything else is
            // recomputed here.
            Solution sol = new Solution();
            sol.ProfitBeforeDirectorSalary = result.ProfitBeforeDirectorSalary;
            sol.LessDirectorSalary = result.LessDirectorSalary;
            sol.LessEmployersNICWas = result.LessEmployersNICWas;
            sol.ExistingProfitChareableToCorporationTax = result.ExistingProfitChareableToCorporationTax;
            sol.LessBonus = result.LessBonus;
            sol.LessEmployersNIC = result.LessEmployersNIC;
            sol.LessThirdPartyFees = this._hedgeFundFormulas.CalLessThirdPartyFees();
            sol.LessInterestOnLoanAccounts = page.Interest;
            sol.LessHedgeFundTrade = this._hedgeFundFormulas.CalLessHedgeFundTrade();
            sol.RevisedProfitChareableToCorporationTax = sol.ExistingProfitChareableToCorporationTax - sol.LessBonus -
                                                         sol.LessEmployersNIC -
                                                         sol.LessThirdPartyFees - sol.LessInterestOnLoanAccounts - sol.LessHedgeFundTrade;

            // Corporation tax needs the revised profit, and the dividend needs both of them, so
            // these steps must stay in this order.
            sol.LessCorporationTax = this.LessCorporationTax(page, sol.RevisedProfitChareableToCorporationTax);
            sol.LessDividend = _dividendFormulas.CalLessDividend(sol.RevisedProfitChareableToCorporationTax,
                sol.LessCorporationTax);
            sol.RetainedProfit = sol.RevisedProfitChareableToCorporationTax - sol.LessCorporationTax - sol.LessDividend;
            sol.ThirdPartyPersonalFees = this._hedgeFundFormulas.CalThirdPartyPersonalFees();
            sol.AdditionalEmployeesNIC = _bonusFormulas.CalAdditionalEmployeesNIC();
            sol.AdditionalPersonalTax = this._hedgeFundFormulas.CalAdditionalPersonalTax() +
                                        _bonusFormulas.CalAdditionalPersonalTax() +
                                        _interestFormulas.CalAdditionalPersonalTax() +
                                        _dividendFormulas.CalAdditionalPersonalTax(sol.LessDividend);

            sol.PersonalTaxTotal = sol.ThirdPartyPersonalFees + sol.AdditionalEmployeesNIC + sol.AdditionalPersonalTax;

            _cachedNetAmounts = new[]
            {
                this._bonusFormulas.CalNetAmountRecieved(), this._dividendFormulas.CalNetAmountRecieved(sol.LessDividend),
                this._interestFormulas.CalNetAmountRecieved(), this._hedgeFundFormulas.CalNetAmountRecieved()
            };

            sol.NetAmountRecieved = _cachedNetAmounts.Sum();

            double effectiveTaxRateOnExtractionIncludingFeesNum = sol.LessEmployersNIC + sol.LessThirdPartyFees +
                                      sol.LessCorporationTax + sol.ThirdPartyPersonalFees + sol.AdditionalEmployeesNIC +
                                      sol.AdditionalPersonalTax + this._bonusFormulas.OriginalCorporationTax();
            double gross_dividend = _dividendFormulas.CalLessDividend(sol.RevisedProfitChareableToCorporationTax,
                sol.LessCorporationTax);
            double gross_Bonus = _bonusFormulas.GrossBonusTotal(page.Bonus);
            double gross_Interest = page.Interest;
            double gross_HedgeFund = _hedgeFundFormulas.CalAvailableForDistribution();
            // Only the dividend is grossed up here, by 1/(1 - CTCredit); for example with a credit
            // of 0.1 a 9,000 dividend counts as 10,000 in this denominator.
            double effectiveTaxRateOnExtractionIncludingFeesDenom = (gross_dividend/(1 - page.CTCredit)) + gross_Bonus + gross_Interest +
                                                                    gross_HedgeFund;
            // Both rates are rounded to four decimal places before the cast to float. Because this
            // is double division, a zero denominator gives infinity or NaN rather than an
            // exception.
            sol.EffectiveTaxRateOnExtractionIncludingFees = (float)Math.Round(effectiveTaxRateOnExtractionIncludingFeesNum / effectiveTaxRateOnExtractionIncludingFeesDenom, 4);

            double effectiveRateOfPersonalTaxNum = sol.PersonalTaxTotal;
            double effectiveRateOfPersonalTaxDenom = gross_dividend + gross_Bonus + gross_Interest + gross_HedgeFund;
            sol.EffectiveRateOfPersonalTax = (float)Math.Round(effectiveRateOfPersonalTaxNum / effectiveRateOfPersonalTaxDenom, 4);


            Solution bonusSolution = BonusSolution(page);
            // valA is minus this solution's costs and valB is the bonus baseline's costs.
            // OriginalCorporationTax appears in both and cancels, so the saving is baseline costs
            // minus custom costs, rounded with midpoints to even. Third-party fees count only on
            // the custom side.
            double valA = -sol.LessEmployersNIC - sol.LessThirdPartyFees - sol.LessCorporationTax - sol.ThirdPartyPersonalFees - sol.AdditionalEmployeesNIC - sol.AdditionalPersonalTax - _bonusFormulas.OriginalCorporationTax();
            double valB = bonusSolution.LessEmployersNIC + bonusSolution.LessCorporationTax + bonusSolution.AdditionalEmployeesNIC + bonusSolution.AdditionalPersonalTax + _bonusFormulas.OriginalCorporationTax();
            sol.PotentialTaxSaving = Math.Round(valA + valB);

            return sol;
        }

        public double[] CachedNetAmounts
        {
            get { return _cachedNetAmounts; }
        }

        /// <summary>
        /// The bonus-only solution of this strategy's engine, the baseline of the saving.
        /// </summary>
        protected virtual Solution BonusSolution(IllustrationPage page)
        {
            // Virtual so that a derived strategy can supply a different baseline; this one
            // recalculates the bonus-only figures from the same page.
            return new SolutionBonusFomulas(page).CalculateSolution();
        }

        #region Private Methods

        private double LessCorporationTax(IllustrationPage page, double taxableValue)
        {
            double lessCoporation_tax = 0.0;

            // There are three bands: the full rate at or above CTProfitBig, the small rate below
            // CTProfitSmall, and in between the full rate reduced by CTMargFrac times the gap to
            // CTProfitBig. Example with CTFull 0.25, CTProfitBig 250000, CTMargFrac 0.015 and a
            // profit of 100000 between the bounds: 25000 - 150000 × 0.015 = 22750.
            if (taxableValue >= page.CTProfitBig)
            {
                lessCoporation_tax = taxableValue * page.CTFull;
            }
            else if (taxableValue < page.CTProfitSmall)
            {
                lessCoporation_tax = taxableValue * page.CTSmall;
            }
            else
            {
                lessCoporation_tax = taxableValue * page.CTFull - (page.CTProfitBig - taxableValue) * page.CTMargFrac;
            }


            // The result is rounded to a whole number, with midpoints going to even, and returned
            // through an int, so only whole amounts come back.
            return (int)Math.Round(lessCoporation_tax, 0);
        }

        #endregion
    }
}
