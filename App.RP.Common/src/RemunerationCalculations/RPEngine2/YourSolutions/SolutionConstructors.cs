/*
 * Computes one Solution per profit-extraction route: do nothing, dividend, interest, and the trade
 * route titled "Alpha Index Trades". Each class fills in corporation tax, the amount extracted,
 * extra personal tax, fees and effective rates from the figures on the IllustrationPage.
 * CalculateSolution starts from the base result and sets fields in order, so later fields read
 * earlier ones; helper methods read Page afresh and are recomputed on every call. Corporation tax
 * uses one three-tier rule throughout: full rate at or above CTProfitBig, small rate below
 * CTProfitSmall, and marginal relief in between. UpdatePotentialTaxSaving is a separate later step
 * that compares a solution with another one.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using System;
using System.Linq;

namespace App.RP.Common.RemunerationCalculations.RPEngine2.YourSolutions
{
    #region SolutionDividendFomulas
    class SolutionDividendFomulas : BaseSolutionFomulas
    {
        public SolutionDividendFomulas(IllustrationPage page)
            : base(page) { }
        public override string Title => "Dividend";
        public override void UpdatePotentialTaxSaving(Solution solution, Solution preSolution)
        {
            // The saving is the negated extra personal tax minus SubPotentialCal of the comparison
            // solution; corporation tax does not enter this sum, unlike the interest and trade
            // routes.
            solution.PotentialTaxSaving = Math.Round(-solution.AdditionalPersonalTax - SubPotentialCal(preSolution));
        }
        public override Solution CalculateSolution()
        {
            Solution solution = base.CalculateSolution();
            // Deducts whatever base.CalculateSolution left in LessBonus and LessEmployersNIC from
            // the existing chargeable profit.
            solution.RevisedProfitChareableToCorporationTax = solution.ExistingProfitChareableToCorporationTax - (solution.LessBonus + solution.LessEmployersNIC);
            solution.LessCorporationTax = CT3();
            solution.LessDividend = AFD3();
            // Must follow the setting of LessCorporationTax and LessDividend, since it reads both.
            solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax - solution.LessDividend;
            solution.EffectiveRateOfPersonalTax = EPTR3();
            solution.AdditionalPersonalTax = EIT3();
            // Net receipt is the dividend less the extra personal tax; no fees apply on this
            // route.
            solution.NetAmountRecieved = solution.LessDividend - solution.AdditionalPersonalTax;
            solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE3();
            return solution;
        }
        /// <summary>
        /// Corporation tax on PCTCT, rounded to a whole number. Between the thresholds marginal
        /// relief applies: with PCTCT 100000, CTFull 0.25, CTProfitBig 250000 and CTMargFrac 0.015,
        /// tax is 25000 - 150000 × 0.015 = 22750.
        /// </summary>
        internal int CT3()
        {
            double ct;
            if (Page.PCTCT >= Page.CTProfitBig)
            {
                ct = Page.PCTCT * Page.CTFull;
            }
            else
            {
                if (Page.PCTCT < Page.CTProfitSmall)
                {
                    ct = Page.PCTCT * Page.CTSmall;
                }
                else
                {
                    ct = Page.PCTCT * Page.CTFull - (Page.CTProfitBig - Page.PCTCT) * Page.CTMargFrac;
                }
            }
            return (int)Math.Round(ct, 0);
        }

        internal int AFD3()
        {
            // Zero profit gives zero, which also stops the division by PCTCT below from dividing
            // by zero.
            if (Page.PCTCT == 0) return 0;
            double afd;
            if (!Page.DataEntry.GrossDistribution)
            {
                // Cuts Distribute by the share of profit taken as corporation tax: Distribute
                // 40000, CT3 22750 and PCTCT 100000 give 40000 - 9100 = 30900.
                afd = Page.Distribute - CT3() * Page.Distribute / Page.PCTCT;
            }
            else
            {
                afd = Page.Distribute;
            }
            return (int)Math.Round(afd);
        }

        internal double EPTR3()
        {
            if (AFD3() > 0)
            {
                // Extra income tax divided by the dividend grossed up by 1/(1 - CTCredit), rounded
                // to four places; AFD3 and EIT3 are recomputed on each call.
                return (float)Math.Round(EIT3() / (AFD3() * (1 / (1 - Page.CTCredit))), 4);
            }
            else
            {
                return 0;
            }
        }

        public double CalDividendGross(Director director)
        {
            // The director's share of the net dividend, grossed up by dividing by 1 - CTCredit and
            // rounded to a whole number.
            return Math.Round(director.GetPercentageOfShares() * AFD3() / (1 - Page.CTCredit), 0);
        }

        /// <summary>
        /// Applies the same tapered personal allowance, but measures it on income that includes
        /// this director's gross dividend, so a large dividend can remove the allowance entirely.
        /// </summary>
        public double CalAllowance(Director director)
        {
            double dividendGross = CalDividendGross(director);
            double incomeWithDividend = Math.Round(director.SalaryAlreadyPaid + director.OtherTaxableIncome + dividendGross, 0);

            double i;
            if (incomeWithDividend < Page.AllAdd)
            {
                i = Page.ITPA;
            }
            else
            {
                if ((incomeWithDividend - Page.AllAdd) / 2 < Page.ITPA)
                {
                    i = Page.ITPA - (incomeWithDividend - Page.AllAdd) / 2;
                }
                else
                {
                    i = Page.ITPA - Page.ITPA;
                }
            }
            // Forces the result to zero or below, matching the convention that allowances are
            // added to income.
            i = 0 - Math.Abs(i);
            return i;
        }

        /// <summary>
        /// Sums, over all directors, the tax with the gross dividend added minus the tax on salary
        /// and other income alone. The result is the extra personal tax the dividend causes.
        /// </summary>
        internal double EIT3()
        {
            double eit = 0;
            foreach (Director director in Page.DataEntry.Directors)
            {
                double totalDividendGross = CalDividendGross(director);
                double allowance = CalAllowance(director);
                // Room left in the basic band. The allowance is non-positive, so adding it lowers
                // the income counted against ITHighBand; negative room is clamped to 0.
                double unusedBasicRateAllowance = (Page.ITHighBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome + allowance));
                if (unusedBasicRateAllowance < 0) unusedBasicRateAllowance = 0;

                double unusedHigherRateAllowance = 0;
                // The test holds when income exceeds ITHighBand. In that case only the part of the
                // higher band above that income is free; otherwise the whole width ITAddBand -
                // ITHighBand is free.
                if ((Page.ITAddBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome)) < Page.ITAddBand - Page.ITHighBand)
                {
                    unusedHigherRateAllowance = Page.ITAddBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome);
                }
                else
                {
                    unusedHigherRateAllowance = Page.ITAddBand - Page.ITHighBand;
                }
                if (unusedHigherRateAllowance < 0) unusedHigherRateAllowance = 0;

                // The inputs are rounded to whole numbers before the band calculation, while the
                // baseline being subtracted uses the unrounded income.
                eit += CalculationOfIncomeTaxDividend(Math.Round(director.SalaryAlreadyPaid + director.OtherTaxableIncome, 0), Math.Round(director.SalaryAlreadyPaid + director.OtherTaxableIncome + totalDividendGross, 0), Math.Round(totalDividendGross, 0), Math.Round(unusedBasicRateAllowance, 0), Math.Round(unusedHigherRateAllowance, 0))
                - CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome, 0);
            }
            return eit;
        }

        /// <summary>
        /// Calculation of income tax for grossed-up dividend
        /// </summary>
        /// <param name="taxableIncomeBeforeTax">Taxable Income Before Tax</param>
        /// <param name="taxableIncomeIncludingTax">Taxable Income Including Tax</param>
        /// <param name="grossDividend">Gross Dividend</param>
        /// <param name="unusedBasicRateAllowance">Unused Basic Rate Allowance</param>
        /// <param name="unusedHigherRateAllowance">Unused Higher Rate Allowance</param>
        internal double CalculationOfIncomeTaxDividend(double taxableIncomeBeforeTax, double taxableIncomeIncludingTax, double grossDividend, double unusedBasicRateAllowance, double unusedHigherRateAllowance)
        {
            double buff;
            // If either income is below zero, the tax is zero.
            if (taxableIncomeBeforeTax < 0 | taxableIncomeIncludingTax < 0) { return 0; }
            else
            {
                double ipa;
                // The personal allowance is tapered on the total including the dividend and then
                // made non-positive, as in CalAllowance.
                if (taxableIncomeIncludingTax < Page.AllAdd) ipa = Page.ITPA;
                else if ((taxableIncomeIncludingTax - Page.AllAdd) / 2 < Page.ITPA) ipa = Page.ITPA - (taxableIncomeIncludingTax - Page.AllAdd) / 2;
                else ipa = Page.ITPA - Page.ITPA;

                ipa = 0 - Math.Abs(ipa);
                double taxableIncome = taxableIncomeIncludingTax + ipa;

                //remaining income in basic rate band for applying dividend
                double remainingBasicRateIncome = Math.Max(Math.Min(taxableIncomeBeforeTax + ipa, Page.ITHighBand), 0);

                //remaining dividend in basic rate band
                double remainingBasicRateDividend = Math.Min(grossDividend, unusedBasicRateAllowance);

                //remaining income in higher rate band for applying dividend
                double remainingHigherRateIncome = Math.Max(Math.Min(taxableIncome - grossDividend - remainingBasicRateIncome, Page.ITAddBand - Page.ITHighBand), 0);

                //remaining dividend in higher rate band
                double remainingHigherRateDividend = Math.Min(unusedHigherRateAllowance, grossDividend - remainingBasicRateDividend);

                //remaining income in additional rate band for applying dividend
                double remainingDividendOverflow;
                // Income above ITAddBand, excluding the dividend, is the non-dividend part taxed
                // at the additional rate; below that it is clamped to zero.
                if (taxableIncome > Page.ITAddBand)
                {
                    remainingDividendOverflow = taxableIncome - grossDividend - Page.ITAddBand;
                }
                else remainingDividendOverflow = 0;

                remainingDividendOverflow = Math.Max(remainingDividendOverflow, 0);
                //remaining dividend in additional rate band
                double remainingAdditionalRateDividend = grossDividend - remainingBasicRateDividend - remainingHigherRateDividend;

                //Calculate dividend allowance in each band
                double basicDividendAllowanceUsed = Math.Max(Math.Min(Page.DivAll, remainingBasicRateDividend), 0);
                // The single dividend allowance DivAll is used up band by band: basic first, then
                // higher, then additional. With DivAll 2000 and 1500 of basic-band dividend, 500
                // remains for the higher band.
                double higherDividendAllowanceUsed = Math.Max(Math.Min(Page.DivAll - basicDividendAllowanceUsed, remainingHigherRateDividend), 0);
                double additionalDividendAllowanceUsed = Math.Max(Math.Min(Page.DivAll - higherDividendAllowanceUsed - basicDividendAllowanceUsed, remainingAdditionalRateDividend), 0);

                //Income tax on grossed-up dividends due
                double basicRateSaving = (float)Math.Round(Page.ITBasic * remainingBasicRateIncome, 0);
                double basicRatedividends = Math.Round(Page.BRDivs * (remainingBasicRateDividend - basicDividendAllowanceUsed), 0);

                double higherRateSaving = (float)Math.Round(Page.ITHigher * remainingHigherRateIncome, 0);
                double higherRatedividends = (float)Math.Round((Page.CTDivs - Page.CTCredit) * (remainingHigherRateDividend - higherDividendAllowanceUsed), 0);

                double additionalRateSaving = (float)Math.Round(Page.ITAdd * remainingDividendOverflow, 0);
                double additionalRatedividends = (float)Math.Round((remainingAdditionalRateDividend - additionalDividendAllowanceUsed) * (Page.ARDivs - Page.CTCredit), 0);

                // The total covers tax on the non-dividend income in each band as well as on the
                // dividend; EIT3 subtracts a baseline for the income alone. Most terms pass
                // through float, so they carry single precision.
                buff = basicRateSaving + basicRatedividends + higherRateSaving + higherRatedividends + additionalRateSaving + additionalRatedividends;
            }
            return buff;
        }
               
        internal double ETROE3()
        {
            if (AFD3() == 0)
            {
                return 0;
            }
            // Extra personal tax over the net dividend scaled by 10/9, rounded to four places.
            return (float)Math.Round(EIT3() / (AFD3() * 10 / 9), 4);
        }
    }
    #endregion

    #region SolutionDoNothingFomulas
    class SolutionDoNothingFomulas : BaseSolutionFomulas
    {
        public SolutionDoNothingFomulas(IllustrationPage page)
            : base(page) { }
        public override Solution CalculateSolution()
        {
            var solution = base.CalculateSolution();
            // Corporation tax on the unchanged profit; no extraction happens, so no personal tax
            // or fees are set.
            solution.LessCorporationTax = CT1();
            solution.RetainedProfit = solution.ExistingProfitChareableToCorporationTax - solution.LessCorporationTax;
            return solution;
        }
        public override string Title => "Do Nothing";
        internal int CT1()
        {
            double ct;
            if (Page.PCTCT >= Page.CTProfitBig)
            {
                ct = Page.PCTCT * Page.CTFull;
            }
            else
            {
                if (Page.PCTCT < Page.CTProfitSmall)
                {
                    ct = Page.PCTCT * Page.CTSmall;
                }
                else
                {
                    ct = Page.PCTCT * Page.CTFull - (Page.CTProfitBig - Page.PCTCT) * Page.CTMargFrac;
                }
            }
            return (int)Math.Round(ct, 0);
        }
    }
    #endregion

    #region SolutionHedgeFundFomulas
    class SolutionHedgeFundFomulas : BaseSolutionFomulas
    {
        public SolutionHedgeFundFomulas(IllustrationPage page)
            : base(page) { }
        public override string Title => "Alpha Index Trades";
        public override void UpdatePotentialTaxSaving(Solution solution, Solution preSolution)
        {
            int corpTaxOrigin = OriginalCorporationTax();
            // A saving is computed only when Distribute reaches MinAlchemyCon; below that the
            // route gets zero saving.
            if (Page.Distribute >= Page.MinAlchemyCon)
            {
                // Negates corporation tax, company fees, personal tax and personal fees, then
                // subtracts OriginalCorporationTax and SubPotentialCal of the comparison solution.
                solution.PotentialTaxSaving = Math.Round(-solution.LessCorporationTax - solution.LessThirdPartyFees - solution.AdditionalPersonalTax - solution.ThirdPartyPersonalFees - corpTaxOrigin - SubPotentialCal(preSolution));
            }
            else
            {
                solution.PotentialTaxSaving = 0;
            }
        }
        public override Solution CalculateSolution()
        {
            Solution solution = base.CalculateSolution();
            solution.LessThirdPartyFees = EOFFTP6();
            solution.LessHedgeFundTrade = AFD6();
            // Fees and the traded amount are both deducted before corporation tax, which is why
            // they are set first.
            solution.RevisedProfitChareableToCorporationTax = solution.ExistingProfitChareableToCorporationTax - (solution.LessEmployersNIC + solution.LessThirdPartyFees + solution.LessHedgeFundTrade);
            solution.LessCorporationTax = CT6();
            solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax;
            solution.EffectiveRateOfPersonalTax = EPTR6();
            solution.AdditionalPersonalTax = EIT6();
            solution.ThirdPartyPersonalFees = TPPF6();
            solution.NetAmountRecieved = solution.LessHedgeFundTrade - solution.AdditionalPersonalTax - solution.ThirdPartyPersonalFees;
            solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE6();
            return solution;
        }
        /// <summary>
        /// Company-side fee, zero unless AvailableForDistribution6 exceeds MinAlchemyCon. The rate
        /// is AlchemyCo, plus AlchemyCoFin when AchemyDirectIncludeFinance is set. With a positive
        /// rate the fee is rate × AvailableForDistribution6, for example 90000 × 0.1 = 9000; the
        /// other branches give rate × MinAlchemyCon or zero.
        /// </summary>
        internal int EOFFTP6()
        {
            int eofftp6;
            if (AvailableForDistribution6 > Page.MinAlchemyCon)
            {
                if (Page.DataEntry.AchemyDirectIncludeFinance)
                {
                    if (AvailableForDistribution6 > Page.MinAlchemyCon)
                    {
                        if (AvailableForDistribution6 * (Page.AlchemyCo + Page.AlchemyCoFin) > (Page.AlchemyCo + Page.AlchemyCoFin) * Page.MinAlchemyCon)
                        {
                            eofftp6 = (int)Math.Round(AvailableForDistribution6 * (Page.AlchemyCo + Page.AlchemyCoFin), 0);
                        }
                        else
                        {
                            eofftp6 = (int)Math.Round((Page.AlchemyCo + Page.AlchemyCoFin) * Page.MinAlchemyCon, 0);
                        }
                    }
                    else
                    {
                        eofftp6 = 0;
                    }
                }
                else
                {
                    if (AvailableForDistribution6 > Page.MinAlchemyCon)
                    {
                        if (AvailableForDistribution6 * Page.AlchemyCo > Page.AlchemyCo * Page.MinAlchemyCon)
                        {
                            eofftp6 = (int)Math.Round(AvailableForDistribution6 * Page.AlchemyCo, 0);
                        }
                        else
                        {
                            eofftp6 = (int)Math.Round(Page.AlchemyCo * Page.MinAlchemyCon, 0);
                        }
                    }
                    else
                    {
                        eofftp6 = 0;
                    }
                }
            }
            else
            {
                eofftp6 = 0;
            }
            return eofftp6;
        }
        /// <summary>
        /// Traded amount: Distribute less the company fee, or Distribute unchanged when the
        /// distribution is entered gross.
        /// </summary>
        internal int AFD6()
        {
            if (!Page.DataEntry.GrossDistribution)
            {
                return (int)Math.Round(Page.Distribute - EOFFTP6());
            }
            else
            {
                return (int)Math.Round(Page.Distribute);
            }
        }
        /// <summary>
        /// Taxable profit left after the fee and the trade; CT6 calls this several times, and each
        /// call recomputes the fee.
        /// </summary>
        internal int TP6()
        {
            return (int)Math.Round(Page.PCTCT - EOFFTP6() - AFD6());
        }
        /// <summary>
        /// Applies the same three-tier corporation tax rule to TP6, converting the rates to single
        /// precision before multiplying.
        /// </summary>
        internal int CT6()
        {
            double ct;
            if (TP6() >= Page.CTProfitBig)
            {
                ct = TP6() * Page.CTFull;
            }
            else
            {
                if (TP6() < Page.CTProfitSmall)
                {
                    ct = Convert.ToSingle(TP6() * Convert.ToSingle(Page.CTSmall));
                }
                else
                {
                    var buff1 = Convert.ToDouble(0);
                    buff1 = TP6() * Convert.ToSingle(Page.CTFull);

                    var buff2 = Convert.ToDouble(0);
                    buff2 = Convert.ToSingle(Page.CTProfitBig) - TP6();

                    var buff3 = Convert.ToDouble(0);
                    buff3 = buff2 * Convert.ToSingle(Page.CTMargFrac);

                    ct = buff1 - buff3;
                }
            }
            return (int)Math.Round(ct, 0);
        }

        /// <summary>
        /// For each director, adds the tax on income plus their share of AFD6 scaled by
        /// PerContractVal, minus the tax on income alone.
        /// </summary>
        internal double EIT6()
        {
            double eit = 0;
            foreach (Director director in Page.DataEntry.Directors)
            {
                eit = eit + CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome + AFD6() * director.GetPercentageOfShares() * Page.PerContractVal, 2) - CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome, 2);
            }
            return eit;
        }

        /// <summary>
        /// Personal fee per director at AlchemyInd on their share of AFD6, charged on at least
        /// MinAlchemyCon. With AFD6 60000, share 0.5 and MinAlchemyCon 50000, the charge is 50000 ×
        /// AlchemyInd. Zero when nothing is traded.
        /// </summary>
        internal double TPPF6()
        {
            if (AFD6() > 0)
            {
                double tppf = 0;
                foreach (Director director in Page.DataEntry.Directors)
                {
                    int buff = (int)Math.Round(AFD6() * director.GetPercentageOfShares(), 0);
                    if (buff > Page.MinAlchemyCon)
                    {
                        tppf = tppf + Page.AlchemyInd * buff;
                    }
                    else
                    {
                        tppf = tppf + Page.MinAlchemyCon * Page.AlchemyInd;
                    }
                }
                return tppf;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Personal tax plus personal fees as a fraction of the traded amount, rounded to four
        /// places.
        /// </summary>
        internal double EPTR6()
        {
            if (AFD6() > 0)
            {
                return (float)Math.Round((EIT6() + TPPF6()) / AFD6(), 4);
            }
            else
            {
                return 0;
            }
        }

        internal double ETROE6()
        {
            // Corporation tax saved (CTIDN2) is netted off against taxes and fees. With nothing
            // traded the rate is zero.
            if (AFD6() == 0)
            {
                return 0;
            }
            // CT6 and EOFFTP6 are ints, but EIT6 makes the sum a double, so this is not integer
            // division.
            return (float)Math.Round((CT6() + EIT6() + EOFFTP6() - CTIDN2() + TPPF6()) / AFD6(), 4);
        }
        /// <summary>
        /// Amount left for the trade once a fee is reserved. It is zero when Distribute rounds to
        /// 0, and Distribute itself when entered gross. Otherwise the fee is rate/(1 + rate) of
        /// Distribute, with a floor of MinAlchemyCon × rate, so Distribute 110000 at rate 0.1
        /// reserves 10000 and leaves 100000. The finance path first rounds Distribute to an int.
        /// </summary>
        public int AvailableForDistribution6
        {
            get
            {
                if (Convert.ToInt32(Page.Distribute) == 0)
                {
                    return 0;
                }
                else
                {
                    if (Page.DataEntry.GrossDistribution)
                    {
                        return (int)Math.Round(Page.Distribute);
                    }
                    else
                    {
                        double buff = 0;
                        if (Page.DataEntry.AchemyDirectIncludeFinance)
                        {
                            if ((Page.AlchemyCo + Page.AlchemyCoFin) / (1 + Page.AlchemyCo + Page.AlchemyCoFin) * Convert.ToInt32(Page.Distribute) > Page.MinAlchemyCon * (Page.AlchemyCo + Page.AlchemyCoFin))
                            {
                                buff = (Page.AlchemyCo + Page.AlchemyCoFin) / (1 + Page.AlchemyCo + Page.AlchemyCoFin) * Convert.ToInt32(Page.Distribute);
                            }
                            else
                            {
                                buff = Page.MinAlchemyCon * (Page.AlchemyCo + Page.AlchemyCoFin);
                            }
                        }
                        else
                        {
                            if (Page.AlchemyCo / (1 + Page.AlchemyCo) * Page.Distribute > Page.MinAlchemyCon * Page.AlchemyCo)
                            {
                                buff = Page.AlchemyCo / (1 + Page.AlchemyCo) * Page.Distribute;
                            }
                            else
                            {
                                buff = Page.MinAlchemyCon * Page.AlchemyCo;
                            }
                        }
                        return (int)Math.Round(Page.Distribute - buff, 0);
                    }
                }
            }
        }

    }
    #endregion

    #region SolutionInterestFomulas
    class SolutionInterestFomulas : BaseSolutionFomulas
    {
        public SolutionInterestFomulas(IllustrationPage page)
            : base(page) { }
        public override string Title => "Interest";
        public override void UpdatePotentialTaxSaving(Solution solution, Solution preSolution)
        {
            int corprorationTaxOrigin = OriginalCorporationTax();
            // The saving negates extra personal tax and corporation tax, then subtracts
            // OriginalCorporationTax and SubPotentialCal of the comparison solution.
            solution.PotentialTaxSaving = Math.Round(-solution.AdditionalPersonalTax - solution.LessCorporationTax - corprorationTaxOrigin - SubPotentialCal(preSolution));
        }
        public override Solution CalculateSolution()
        {
            Solution solution = base.CalculateSolution();
            // The whole Distribute is paid as interest and deducted from chargeable profit before
            // corporation tax.
            solution.LessInterestOnLoanAccounts = Page.Distribute;
            solution.RevisedProfitChareableToCorporationTax = solution.ExistingProfitChareableToCorporationTax - solution.LessInterestOnLoanAccounts;
            solution.LessCorporationTax = CT4();
            solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax;
            solution.EffectiveRateOfPersonalTax = EPTR4();
            solution.AdditionalPersonalTax = EIT4();
            solution.NetAmountRecieved = solution.LessInterestOnLoanAccounts - solution.AdditionalPersonalTax;
            solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE4();
            return solution;
        }
        /// <summary>
        /// Corporation tax on PCTCT less the interest, under the same three-tier rule, rounded to a
        /// whole number.
        /// </summary>
        internal int CT4()
        {
            int ct = 0;
            double buff = 0;
            buff = Page.PCTCT - Page.Distribute;
            if (buff >= Page.CTProfitBig)
            {
                ct = (int)Math.Round(buff * Page.CTFull, 0);
            }
            else
            {
                if (buff < Page.CTProfitSmall)
                {
                    var buff1 = buff * Page.CTSmall;
                    ct = (int)Math.Round(buff1, 0);
                }
                else
                {
                    var buff1 = buff * Page.CTFull - (Page.CTProfitBig - buff) * Page.CTMargFrac;
                    ct = (int)Math.Round(buff1, 0);
                }
            }
            return ct;
        }
        internal double EIT4()
        {
            double eit = 0;
            foreach (var yourSolution in Page.DataEntry.Directors)
            {
                // Adds each director's share of the interest to their income; the difference in
                // tax is the extra personal tax.
                eit = eit + CalculationOfIncomeTax(yourSolution.SalaryAlreadyPaid + yourSolution.OtherTaxableIncome + Page.Distribute * yourSolution.GetPercentageOfShares(), 2) - CalculationOfIncomeTax(yourSolution.SalaryAlreadyPaid + yourSolution.OtherTaxableIncome, 2);
            }
            return eit;
        }
        internal double EPTR4()
        {
            double eptr;
            if (Page.Distribute > 0)
            {
                // Divides by Distribute rounded to an int, while EIT4 uses the double value.
                eptr = EIT4() / Convert.ToInt32(Page.Distribute);
            }
            else
            {
                eptr = 0;
            }
            return (float)Math.Round(eptr, 4);
        }
        internal double ETROE4()
        {
            // With nothing distributed there is no extraction, so the rate is zero.
            if (Convert.ToInt32(Page.Distribute) == 0)
            {
                return 0;
            }
            // As in ETROE6, CTIDN2 is netted off; EIT4 being a double keeps the division from
            // being integer division.
            return (float)Math.Round((CT4() + EIT4() - CTIDN2()) / Convert.ToInt32(Page.Distribute), 4);
        }
        /// <summary>
        /// Returns distibute times the share of the director at index z in DataEntry.Directors.
        /// </summary>
        private double InterestOnLoanAccountsPerDirector(int z, int distibute)
        {
            return distibute * Page.DataEntry.Directors[z].GetPercentageOfShares();
        }
    }
    #endregion
}
