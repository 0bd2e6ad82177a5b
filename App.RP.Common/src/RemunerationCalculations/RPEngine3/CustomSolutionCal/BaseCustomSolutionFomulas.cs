/*
 * Supplies shared per-director formulas for the custom-solution formula classes. Helpers split an
 * amount by a director's share and, when the distribution is not gross, reduce it so that the
 * amount plus the ERSrate charge on pay above ERSlower fits inside that share. Every helper reads
 * Page, so UpdatePage has to be called before any of them.
 */
namespace App.RP.Common.RemunerationCalculations.RPEngine3.CustomSolutionCal
{
    using RP.Common.Externals;
    using RP.Common.Pages;

    internal class BaseCustomSolutionFomulas : BaseSolutionFomulas
    {
        //Protected constuctor
        protected BaseCustomSolutionFomulas() : base(null)
        {
        }

        //Update IllustrationPage so that for each call a referance to a new one is not required.
        public void UpdatePage(IllustrationPage page)
        {
            Page = page;
        }
        public override string Title {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gross amounts out of bonus
        /// </summary>
        protected double GrossBonus(Director director, double distibute)
        {
            double bonus_share = director.GetPercentageOfShares()*distibute;

            if (Page.DataEntry.GrossDistribution)
            {
                return bonus_share;
            }
            else
            {
                double bonus_gross = 0;
                double erSalaryFormula = 0;

                if (director.SalaryAlreadyPaid <= Page.ERSlower)
                {
                    erSalaryFormula = 0;
                }
                else
                {
                    erSalaryFormula = (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate;
                }

                if (bonus_share + director.SalaryAlreadyPaid <= Page.ERSlower)
                {
                    bonus_gross = bonus_share;
                }
                else
                {
                    // Example with ERSlower 8000, ERSrate 0.1, a 5000 share and a 6000 salary: the
                    // salary carries no charge, and 11000 exceeds the threshold. The result is
                    // (11000 - 8000)/1.1 + 8000 - 6000 ≈ 4727.27, and 4727.27 plus 0.1 × 2727.27
                    // gives back 5000. Once the salary is above ERSlower, the erSalaryFormula term
                    // makes the result simply share/(1 + ERSrate).
                    bonus_gross = ((bonus_share + director.SalaryAlreadyPaid + erSalaryFormula - Page.ERSlower)/
                                   (1 + Page.ERSrate)) + Page.ERSlower - director.SalaryAlreadyPaid;
                }

                return bonus_gross;
            }
        }

        /// <summary>
        /// Gross amounts
        /// </summary>
        protected double InterestOnLoanAccountsPerDirector(Director director, double distibute)
        {
            return distibute*director.GetPercentageOfShares();
        }

        protected double YR_TTIW_EBT(Director director, double distibute, double TAFD5)
        {
            double bonusWithEMC = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
            bonusWithEMC += GrossBonus(director, distibute);
            
            // TTIW minus bonusWithEMC leaves only TAFD5 × share × 0.06, so the salary, income and
            // bonus terms cancel out; the 0.06f literal is a float widened to double.
            double TTIW = bonusWithEMC + TAFD5 * director.GetPercentageOfShares() * 0.06f;

            double TTIW_EBT = TTIW - bonusWithEMC;
            return TTIW_EBT;
        }
    }

}
