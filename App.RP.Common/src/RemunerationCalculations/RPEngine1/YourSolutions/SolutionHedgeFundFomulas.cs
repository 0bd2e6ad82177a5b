/*
 * Models paying the distributable amount out as trades that attract third-party fees. The company
 * fee EOFFTP6 is a rate on the amount available for distribution, with AlchemyCoFin added to the
 * rate when finance is included. The paid amount AFD6 is the requested sum, less that fee unless
 * the distribution is gross. Corporation tax (CT6) is charged on profit left after both, which TP6
 * gives. Each director's extra income tax (EIT6) and per-director fees (TPPF6) are built from
 * their share of AFD6. All of these recompute one another from page values on each call.
 */
using System;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions
{
    class SolutionHedgeFundFomulas : BaseSolutionFomulas
    {
        public SolutionHedgeFundFomulas(IllustrationPage page) : base(page)
        {
        }

        public override string Title
        {
            get
            {
                return "Alpha Index Trades";
            }
        }

        public override void UpdatePotentialTaxSaving(Solution solution, Solution preSolution)
        {
            int originCT = OriginalCorporationTax();

            // A potential saving is reported only when Distribute reaches MinAlchemyCon; otherwise
            // it is zero.
            if (Page.Distribute >= Page.MinAlchemyCon)
            {
                solution.PotentialTaxSaving = Math.Round(- solution.LessCorporationTax
                                                        - solution.LessThirdPartyFees
                                                        - solution.AdditionalPersonalTax
                                                        - solution.ThirdPartyPersonalFees
                                                        - originCT - SubPotentialCal(preSolution));
            }
            else
            {
                solution.PotentialTaxSaving = 0;
            }
        }
        
        public override Solution CalculateSolution()
        {
            var solution = base.CalculateSolution();

            solution.LessThirdPartyFees = EOFFTP6();
            solution.LessHedgeFundTrade = AFD6();

            // The revised profit subtracts employer NIC, the fee and the trade amount. CT6 is
            // calculated separately from PCTCT through TP6.
            solution.RevisedProfitChareableToCorporationTax =
                solution.ExistingProfitChareableToCorporationTax - (solution.LessEmployersNIC
                                                                    + solution.LessThirdPartyFees
                                                                   + solution.LessHedgeFundTrade);

            solution.LessCorporationTax = CT6();
            solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax;
            solution.EffectiveRateOfPersonalTax = EPTR6();
            solution.AdditionalPersonalTax = EIT6();
            solution.ThirdPartyPersonalFees = TPPF6();
            solution.NetAmountRecieved = solution.LessHedgeFundTrade - solution.AdditionalPersonalTax -
                                         solution.ThirdPartyPersonalFees;
            solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE6();

            return solution;
        }

        /// <summary>
        /// Returns 0 unless AvailableForDistribution6 exceeds MinAlchemyCon. Otherwise the fee is
        /// the rate times the available amount, with a floor of the rate times MinAlchemyCon.
        /// Example: 50000 available at a combined rate of 0.06 gives 3000.
        /// </summary>
        internal int EOFFTP6()
        {
            if (AvailableForDistribution6 > Page.MinAlchemyCon)
            {
                if (Page.DataEntry.AchemyDirectIncludeFinance)
                {
                    if (AvailableForDistribution6 > Page.MinAlchemyCon)
                    {
                        if (AvailableForDistribution6*(Page.AlchemyCo + Page.AlchemyCoFin) >
                            (Page.AlchemyCo + Page.AlchemyCoFin)*Page.MinAlchemyCon)
                        {
                            return
                                (int)
                                    Math.Round(AvailableForDistribution6*(Page.AlchemyCo + Page.AlchemyCoFin), 0);
                        }
                        return (int) Math.Round((Page.AlchemyCo + Page.AlchemyCoFin)*Page.MinAlchemyCon, 0);
                    }
                    return 0;
                }
                if (AvailableForDistribution6 > Page.MinAlchemyCon)
                {
                    if (AvailableForDistribution6*Page.AlchemyCo > Page.AlchemyCo*Page.MinAlchemyCon)
                    {
                        return (int) Math.Round(AvailableForDistribution6*Page.AlchemyCo, 0);
                    }
                    return (int) Math.Round(Page.AlchemyCo*Page.MinAlchemyCon, 0);
                }
                return 0;
            }
            return 0;
        }

        internal int AFD6()
        {
            // In the net case the company fee comes out of Distribute, so AFD6 plus EOFFTP6 equals
            // Distribute before rounding.
            if (!Page.DataEntry.GrossDistribution)
            {
                return (int) Math.Round(Page.Distribute - EOFFTP6());
            }
            return (int) Math.Round(Page.Distribute);
        }

        internal int TP6()
        {
            // Taxable profit is PCTCT after both the fee and the distributed amount.
            var res = (int) Math.Round(Page.PCTCT - EOFFTP6() - AFD6());
            return res;
        }


        internal int CT6()
        {
            double CT6;
            var vTP6 = TP6();

            if (vTP6 >= Page.CTProfitBig)
            {
                CT6 = vTP6*Page.CTFull;
            }
            else
            {
                if (vTP6 < Page.CTProfitSmall)
                {
                    // Here, and in the marginal branch, the rates are converted to single
                    // precision, so the result can differ slightly from the double-precision
                    // branch above.
                    CT6 = Convert.ToSingle(vTP6*Convert.ToSingle(Page.CTSmall));
                }
                else
                {
                    double A11 = 0;
                    A11 = vTP6*Convert.ToSingle(Page.CTFull);
                    double B11 = 0;
                    B11 = Convert.ToSingle(Page.CTProfitBig) - vTP6;
                    double C11 = 0;
                    C11 = B11*Convert.ToSingle(Page.CTMargFrac);
                    CT6 = A11 - C11;
                }
            }
            return (int) Math.Round(CT6);
        }

        internal double EIT6()

        {
            double EIT6 = 0;

            foreach (var director in Page.DataEntry.Directors)
            {
                // Scales the director's share of AFD6 by PerContractVal before adding it to
                // income. It then takes the tax difference against income alone, with both calls
                // using the same second argument.
                EIT6 += CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome +
                                               (AFD6()*director.GetPercentageOfShares())*Page.PerContractVal, 2) -
                        CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome, 2);
            }


            return EIT6;
        }

        internal double TPPF6()
        {
            if (AFD6() > 0)
            {
                double TPFF = 0;
                foreach (var director in Page.DataEntry.Directors)
                {
                    // Each director's share is rounded to whole units before being compared with
                    // the minimum.
                    var adb = (int)Math.Round(AFD6() * director.GetPercentageOfShares(), 0);
                    if (adb > Page.MinAlchemyCon)
                    {
                        // The fee is AlchemyInd times the share, but never less than AlchemyInd
                        // times MinAlchemyCon. Example with AlchemyInd 0.02 and a minimum of
                        // 25000: a share of 20000 is charged 500.
                        TPFF += Page.AlchemyInd * adb;
                    }
                    else
                    {
                        TPFF += Page.MinAlchemyCon * Page.AlchemyInd;
                    }

                }
                return TPFF;
            }

            return 0;
        }


        internal double EPTR6()
        {
            if (AFD6() > 0)
            {
                // The numerator is a double, so this is real division even though AFD6 is an int.
                return (float) Math.Round((EIT6() + TPPF6())/AFD6(), 4);
            }
            return 0;
        }

        internal double ETROE6()
        {
            if (AFD6() == 0)
            {
                return 0;
            }
            // Adds corporation tax, personal tax, the company fee and personal fees, subtracts
            // CTIDN2(), then divides by AFD6.
            return (float) Math.Round((CT6() + EIT6() + EOFFTP6() - CTIDN2() + TPPF6())/AFD6(), 4);
        }

        /// <summary>
        /// Removes the fee fraction r/(1+r) from Distribute, with a floor of MinAlchemyCon times r.
        /// Example: Distribute 106000 at r 0.06 gives 6000 against a floor of 1500, so the result
        /// is 100000. The finance branch rounds Distribute through Convert.ToInt32, which rounds
        /// halves to even; the other branch uses the raw value.
        /// </summary>
        public int AvailableForDistribution6
        {
            get
            {
                if (Convert.ToInt32(Page.Distribute) == 0)
                {
                    return 0;
                }
                if (Page.DataEntry.GrossDistribution)
                {
                    return (int) Math.Round(Page.Distribute);
                }

                double A4 = 0;
                if (Page.DataEntry.AchemyDirectIncludeFinance)
                {
                    if ((Page.AlchemyCo + Page.AlchemyCoFin)/(1 + Page.AlchemyCo + Page.AlchemyCoFin)*
                        Convert.ToInt32(Page.Distribute) > Page.MinAlchemyCon*(Page.AlchemyCo + Page.AlchemyCoFin))
                    {
                        A4 = (Page.AlchemyCo + Page.AlchemyCoFin)/(1 + Page.AlchemyCo + Page.AlchemyCoFin)*
                             Convert.ToInt32(Page.Distribute);
                    }
                    else
                    {
                        A4 = Page.MinAlchemyCon*(Page.AlchemyCo + Page.AlchemyCoFin);
                    }
                }
                else
                {
                    if (Page.AlchemyCo/(1 + Page.AlchemyCo)*Page.Distribute >
                        Page.MinAlchemyCon*Page.AlchemyCo)
                    {
                        A4 = Page.AlchemyCo/(1 + Page.AlchemyCo)*Page.Distribute;
                    }
                    else
                    {
                        A4 = Page.MinAlchemyCon*Page.AlchemyCo;
                    }
                }
                return (int) Math.Round(Page.Distribute - A4);
            }
        }
    }
}
