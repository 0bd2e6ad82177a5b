/*
 * Models paying the distributable amount out as a dividend. Corporation tax is charged on the
 * whole profit (CT3). The dividend (AFD3) is either the requested amount or that amount less its
 * share of corporation tax. Each director's extra income tax (EIT3) comes from grossing up their
 * share of the dividend and running it through a band-by-band calculation, then subtracting the
 * tax on their income without it. CalculateSolution fills a Solution from these helpers after the
 * base class fills its own part. None of the helpers cache results, so AFD3, CT3 and the allowance
 * are recomputed on every call from the current page values.
 */
using System;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using Lib.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions
{
    class SolutionDividendFomulas : BaseSolutionFomulas
    {
        public SolutionDividendFomulas(IllustrationPage page) : base(page)
        {
        }

        public override string Title
        {
            get
            {
                return "Dividend";

            }
        }

        public override void UpdatePotentialTaxSaving(Solution solution, Solution preSolution)
        {
            // Only the extra personal tax and the comparison value from SubPotentialCal on
            // preSolution enter here, and the result is rounded to a whole amount.
            solution.PotentialTaxSaving = Math.Round(-solution.AdditionalPersonalTax - SubPotentialCal(preSolution));
        }

        public override Solution CalculateSolution()
        {
            var solution = base.CalculateSolution();

            // The revised profit removes any bonus and employer NIC already on the solution.
            // Corporation tax below is still taken from PCTCT, not from this revised figure.
            solution.RevisedProfitChareableToCorporationTax =
                solution.ExistingProfitChareableToCorporationTax - (solution.LessBonus + solution.LessEmployersNIC);


            solution.LessCorporationTax = CT3();
            solution.LessDividend = AFD3();
            solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax -
                                      solution.LessDividend;
            solution.EffectiveRateOfPersonalTax = EPTR3();
            solution.AdditionalPersonalTax = EIT3();
            solution.NetAmountRecieved = solution.LessDividend - solution.AdditionalPersonalTax;
            solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE3();

            return solution;
        }

        /// <summary>
        /// Applies one of three bands to PCTCT: the full rate at or above CTProfitBig, the small
        /// rate below CTProfitSmall, and otherwise the full rate less marginal relief. Example with
        /// CTFull 0.2 and CTMargFrac 0.01, a profit of 100000 and CTProfitBig 300000: 20000 -
        /// 200000*0.01 = 18000.
        /// </summary>
        internal int CT3()
        {
            double CT3;

            if (Page.PCTCT >= Page.CTProfitBig)
            {
                CT3 = Page.PCTCT * Page.CTFull;
            }
            else
            {
                if (Page.PCTCT < Page.CTProfitSmall)
                {
                    CT3 = Page.PCTCT * Page.CTSmall;
                }
                else
                {
                    CT3 = Page.PCTCT * Page.CTFull - (Page.CTProfitBig - Page.PCTCT) * Page.CTMargFrac;
                }
            }

            return (int) Math.Round(CT3);
        }

        internal int AFD3()
        {
            // Returning early avoids dividing by PCTCT when it is zero.
            if (Page.PCTCT == 0)
            {
                return 0;
            }

            double AFD3 = 0;

            if (!Page.DataEntry.GrossDistribution)
            {
                // Reduces the distribution by the same fraction of it that corporation tax takes
                // from profit. Example: Distribute 10000, CT3 18000 and PCTCT 100000 give 10000 -
                // 1800 = 8200.
                AFD3 = Page.Distribute - CT3()*Page.Distribute/Page.PCTCT;
            }
            else
            {
                AFD3 = Page.Distribute;
            }
            return (int) Math.Round(AFD3);
        }

        internal double EPTR3()
        {
            if (AFD3() > 0)
            {
                // AFD3 is an int, so AFD3*10/9 uses integer division and drops the fraction: 8200
                // becomes 9111. The result is rounded to four places and narrowed to float.
                return (float) Math.Round(EIT3()/(AFD3()*10/9), 4);
            }
            return 0;
        }

        public double CalDividendGross(Director director)
        {
            // Divides the director's part of the dividend by one minus CTCredit. Example: a share
            // factor of 0.5, AFD3 of 8200 and CTCredit of 0.1 give 4100/0.9, about 4555.56.
            return director.GetPercentageOfShares() * AFD3() /(1-Page.CTCredit);
        }

        /// <summary>
        /// Uses the same taper as PersonalAllowance, but the income includes the grossed-up
        /// dividend and is rounded to whole units first.
        /// </summary>
        public double CalAllowance(Director director)
        {
            var dividendGross = CalDividendGross(director);
            double GTI1 = Math.Round(director.SalaryAlreadyPaid + director.OtherTaxableIncome + dividendGross, 0);
            double allowance;

            //Allowance
            if (GTI1 < Page.AllAdd)
            {
                allowance = Page.ITPA;
            }
            else
            {
                if ((GTI1 - Page.AllAdd)/2 < Page.ITPA)
                {
                    allowance = Page.ITPA - (GTI1 - Page.AllAdd)/2;
                }
                else
                {
                    allowance = Page.ITPA - Page.ITPA;
                }
            }

            // Forcing the sign negative lets callers add the allowance to income.
            allowance = 0-Math.Abs(allowance);

            return allowance;
        }


        /// <summary>
        /// For each director this totals the tax on income including the gross dividend, minus the
        /// tax on income without it, so the result is the extra tax the dividend causes.
        /// </summary>
        internal double EIT3()
        {
            double EIT3 = 0;

            foreach (var director in Page.DataEntry.Directors)
            {
                var dividendGross = CalDividendGross(director);
                var allowance = CalAllowance(director);  

                double UBasicRate;

                //Upper Basic Rate
                if ((Page.ITHighBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome + allowance)) < 0)
                {
                    UBasicRate = 0;
                }
                else
                {
                    UBasicRate = Page.ITHighBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome + allowance);
                }

                double UHigherRate;

                //UHigherRate 
                if (Page.ITAddBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome) < Page.ITAddBand - Page.ITHighBand)
                {
                    UHigherRate = Page.ITAddBand - (director.SalaryAlreadyPaid + director.OtherTaxableIncome);
                }
                else
                {
                    UHigherRate = Page.ITAddBand - Page.ITHighBand;
                }
                if (UHigherRate < 0)
                    UHigherRate = 0;

                EIT3 += (CalculationOfIncomeTaxDividend(Math.Round(director.SalaryAlreadyPaid + director.OtherTaxableIncome, 0), Math.Round(director.SalaryAlreadyPaid + director.OtherTaxableIncome + dividendGross, 0), Math.Round(dividendGross, 0), Math.Round(UBasicRate, 0), Math.Round(UHigherRate, 0)) - CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome, 0));
            }
            return EIT3;
        }


        /// <summary>
        /// Splits total income into non-dividend and dividend slices for each band and charges each
        /// slice at its own rate. Each slice's tax is rounded before the slices are summed. If
        /// either income figure is negative, the result is 0.
        /// </summary>
        internal double CalculationOfIncomeTaxDividend(double TIncomeBefore, double TIncomeInc, double GDividend, double UBasicRate, double UHigherRate)
        {
            double CalculationOfIncomeTax = 0;
            double CI = 0;

            if (TIncomeBefore < 0 | TIncomeInc < 0)
            {
                return 0;
            }

            double TIncome = TIncomeInc;

            //Allowance
            double Allowance = 0;
            // The allowance is tapered on income including the dividend, so a large dividend can
            // remove the allowance from the non-dividend slice as well.
            if (TIncome < Page.AllAdd)
            {
                Allowance = Page.ITPA;
            }
            else
            {
                if ((TIncome - Page.AllAdd)/2 < Page.ITPA)
                {
                    Allowance = Page.ITPA - (TIncome - Page.AllAdd)/2;
                }
                else
                {
                    Allowance = Page.ITPA - Page.ITPA;
                }
            }

            Allowance = 0-Math.Abs(Allowance);

            double Taxable = TIncome + Allowance;


            double Basic;
            if ((TIncomeBefore + Allowance) < Page.ITHighBand)
            {
                Basic = (TIncomeBefore + Allowance);
            }
            else
            {
                Basic = Page.ITHighBand;
            }
            if (Basic < 0)
                Basic = 0;
            double ICBasic = (float) Math.Round(Page.ITBasic*Basic);

            double DividendBasic;

            // The dividend fills the basic headroom first, up to UBasicRate.
            if (GDividend < UBasicRate)
            {
                DividendBasic = GDividend;
            }
            else
            {
                DividendBasic = UBasicRate;
            }

            double ICDividendBasic = (float) Math.Round(0*DividendBasic); //Always 0


            double Higher;
            // The higher non-dividend slice is what remains of taxable income after the dividend
            // and the basic slice, capped at the band's width and floored at zero.
            if (Taxable - GDividend - Basic < Page.ITAddBand - Page.ITHighBand)
            {
                Higher = Taxable - GDividend - Basic;
            }
            else
            {
                Higher = Page.ITAddBand - Page.ITHighBand;
            }
            if (Higher < 0)
                Higher = 0;

            double ICHigher = (float) Math.Round(Page.ITHigher*Higher);

            double dividendHigher;

            // The dividend left after the basic band fills the higher headroom next, up to
            // UHigherRate.
            if (UHigherRate < GDividend - DividendBasic)
            {
                dividendHigher = UHigherRate;
            }
            else
            {
                dividendHigher = GDividend - DividendBasic;
            }

            // The higher dividend rate used is CTDivs less 0.1. For example, 0.325 becomes 0.225.
            double ICDividendHigher = (float) Math.Round((Page.CTDivs - 0.1)*dividendHigher);

            double Additional;
            if (Taxable > Page.ITAddBand)
            {
                Additional = Taxable - GDividend - Page.ITAddBand;
            }
            else
            {
                Additional = 0;
            }

            if (Additional < 0)
                Additional = 0;

            double ICAdditional = (float) Math.Round(Page.ITAdd*Additional);

            // Any dividend not placed in the basic or higher slice falls into the additional
            // slice. It stays non-negative as long as both headrooms are non-negative, which EIT3
            // ensures.
            double dividendAdd = GDividend - DividendBasic - dividendHigher;


            double ICDividendAdditional = (float) Math.Round(dividendAdd*(Page.ARDivs - 0.1));
            CI = Basic + DividendBasic + Higher + dividendHigher + Additional + dividendAdd;
            CalculationOfIncomeTax = ICBasic + ICDividendBasic + ICHigher + ICDividendHigher + ICAdditional +
                                     ICDividendAdditional;
            return CalculationOfIncomeTax;
        }

        internal double ETROE3()
        {
            // With no dividend there is nothing to measure, and returning here avoids dividing by
            // zero.
            if (AFD3() == 0)
            {
                return 0;
            }
            return (float) Math.Round(EIT3()/(AFD3()*10/9), 4);
        }
    }
}
