/*
 * Calculates the bonus route for taking money out of the company: each director's share of
 * Distribute is paid as a bonus. From that it works out employer and employee NIC, corporation
 * tax, extra income tax, the net amount received and effective rates. CalculateSolution starts
 * from the base solution and fills its fields in order. When GrossDistribution is off, a
 * director's share must cover the bonus plus the extra employer NIC above ERSlower, so the bonus
 * is grossed down. When it is on, the share itself is the bonus. The methods call one another
 * repeatedly (EROPT2 calls EIT2 and LB2, and EIT2 calls LB2 per director), recomputing values
 * rather than caching them.
 */
using System;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions
{
    class SolutionBonusFomulas : BaseSolutionFomulas
    {
        public SolutionBonusFomulas(IllustrationPage page)
            : base(page)
        {
        }

        /// <summary>
        /// Order matters here. The revised profit uses LessBonus and LessEmployersNIC set just
        /// above, and RetainedProfit uses that profit and LessCorporationTax. CT2 does not read
        /// these fields; it recomputes from the page.
        /// </summary>
        public override Solution CalculateSolution()
        {
            var solution = base.CalculateSolution();

            solution.LessBonus = LB2();
            solution.LessEmployersNIC = LEN2();
            solution.RevisedProfitChareableToCorporationTax = solution.ExistingProfitChareableToCorporationTax - (solution.LessBonus + solution.LessEmployersNIC);
            solution.LessCorporationTax = CT2();
            solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax;
            solution.EffectiveRateOfPersonalTax = EROPT2();
            solution.AdditionalEmployeesNIC = EEN2();
            solution.AdditionalPersonalTax = EIT2();
            solution.NetAmountRecieved = NAR2();
            solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE2();

            return solution;
        }

        public override string Title
        {
            get
            {
                return "Bonus";
            }
        }

        /// <summary>
        /// Total bonus across directors, or, when zval is a director's position, just that
        /// director's bonus. A zval that matches no director falls through and returns the total.
        /// </summary>
        internal double LB2(int zval = -1)
        {
            double sum = 0;
            double distibute = this.Page.Distribute;
            int z = -1;
            foreach (var director in this.Page.DataEntry.Directors)
            {
                z++;
                double tmp = 0;
                // This director's share of Distribute, rounded to whole units.
                var tmp2 = (int)Math.Round(director.GetPercentageOfShares() * (double)distibute);
                if (!Page.DataEntry.GrossDistribution)
                {
                    // Example: ERSlower 9000, ERSrate 0.138, salary 9000 and share 11380 skip this
                    // branch. Then tmp = 11380/1.138 + 9000 = 19000, giving a bonus of 10000 whose
                    // 1380 of employer NIC uses up the share.
                    if (tmp2 + director.SalaryAlreadyPaid  <= Page.ERSlower)
                    {
                        tmp = tmp2 + director.SalaryAlreadyPaid;
                    }
                    else
                    {
                        int tmp3 = 0;

                        if (director.SalaryAlreadyPaid <= Page.ERSlower)
                        {
                            tmp3 = 0;
                        }
                        else
                        {
                            //exceeded existing salary (increasing ER NIC)
                            tmp3 = (int)Math.Round((director.SalaryAlreadyPaid - Page.ERSlower) * Page.ERSrate, 0);
                        }

                        //bonus + salary + ERNIC on salary = gross salary so far + ER NIC on bonus
                        tmp = (int)Math.Round((tmp2 + director.SalaryAlreadyPaid + tmp3 - Page.ERSlower) / (1 + Page.ERSrate) + Page.ERSlower, 0);
                    }

                    sum += tmp - director.SalaryAlreadyPaid;

                    if (zval != -1 && zval == z)
                    {
                        return tmp - director.SalaryAlreadyPaid;
                    }
                }
                else
                {
                    sum += tmp2;

                    if (zval != -1 && zval == z)
                    {
                        return tmp2;
                    }

                    // In gross mode a running total below zero is reset to 0 after each director.
                    if (sum < 0)
                    {
                        sum = 0;
                    }
                }
            }
            return sum;
        }

        /// <summary>
        /// Per director, this is employer NIC on salary plus gross bonus above ERSlower, minus the
        /// NIC already due on salary. Each amount is rounded to an integer with Convert.ToInt32.
        /// With the LB2 example, (19000-9000)*0.138 - 0 = 1380.
        /// </summary>
        internal int LEN2()
        {
            int tmp = 0;
            double distibute = this.Page.Distribute;
            foreach (var director in this.Page.DataEntry.Directors)
            {
                //Gross bonus
                double grossBonus = 0;
                double share = director.GetPercentageOfShares() * distibute;
                double extraERNIC = 0;
                if (!Page.DataEntry.GrossDistribution)
                {
                    if (share + director.SalaryAlreadyPaid <= Page.ERSlower)
                    {
                        grossBonus = share;
                    }
                    else
                    {
                        if (director.SalaryAlreadyPaid <= Page.ERSlower)
                        {
                            extraERNIC = 0;
                        }
                        else
                        {
                            extraERNIC = (director.SalaryAlreadyPaid - Page.ERSlower) * Page.ERSrate;
                        }
                        grossBonus = (share + director.SalaryAlreadyPaid + extraERNIC - Page.ERSlower) / (1 + Page.ERSrate) + Page.ERSlower - director.SalaryAlreadyPaid;
                    }
                }
                else
                {
                    grossBonus = share;
                    if (director.SalaryAlreadyPaid <= Page.ERSlower)
                    {
                        extraERNIC = 0;
                    }
                    else
                    {
                        extraERNIC = (director.SalaryAlreadyPaid - Page.ERSlower) * Page.ERSrate;
                    }
                }

                double tmpNand = 0;
                tmpNand = director.SalaryAlreadyPaid + grossBonus;
                if (tmpNand <= Page.ERSlower)
                {
                    tmp -= (Convert.ToInt32(extraERNIC));
                }
                else
                {
                    tmp += Convert.ToInt32((tmpNand - Page.ERSlower) * Page.ERSrate - extraERNIC);
                }
            }
            return tmp;
        }

        /// <summary>
        /// Profit for tax is PCTCT less Distribute; in gross mode it also deducts LEN2, because
        /// there the employer NIC is paid on top of the share. There are three bands: the full rate
        /// at or above CTProfitBig, the small rate below CTProfitSmall, and in between the full
        /// rate less (CTProfitBig - profit) * CTMargFrac. Example: CTFull 0.25, CTMargFrac 0.015,
        /// CTProfitBig 1500000 and profit 1000000 give 250000 - 7500 = 242500.
        /// </summary>
        internal int CT2()
        {
            double tmp = 0d;
            double distibute = this.Page.Distribute;
            double pctct = 0d;

            if (!Page.DataEntry.GrossDistribution)
            {
                pctct = Page.PCTCT - distibute;
            }
            else
            {
                pctct = Page.PCTCT - distibute - LEN2();
            }

            if (pctct >= Page.CTProfitBig)
            {
                tmp = pctct * Page.CTFull;
            }
            else
            {
                if (pctct < Page.CTProfitSmall)
                {
                    tmp = pctct * Page.CTSmall;
                }
                else
                {
                    tmp = pctct * Page.CTFull - (Page.CTProfitBig - pctct) * Page.CTMargFrac;
                }
            }
            return (int)Math.Round(tmp, 0);
        }

        /// <summary>
        /// Extra employee NIC summed over directors plus the extra income tax, divided by LB2 and
        /// rounded to four places. Both sums are converted to int before dividing, and an LB2 of
        /// zero or less gives 0. Example: NIC 1200, tax 4000 and LB2 10000 give 0.52.
        /// </summary>
        internal double EROPT2()
        {
            var tmp = 0d;
            var tmp2 = 0d;
            double extraPersonalTax = 0;

            foreach (var director in this.Page.DataEntry.Directors)
            {
                // Employee NIC bands: nothing up to EESprimary, EESrate up to EESupper, and
                // EEShigher above.
                var existingSalaryEE = 0d;
                if (director.SalaryAlreadyPaid <= Page.EESprimary)
                {
                    existingSalaryEE = 0;
                }
                else
                {
                    if (director.SalaryAlreadyPaid <= Page.EESupper)
                    {
                        existingSalaryEE = (director.SalaryAlreadyPaid - Page.EESprimary) * Page.EESrate;
                    }
                    else
                    {
                        existingSalaryEE = (Page.EESupper - Page.EESprimary) * Page.EESrate + (director.SalaryAlreadyPaid - Page.EESupper) * Page.EEShigher;
                    }
                }

                //add bonus
                double distibute = this.Page.Distribute;
                double fSalaryEE = 0;
                double share = director.GetPercentageOfShares() * distibute;
                double extraERNIC = 0;
                if (!Page.DataEntry.GrossDistribution)
                {
                    if (share + director.SalaryAlreadyPaid <= Page.ERSlower)
                    {
                        fSalaryEE = share + director.SalaryAlreadyPaid;
                    }
                    else
                    {
                        if (director.SalaryAlreadyPaid <= Page.ERSlower)
                        {
                            extraERNIC = 0;
                        }
                        else
                        {
                            extraERNIC = (director.SalaryAlreadyPaid - Page.ERSlower) * Page.ERSrate;
                        }

                        fSalaryEE = (share + director.SalaryAlreadyPaid + extraERNIC - Page.ERSlower) / (1 + Page.ERSrate) + Page.ERSlower;
                    }
                }
                else
                {
                    fSalaryEE = share;
                }

                double tmpNand = 1;
                tmpNand = director.SalaryAlreadyPaid;
                // In gross mode fSalaryEE held only the bonus, so salary is added here to get
                // total pay; the other branch already includes salary.
                if (Page.DataEntry.GrossDistribution) fSalaryEE += tmpNand;

                var primaryThresholdCap = fSalaryEE;
                double IntaxBonusEE = 0;

                if (primaryThresholdCap <= Page.EESprimary)
                {
                    IntaxBonusEE = 0;
                }
                else
                {
                    if (System.Convert.ToSingle(primaryThresholdCap) <= Page.EESupper)
                    {
                        IntaxBonusEE = (primaryThresholdCap - Page.EESprimary) * Page.EESrate;
                    }
                    else
                    {
                        IntaxBonusEE = (Page.EESupper - Page.EESprimary) * Page.EESrate + (primaryThresholdCap - Page.EESupper) * Page.EEShigher;
                    }
                }

                tmp += (IntaxBonusEE - existingSalaryEE);
                // tmp2 is reassigned to the all-director EIT2 total on each pass, so only the last
                // value is used.
                tmp2 = EIT2();
            }

            if (LB2() > 0)
            {
                var tmp3 = Convert.ToInt32(tmp) + Convert.ToInt32(tmp2);
                var tmp4 = LB2();

                tmp = tmp3 / tmp4;
            }
            else
            {
                tmp = 0;
            }

            return (float)Math.Round(tmp, 4);
        }

        /// <summary>
        /// Passes each director's position so that LB2 returns only that director's bonus.
        /// </summary>
        internal double EIT2()
        {
            double tmp = 0;
            var z = -1;
            foreach (var director in this.Page.DataEntry.Directors)
            {
                z++;
                var tmp2 = CalAdditionPersonalTax(director, z);

                tmp += tmp2;
            }
            return tmp;
        }

        /// <summary>
        /// The tax on salary, other income and bonus, minus the tax without the bonus, calling
        /// CalculationOfIncomeTax with 2 both times.
        /// </summary>
        internal double CalAdditionPersonalTax(Externals.Director director, int z = -1)
        {
            return CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome + LB2(z),2)  - CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome, 2);
        }

        /// <summary>
        /// Uses the same banding as EROPT2, but each NIC amount is rounded to whole units before
        /// the difference is taken. Example: EESprimary 9000, EESrate 0.12, salary 9000 and total
        /// pay 19000 give 1200 - 0 = 1200.
        /// </summary>
        internal double CalExtraEmployeeNIC(Externals.Director director)
        {
            int existingSalaryEE = 0;

            if (director.SalaryAlreadyPaid <= Page.EESprimary)
            {
                existingSalaryEE = 0;
            }
            else
            {
                if (director.SalaryAlreadyPaid <= Page.EESupper)
                {
                    existingSalaryEE = (int)Math.Round((director.SalaryAlreadyPaid - Page.EESprimary) * Page.EESrate, 0);
                }
                else
                {
                    existingSalaryEE = (int)Math.Round((Page.EESupper - Page.EESprimary) * Page.EESrate + (director.SalaryAlreadyPaid - Page.EESupper) * Page.EEShigher, 0);
                }
            }

            //add bonus
            double distibute = this.Page.Distribute;
            double fSalaryEE = 0;
            double share = director.GetPercentageOfShares() * distibute;
            double extraERNIC = 0;
            if (!Page.DataEntry.GrossDistribution)
            {
                if (share + director.SalaryAlreadyPaid <= Page.ERSlower)
                {
                    fSalaryEE = share + director.SalaryAlreadyPaid;
                }
                else
                {
                    if (director.SalaryAlreadyPaid <= Page.ERSlower)
                    {
                        extraERNIC = 0;
                    }
                    else
                    {
                        extraERNIC = (director.SalaryAlreadyPaid - Page.ERSlower) * Page.ERSrate;
                    }
                    fSalaryEE = (share + director.SalaryAlreadyPaid + extraERNIC - Page.ERSlower) / (1 + Page.ERSrate) + Page.ERSlower;
                }
            }
            else
            {
                fSalaryEE = share;
            }

            double tmp1 = 1;
            tmp1 = director.SalaryAlreadyPaid;
            if (Page.DataEntry.GrossDistribution) fSalaryEE += tmp1;
            var primaryThresholdCap = fSalaryEE;
            int fSalaryEE1 = 0;

            if (primaryThresholdCap <= Page.EESprimary)
            {
                fSalaryEE1 = 0;
            }
            else
            {
                if (primaryThresholdCap <= Page.EESupper)
                {
                    fSalaryEE1 = (int)Math.Round((primaryThresholdCap - Page.EESprimary) * Page.EESrate, 0);
                }
                else
                {
                    fSalaryEE1 = (int)Math.Round((Page.EESupper - Page.EESprimary) * Page.EESrate + (primaryThresholdCap - Page.EESupper) * Page.EEShigher, 0);
                }
            }

            double tmp2 = fSalaryEE1 - existingSalaryEE;
            return tmp2;
        }

        /// <summary>
        /// Callers convert this sum with Convert.ToInt32.
        /// </summary>
        internal double EEN2()
        {
            double tmp = 0;
            foreach (var director in this.Page.DataEntry.Directors)
            {
                tmp += CalExtraEmployeeNIC(director);
            }

            return tmp;
        }

        /// <summary>
        /// A Distribute of zero or less returns 0 before any per-director work. Otherwise the
        /// result is the gross bonus (or Distribute in gross mode) less employee NIC and extra
        /// income tax. Example: bonus 10000, NIC 1200 and tax 4000 give 4800.
        /// </summary>
        internal double NAR2()
        {
            if (this.Page.Distribute <= 0)
            {
                return 0;
            }

            double tmp = 0.0;
            if (!Page.DataEntry.GrossDistribution)
            {
                tmp = GrossBonusTotal(this.Page.Distribute) - Convert.ToInt32(EEN2()) - EIT2();
            }
            else
            {
                tmp = this.Page.Distribute - Convert.ToInt32(EEN2()) - EIT2();
            }

            return tmp;
        }

        //Gross Bonus
        internal double GrossBonusTotal(double distibute)
        {
            double tmp = 0;
            // In gross mode this returns Page.Bonus instead of summing shares; otherwise it sums
            // GrossBonus over each director by position.
            if (Page.DataEntry.GrossDistribution)
            {
                return Page.Bonus;
            }

            var z = -1;
            foreach (var director in this.Page.DataEntry.Directors)
            {
                z++;
                tmp += GrossBonus(z, distibute);
            }
            return tmp;
        }

        internal double GrossBonus(int z, double distibute)
        {
            var director = this.Page.DataEntry.Directors[z];
            return GrossBonus(director, distibute);
        }

        /// <summary>
        /// Unrounded form of LB2's per-director bonus: the share in gross mode, otherwise the share
        /// grossed down so that the bonus plus its extra employer NIC equals the share. With the
        /// LB2 example it returns 10000.
        /// </summary>
        internal double GrossBonus(Externals.Director director, double distibute)
        {
            double share = director.GetPercentageOfShares() * distibute;
            if (Page.DataEntry.GrossDistribution)
            {
                return share;
            }

            double grossBonus = 0;
            double extraERNIC = 0;
            if (director.SalaryAlreadyPaid <= Page.ERSlower)
            {
                extraERNIC = 0;
            }
            else
            {
                extraERNIC = (director.SalaryAlreadyPaid - Page.ERSlower) * Page.ERSrate;
            }
            if (share + director.SalaryAlreadyPaid <= Page.ERSlower)
            {
                grossBonus = share;
            }
            else
            {
                grossBonus = (share + director.SalaryAlreadyPaid + extraERNIC - Page.ERSlower) / (1 + Page.ERSrate) + Page.ERSlower - director.SalaryAlreadyPaid;
            }
            return grossBonus;
        }

        /// <summary>
        /// Employer NIC, corporation tax, employee NIC and extra income tax, less CTIDN2(), as a
        /// fraction rounded to four places.
        /// </summary>
        internal double ETROE2()
        {
            var tmp = 0d;
            // With nothing distributed there is no extraction, so the rate is zero.
            if (Page.Distribute == 0)
            {
                return 0;
            }

            if (!Page.DataEntry.GrossDistribution)
            {
                // Both paths divide by the bonus paid.
                tmp = (LEN2() + CT2() + Convert.ToInt32(EEN2()) + EIT2() - CTIDN2()) / (GrossBonusTotal(this.Page.Distribute));
            }
            else
            {
                tmp = (LEN2() + CT2() + Convert.ToInt32(EEN2()) + EIT2() - CTIDN2()) / (this.Page.Distribute);
            }

            return (float)Math.Round(tmp, 4);
        }
    }
}
