using System;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations
{
    /// <summary>
    /// Shared base of every engine's solution formulas. It fills the opening lines of a solution
    /// (profit before the directors' salaries, the salaries, the employer's NIC already paid on
    /// them and the existing profit chargeable to corporation tax) and holds the income tax,
    /// corporation tax and saving helpers the routes share.
    /// </summary>
    internal abstract class BaseSolutionFomulas
    {
        protected BaseSolutionFomulas(IllustrationPage page)
        {
            Page = page;
        }

        public IllustrationPage Page { get; protected set; }

        public abstract string Title { get; }

        public virtual Solution CalculateSolution()
        {
            return new Solution
            {
                Title = Title,
                ProfitBeforeDirectorSalary = PBDS1(),
                LessDirectorSalary = LDS1(),
                LessEmployersNICWas = LENW1(),
                ExistingProfitChareableToCorporationTax = Page.PCTCT
            };
        }

        /// <summary>
        /// Bonus and do nothing have no saving of their own: bonus is the baseline.
        /// </summary>
        public virtual void UpdatePotentialTaxSaving(Solution solution, Solution preSolution)
        {
        }

        /// <summary>
        /// Profit before the directors' salaries: the profit chargeable to corporation tax with the
        /// salaries and the employer's NIC on them added back.
        /// </summary>
        internal double PBDS1()
        {
            return Page.PCTCT + LDS1() + LENW1();
        }

        /// <summary>
        /// Salaries already paid to all directors.
        /// </summary>
        internal double LDS1()
        {
            double total = 0;
            foreach (Director director in Page.DataEntry.Directors)
            {
                total += director.SalaryAlreadyPaid;
            }
            return total;
        }

        /// <summary>
        /// Employer's NIC already paid on those salaries: the rate on each salary above the lower
        /// earnings threshold, in whole pounds.
        /// </summary>
        internal double LENW1()
        {
            double total = 0;
            foreach (Director director in Page.DataEntry.Directors)
            {
                if (director.SalaryAlreadyPaid > Page.ERSlower)
                {
                    total += (int)Math.Round((director.SalaryAlreadyPaid - Page.ERSlower) * Page.ERSrate, 0);
                }
            }
            return total;
        }

        /// <summary>
        /// Income tax on a total taxable income. The personal allowance falls by 1 for every 2 of
        /// income over AllAdd; what is left is taxed at the basic rate up to ITHighBand, at the
        /// higher rate up to ITAddBand and at the additional rate above. Each band's tax is
        /// rounded to roundDigits.
        /// </summary>
        protected double CalculationOfIncomeTax(double taxableIncome, int roundDigits)
        {
            if (taxableIncome <= 0)
                return 0.0;

            double allowance;
            if (taxableIncome < Page.AllAdd)
                allowance = Page.ITPA;
            else if ((taxableIncome - Page.AllAdd) / 2 < Page.ITPA)
                allowance = Page.ITPA - (taxableIncome - Page.AllAdd) / 2;
            else
                allowance = 0.0;

            double taxable = Math.Max(taxableIncome - allowance, 0.0);
            double basic = Math.Min(taxable, Page.ITHighBand);
            double higher = Math.Max(Math.Min(taxable, Page.ITAddBand) - Page.ITHighBand, 0.0);
            double additional = Math.Max(taxable - Page.ITAddBand, 0.0);

            return Math.Round(basic * Page.ITBasic, roundDigits) +
                   Math.Round(higher * Page.ITHigher, roundDigits) +
                   Math.Round(additional * Page.ITAdd, roundDigits);
        }

        /// <summary>
        /// Corporation tax if nothing is done: the three bands charged on the unchanged profit.
        /// The effective tax rates net it off, so they count only the tax a route adds.
        /// </summary>
        protected double CTIDN2()
        {
            double ct;
            if (Page.PCTCT >= Page.CTProfitBig)
                ct = Page.PCTCT * Page.CTFull;
            else if (Page.PCTCT < Page.CTProfitSmall)
                ct = Page.PCTCT * Page.CTSmall;
            else
                ct = Page.PCTCT * Page.CTFull - (Page.CTProfitBig - Page.PCTCT) * Page.CTMargFrac;
            return (int)Math.Round(ct, 0);
        }

        /// <summary>
        /// The corporation tax of doing nothing as a deduction (a negative figure). Adding it to a
        /// route's tax and costs leaves what the route costs over doing nothing.
        /// </summary>
        internal int OriginalCorporationTax()
        {
            return -(int)CTIDN2();
        }

        /// <summary>
        /// The part of a saving taken from the baseline solution (the bonus): minus what the
        /// baseline costs over doing nothing. A route's saving is then minus its own cost over
        /// doing nothing minus this.
        /// </summary>
        protected double SubPotentialCal(Solution preSolution)
        {
            return -(preSolution.LessEmployersNIC + preSolution.LessCorporationTax + preSolution.AdditionalEmployeesNIC +
                     preSolution.AdditionalPersonalTax + OriginalCorporationTax());
        }
    }
}
