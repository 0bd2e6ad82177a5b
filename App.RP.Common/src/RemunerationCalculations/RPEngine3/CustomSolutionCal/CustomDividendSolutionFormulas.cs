/*
 * Works out the dividend route for a custom solution: how much of a requested dividend is left
 * after corporation tax, and how much extra personal income tax the directors pay on it. CT3
 * prices corporation tax on the profit PCTCT in three tiers. AFD3 then scales that tax down to the
 * dividend's share of the profit. CalLessDividend grosses a dividend back up by the same kind of
 * share. YR_EIT_Dividend splits the result over directors by shareholding, stacks each slice on
 * top of salary, other income, bonus and loan interest, and prices it through
 * CalculationOfIncomeTaxDividend. All rates and thresholds are read from Page.
 */
using App.RP.Common.RemunerationCalculations.RPEngine3;
using App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.CustomSolutionCal
{
    using System;
    using RP.Common.Externals;
    using RP.Common.Pages;

    /// <summary>
    /// Class contains Dividend based formulas for YourSolutions
    /// </summary>
    internal class CustomDividendSolutionFormulas : BaseCustomSolutionFomulas
    {
        public CustomDividendSolutionFormulas()
        {
        }

        #region Public Methods

        /// <summary>
        /// label is available for distribution
        /// </summary>
        internal double CalAvailableForDistribution()
        {
            return this.AFD3();
        }
        #region Calculate NAR

        /// <summary>
        /// Net amount to the client
        /// </summary>
        internal double CalNetAmountRecieved(double lessDividend)
        {
            // Net to the client is the dividend handed in less the extra tax it causes, rounded
            // half away from zero, so 1,234.5 becomes 1,235.
            return Math.Round(lessDividend - this.YR_EIT_Dividend(lessDividend), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Calculates less dividends
        /// </summary>
        internal double CalLessDividend(double revisedProfile, double corporationTax)
        {
            // A zero or negative Dividend gives nothing, whatever the profit or tax.
            if (Page.Dividend > 0)
            {
                if (!Page.DataEntry.GrossDistribution)
                {
                    // Adds back the dividend's proportional slice of corporation tax: Dividend
                    // 8,000, corporationTax 2,000 and revisedProfile 10,000 give 8,000 + 2,000 *
                    // 8,000 / 10,000 = 9,600.
                    return Page.Dividend + corporationTax*Page.Dividend/revisedProfile;
                }
                else
                {
                    // A gross distribution passes the dividend through unchanged.
                    return Page.Dividend;
                }
            }
            else return 0;

        }

        #region Additional Personal Tax for Client

        /// <summary>
        /// Additional personal tax for client
        /// </summary>
        internal double CalAdditionalPersonalTax(double lessDividend)
        {
            return this.YR_EIT_Dividend(lessDividend);
        }

        /// <summary>
        /// Sums, over all directors, the extra income tax caused by each director's slice of
        /// lessDividend.
        /// </summary>
        internal double YR_EIT_Dividend(double lessDividend)
        {
            double ytetdv = 0;
            foreach (Director director in Page.DataEntry.Directors)
            {
                // Bonus and interest count as lower income, so the dividend is taxed on top of
                // them.
                double bonus = GrossBonus(director, Page.Bonus) + InterestOnLoanAccountsPerDirector(director, Page.Interest);
                // The dividend is split by shareholding, so a 0.25 share of a 10,000 lessDividend
                // is 2,500.
                double divi = director.GetPercentageOfShares()*lessDividend;
                // Grosses the dividend up for the tax credit; with a credit of 0.1, 900 becomes
                // 1,000.
                double grossUpDividend = divi * (1 / (1 - Page.CTCredit));
                // Total taxable income with the grossed-up dividend, rounded to whole pounds
                // through float; it feeds only the allowance taper below.
                double ttiw = (float)Math.Round(director.SalaryAlreadyPaid + director.OtherTaxableIncome + bonus + grossUpDividend, 0);

                double personalAllowanceReduction = 0;
                // The personal allowance drops by 1 for every 2 of income above AllAdd; at ITPA *
                // 2 over that level none is left.
                if (ttiw < Page.AllAdd)
                {
                    personalAllowanceReduction = Page.ITPA;
                }
                else
                {
                    if ((ttiw - Page.AllAdd)/2 < Page.ITPA)
                    {
                        personalAllowanceReduction = Page.ITPA - (ttiw - Page.AllAdd)/2;
                    }
                    else
                    {
                        personalAllowanceReduction = Page.ITPA - Page.ITPA;
                    }
                }

                // Turned into a negative adjustment so adding it to income takes off the allowance
                // that is left.
                personalAllowanceReduction = 0 - Math.Abs(personalAllowanceReduction);

                // Basic band left after non-dividend income less the remaining allowance; the
                // reduction is negative, so adding it lowers the income. A used-up band gives a
                // negative gap, which is clamped to zero.
                var bandHigher = Page.ITHighBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome + bonus + personalAllowanceReduction);
                if(bandHigher < 0) bandHigher = 0;

                var bandAdd = 0.0;
                // The test holds when non-dividend income is above ITHighBand, and then only the
                // part of the higher band above that income is free. Otherwise the whole ITAddBand
                // - ITHighBand width is free. Unlike bandHigher, no allowance is taken off here.
                if (Page.ITAddBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome + bonus) < Page.ITAddBand - Page.ITHighBand)
                {
                    bandAdd = Page.ITAddBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome + bonus);
                }
                else
                {
                    bandAdd = Page.ITAddBand - Page.ITHighBand;
                }
                if (bandAdd < 0) bandAdd = 0;

                // Tax on income with the dividend minus tax on income without it gives the extra
                // tax caused by the dividend alone.
                ytetdv += this.CalculationOfIncomeTaxDividend((float)Math.Round(director.SalaryAlreadyPaid + director.OtherTaxableIncome + bonus, 0), (float)Math.Round(director.SalaryAlreadyPaid + director.OtherTaxableIncome + bonus + grossUpDividend, 0), (float)Math.Round(grossUpDividend, 0), (float)Math.Round(bandHigher, 0), (float)Math.Round(bandAdd, 0))
                    - CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome + bonus, 0);
            }

            return ytetdv;
        }

        /// <summary>
        /// Income Tax working out for dividends
        /// </summary>
        internal double CalculationOfIncomeTaxDividend(double taxableIncomeBeforeTax,
            double taxableIncomeIncludingTax, double grossDividend, double unusedBasicRateAllowance, double unusedHigherRateAllowance)
        {
            // Callers pass whole-pound amounts, and the last two arguments say how much basic and
            // higher band the non-dividend income left free for the dividend.
            double incomeTax;
            // Any negative income gives zero tax, so no band is charged.
            if (taxableIncomeBeforeTax < 0 | taxableIncomeIncludingTax < 0)
                incomeTax = 0;
            else
            {
                // Same allowance taper as in YR_EIT_Dividend, applied to income including the
                // dividend.
                double personalAllowanceReduction = 0;
                if (taxableIncomeIncludingTax < Page.AllAdd)
                    personalAllowanceReduction = Page.ITPA;
                else if ((taxableIncomeIncludingTax - Page.AllAdd)/2 < Page.ITPA)
                    personalAllowanceReduction = Page.ITPA - (taxableIncomeIncludingTax - Page.AllAdd)/2;
                else personalAllowanceReduction = Page.ITPA - Page.ITPA;
                personalAllowanceReduction = 0 - Math.Abs(personalAllowanceReduction);
                var incomeIncludingTax = taxableIncomeIncludingTax + personalAllowanceReduction;
                // Non-dividend income after allowance, held between 0 and ITHighBand, is the part
                // taxed at ITBasic.
                var thresholdBeforeTax = Math.Max(Math.Min(taxableIncomeBeforeTax + personalAllowanceReduction, Page.ITHighBand), 0);
                // Dividend first fills unused basic band, then unused higher band; the rest is
                // additional-rate dividend.
                var basicRateDividend = Math.Min(grossDividend, unusedBasicRateAllowance);
                // Non-dividend income above the basic band, capped at the higher band's width.
                // With ITHighBand 30,000, income after allowance 50,000 and a 10,000 dividend, it
                // is 50,000 - 10,000 - 30,000 = 10,000, which is taxed at ITHigher.
                var higherRateDividendBelowThreshold = Math.Max(
                    Math.Min(incomeIncludingTax - grossDividend - thresholdBeforeTax, Page.ITAddBand - Page.ITHighBand),
                    0);
                var higherRateDividend = Math.Min(unusedHigherRateAllowance, grossDividend - basicRateDividend);
                double additionalDividend;
                // Non-dividend income over ITAddBand is taxed at ITAdd; the Max below also turns a
                // negative difference into zero.
                if (incomeIncludingTax > Page.ITAddBand)
                    additionalDividend = incomeIncludingTax - grossDividend - Page.ITAddBand;
                else additionalDividend = 0;
                additionalDividend = Math.Max(additionalDividend, 0);
                // Whatever dividend the two free bands cannot hold lands here and is taxed at
                // ARDivs less the tax credit.
                var normalRateDividend = grossDividend - basicRateDividend - higherRateDividend;
                // The dividend allowance is used up basic band first, then higher, then
                // additional; each share is clamped at zero.
                var overallAllowanceBasicRate = Math.Max(Math.Min(Page.DivAll, basicRateDividend), 0);
                var overallAllowanceHigherRate = Math.Max(Math.Min(Page.DivAll - overallAllowanceBasicRate, higherRateDividend),
                    0);
                var overallAllowanceAdditional =
                    Math.Max(
                        Math.Min(Page.DivAll - overallAllowanceHigherRate - overallAllowanceBasicRate,
                            normalRateDividend), 0);
                // Each part is rounded to whole pounds with Math.Round's default rule, which sends
                // halves to the even number. The basic-rate dividend part uses BRDivs alone, while
                // the higher and additional dividend parts subtract CTCredit.
                var incomeTaxBasicRate = (float)Math.Round(Page.ITBasic*thresholdBeforeTax, 0);
                var incomeTaxBasicRateDividend = Math.Round(Page.BRDivs * (basicRateDividend - overallAllowanceBasicRate), 0);
                var incomeTaxHigherRate = (float)Math.Round(Page.ITHigher * higherRateDividendBelowThreshold, 0);
                var incomeTaxHigherRateDividend = (float)Math.Round((Page.CTDivs - Page.CTCredit)*(higherRateDividend - overallAllowanceHigherRate), 0);
                var incomeTaxAdditionalRate = (float)Math.Round(Page.ITAdd*additionalDividend, 0);
                var incomeTaxAdditionalRateDividend = (float)Math.Round((normalRateDividend - overallAllowanceAdditional) * (Page.ARDivs - Page.CTCredit), 0);
                incomeTax = incomeTaxBasicRate + incomeTaxBasicRateDividend + incomeTaxHigherRate +
                            incomeTaxHigherRateDividend + incomeTaxAdditionalRate + incomeTaxAdditionalRateDividend;
            }

            return incomeTax;
        }

        #endregion

        #region Available for distribution calculation

        /// <summary>
        /// Available for Distribution calc
        /// </summary>
        internal double AFD3()
        {
            // A PCTCT of zero returns 0 before PCTCT is used as a divisor below.
            if (Page.PCTCT == 0)
            {
                return 0;
            }
            else
            {
                double resultValue = 0;
                if (!Page.DataEntry.GrossDistribution)
                {
                    // Takes off the dividend's share of corporation tax: Dividend 10,000, CT3
                    // 2,000 and PCTCT 20,000 give 10,000 - 2,000 * 10,000 / 20,000 = 9,000.
                    resultValue = Page.Dividend - this.CT3()*Page.Dividend/Page.PCTCT;
                }
                else
                {
                    resultValue = Page.Dividend;
                }

                return resultValue;
            }
        }

        /// <summary>
        /// Total amount of CT
        /// </summary>
        internal int CT3()
        {
            double wf;
            // There are three tiers: the full rate from CTProfitBig up, the small rate below
            // CTProfitSmall, and between them the full rate less marginal relief.
            if (Page.PCTCT >= Page.CTProfitBig)
            {
                wf = Page.PCTCT*Page.CTFull;
            }
            else
            {
                if (Page.PCTCT < Page.CTProfitSmall)
                {
                    wf = Page.PCTCT*Page.CTSmall;
                }
                else
                {
                    // Relief shrinks as profit nears CTProfitBig: CTFull 0.25, CTMargFrac 0.015,
                    // CTProfitBig 150,000 and PCTCT 100,000 give 25,000 - 50,000 * 0.015 = 24,250.
                    wf = Page.PCTCT*Page.CTFull - (Page.CTProfitBig - Page.PCTCT)*Page.CTMargFrac;
                }
            }

            // The tax is rounded to whole pounds, with halves going to the even number.
            return (int)Math.Round(wf, 0);
        }
        #endregion

        #endregion

        #endregion
    }
}
