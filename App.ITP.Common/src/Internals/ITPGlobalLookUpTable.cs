/*
 * Pairs a tax-year label with the ITaxCalculator used for that year; the constructor is internal,
 * so instances are built inside this assembly, for example by ITPGlobalInfoPage.
 */
using App.ITP.Common.TaxCalculations;

namespace App.ITP.Common.Internals
{
    public class ITPGlobalLookUpTable
    {
        #region Properties

        public string Year { get; set; }

        public ITaxCalculator TaxCalculator { get; set; }

        #endregion

        #region API

        internal ITPGlobalLookUpTable(string year, ITaxCalculator taxCalculator)
        {
            Year = year;
            TaxCalculator = taxCalculator;
        }

        #endregion
    }
}
