/*
 * Models paying Distribute to directors as interest on loan accounts. The interest is deducted
 * from profit before corporation tax (CT4). Each director then pays extra income tax on their
 * share (EIT4), and the rate helpers divide those taxes by the distributed amount.
 */
using System;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions
{
    class SolutionInterestFomulas : BaseSolutionFomulas
    {
        public SolutionInterestFomulas(IllustrationPage page) : base(page)
        {
        }

        public override string Title
        {
            get
            {
                return "Interest";
            }
        }

        public override void UpdatePotentialTaxSaving(Solution solution, Solution preSolution)
        {
            int originCT = OriginalCorporationTax();
            // The saving combines the extra personal tax, corporation tax, the original
            // corporation tax and the comparison value for preSolution, and is rounded to a whole
            // amount.
            solution.PotentialTaxSaving = Math.Round(-solution.AdditionalPersonalTax
                                                    - solution.LessCorporationTax
                                                    - originCT - SubPotentialCal(preSolution));
        }

        public override Solution CalculateSolution()
        {
            var solution = base.CalculateSolution();

            solution.LessInterestOnLoanAccounts = Page.Distribute;
            solution.RevisedProfitChareableToCorporationTax =
                solution.ExistingProfitChareableToCorporationTax - solution.LessInterestOnLoanAccounts;

            solution.LessCorporationTax = CT4();
            solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax;
            solution.EffectiveRateOfPersonalTax = EPTR4();
            solution.AdditionalPersonalTax = EIT4();
            solution.NetAmountRecieved = solution.LessInterestOnLoanAccounts - solution.AdditionalPersonalTax;
            solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE4();

            return solution;
        }

        /// <summary>
        /// Applies the three-band corporation tax rule to profit after the interest. Example: PCTCT
        /// 120000 less Distribute 20000 leaves 100000, which is then charged by band.
        /// </summary>
        internal int CT4()
        {
            int CT4 = 0;
            double C4 = 0;

            C4 = Page.PCTCT - Page.Distribute;

            if (C4 >= Page.CTProfitBig)
            {
                CT4 = (int) Math.Round(C4*Page.CTFull, 0);
            }
            else
            {
                if (C4 < Page.CTProfitSmall)
                {
                    double C4A = 0;
                    C4A = C4*Page.CTSmall;

                    CT4 = (int) Math.Round(C4A, 0);
                }
                else

                {
                    double C4B = 0;
                    C4B = C4*Page.CTFull - (Page.CTProfitBig - C4)*Page.CTMargFrac;

                    CT4 = (int) Math.Round(C4B, 0);
                }
            }
            return CT4;
        }


        internal double EIT4()

        {
            double EIT4 = 0;
            foreach (var director in Page.DataEntry.Directors)
            {
                // Each director's interest is Distribute times their share factor. Only the tax
                // increase over their existing income is counted.
                EIT4 += CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome + (Page.Distribute*director.GetPercentageOfShares()), 2) -
                        CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome, 2);
            }
            return EIT4;
        }


        internal double EPTR4()
        {
            double EITPR4 = 0;
            if (Page.Distribute > 0)
            {
                // The divisor is Distribute rounded to an int, with halves going to even. The
                // numerator is a double, so the division keeps its fraction.
                EITPR4 = EIT4()/Convert.ToInt32(Page.Distribute);
            }

            else
            {
                EITPR4 = 0;
            }


            return (float) Math.Round(EITPR4, 4);
        }

        internal double ETROE4()
        {
            // With nothing distributed there is no extraction, so the rate is zero.
            int distribute = Convert.ToInt32(Page.Distribute);
            if (distribute == 0)
            {
                return 0;
            }
            // Corporation tax plus personal tax, less CTIDN2(), divided by the rounded
            // distribution.
            return (float) Math.Round((CT4() + EIT4() - CTIDN2())/distribute, 4);
        }


        /// <summary>
        /// z must be a valid index into Directors; otherwise the list indexer throws.
        /// </summary>
        private double InterestOnLoanAccountsPerDirector(int z,int distibute)
        {
            return (distibute)*Page.DataEntry.Directors[z].GetPercentageOfShares();
        }

       
    }
}
