/*
 * Supplies the fixed table that maps each supported tax-year label to its ITaxCalculator.
 * GetAvailableYears filters an HMRC page's years down to those the table covers.
 */
using System.Linq;
using App.ITP.Common.Internals;
using Lib.Common.Externals;
using Lib.Common.Pages;
using App.ITP.Common.TaxCalculations;
using AF.Common;

namespace App.ITP.Common.Pages
{
    public class ITPGlobalInfoPage : Page
    {
        #region Fields

        public readonly ITPGlobalLookUpTable[] LookupTable;

        #endregion

        #region API

        public ITPGlobalInfoPage()
        {
            // Four entries; each gets its own calculator instance, and each calculator class
            // serves two labels.
            LookupTable = new []
            {
                new ITPGlobalLookUpTable("2014-15", new TaxCalculator2015V2()),
                new ITPGlobalLookUpTable("2015-16", new TaxCalculator2015V2()),
                new ITPGlobalLookUpTable("2016-17", new TaxCalculator2016V1()),
                new ITPGlobalLookUpTable("2017-18", new TaxCalculator2016V1())
            };
        }

        public ITPGlobalInfoPage(ITPGlobalInfoPage original)
        {
            // The copy shares the original's array rather than building a new one.
            LookupTable = original.LookupTable;
        }

        #region Interface Wrappers

        private const string _itpGlobalInfoMasterPagePath = "@/@/itpglobalinfo";

        public static string GetPagePath()
        {
            return _itpGlobalInfoMasterPagePath;
        }

        #endregion

        #region Lib.Common Wrappers

        public HMRCYear[] GetAvailableYears(HMRCPage hmrcPage)
        {
            // The result follows LookupTable order, not hmrcPage order, and a table year with no
            // matching HMRCYear is dropped; if one label is missing from the page, three years
            // come back.
            return LookupTable.Select(
                globalLookUpTable =>
                hmrcPage.HMRCYears.FirstOrDefault(hmrcYear => hmrcYear.Year == globalLookUpTable.Year)).Where(year => year != null).ToArray();
        }

        #endregion

        #endregion
    }
}
