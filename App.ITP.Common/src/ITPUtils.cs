using App.ITP.Common.Pages;
using Lib.Common;
using Lib.Common.Externals;
using AF.Common;
using System.Linq;
using App.ITP.Common.Internals;
using App.ITP.Common.TaxCalculations;

namespace App.ITP.Common
{
    internal static class ITPUtils
    {          
        internal static HMRCYear GetHMRCYear(string hmrcYear, HMRCYear[] years)
        {
            // Null when no year matches.
            return years.FirstOrDefault(year => year.Year == hmrcYear);
        }

        /// <summary>
        /// If an year is not found in our DB, we find the most recent year by matching the year
        /// values in the lookup table to the year values returned by HMRC.
        /// </summary>
        /// <returns>The most recent supported HMRC year</returns>
        internal static HMRCYear GetMostRecentHMRCYear(HMRCYear[] years, ITPGlobalInfoPage globalInfoPage)
        {            
            // Walks the lookup table from its last entry, so the last entry is taken as the newest
            // supported year. If no entry matches, a new year holding only the last entry's Year
            // is returned, and an empty table throws.
            for (int i = globalInfoPage.LookupTable.Length - 1; i >= 0; i--)
            {
                string supportedYear = globalInfoPage.LookupTable[i].Year;
                HMRCYear hmrcYear = years.FirstOrDefault(year => year.Year == supportedYear);

                if (hmrcYear != null) return hmrcYear;
            }

            // Default to the most recent year in the DB
            return new HMRCYear() { Year = globalInfoPage.LookupTable[globalInfoPage.LookupTable.Length - 1].Year };
        }

        internal static string AddParenthesisToString(this string s)
        {
            return "(" + s + ")";
        }

        internal static string GetTradingEntity(ITaxCalculator calculator, InternalPartner[] partners)
        {
            // Zero owners, like one, counts as a sole trader.
            return (calculator.NumberOfBusinessOwners(partners) > 1) ? "Partnership" : "Sole Trader";
        }
    }
}
