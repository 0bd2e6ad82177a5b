/*
 * Works out the interest leg of a custom solution: the extra income tax each director pays when
 * their share of Page.Interest is added to salary, other taxable income and bonus, and the net
 * interest left after that tax.
 */
using App.RP.Common.RemunerationCalculations.RPEngine3;
using App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.CustomSolutionCal
{
    using System;
    using RP.Common.Externals;
    using RP.Common.Pages;

    /// <summary>
    /// Class contains Interest based formulas 
    /// </summary>
    internal class CustomInterestSolutionFormulas : BaseCustomSolutionFomulas
    {
        public CustomInterestSolutionFormulas()
        {
        }

        #region Public Methods

        /// <summary>
        /// Gets Additional Income Tax
        /// </summary>
        internal double CalAdditionalPersonalTax()
        {
            return this.YR_EIT_Interest();
        }

        /// <summary>
        /// Gets Net amount left for client
        /// </summary>
        internal double CalNetAmountRecieved()
        {
            // The net figure is the whole Page.Interest less all directors' extra tax, rounded
            // with midpoints away from zero.
            return Math.Round(Page.Interest - this.YR_EIT_Interest(), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Additional income tax on the interest paid on loan accounts
        /// </summary>
        internal double YR_EIT_Interest()
        {
            double sum = 0;
            int counter = 0;
            foreach (Director director in Page.DataEntry.Directors)
            {
                // With distibute 0 the share is 0, and both branches of GrossBonus then come to 0
                // up to floating-point rounding, so the difference below is the tax on the
                // interest share alone.
                var bonus = GrossBonus(director, 0);

                var incomeTaxB =
                        CalculationOfIncomeTax(
                            director.SalaryAlreadyPaid + director.OtherTaxableIncome + bonus +
                            Page.Interest*director.GetPercentageOfShares(), 2);


                var income =
                    CalculationOfIncomeTax(
                        director.SalaryAlreadyPaid + director.OtherTaxableIncome + bonus, 2);
                sum += incomeTaxB - income;
                counter++;
            }
            return sum;
        }

        #endregion
    }
}
