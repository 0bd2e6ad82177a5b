using System.Globalization;

namespace App.RP.Common
{
    /// <summary>
    /// Number formats shared by the reports and the detailed workings.
    /// </summary>
    internal static class Helpers
    {
        /// <summary>
        /// Whole currency units with thousands separators, for example 12345.6 gives "12,346".
        /// </summary>
        internal static string Format(double value)
        {
            return value.ToString("#,##0;-#,##0;0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A fraction as a percentage with two decimals, for example 0.2153 gives "21.53%".
        /// </summary>
        internal static string FormatPercent(double value)
        {
            return value.ToString("0.00%", CultureInfo.InvariantCulture);
        }

        internal static string FormatCurrency(double value, string currencySymbol)
        {
            return (currencySymbol ?? string.Empty) + Format(value);
        }
    }
}
