/*
 * Extension helpers that turn doubles into display text using the culture's digit grouping. A
 * non-empty currency symbol is put in front, followed by a space. The variants differ only in how
 * many decimals they keep.
 */
namespace App.RP.OSX
{
	public static class Helper
	{
		public static string FormatDoubleToCurrencyForInput(this double value, string currencySymbol = "")
		{
			if (string.IsNullOrEmpty (currencySymbol)) {
				// Keeps up to two decimals and drops trailing zeros, e.g. 1234.5 gives 1,234.5.
				return $"{value:#,0.##}";
			}
			else {
				return $"{currencySymbol} {value:#,0.##}";
			}
		}

		public static string FormatDoubleToCurrencyForLabel(this double value, string currencySymbol = "")
		{
			if (string.IsNullOrEmpty (currencySymbol)) {
				// Always shows two decimals, e.g. 1234.5 gives 1,234.50.
				return $"{value:#,0.00}";
			}
			else {
				return $"{currencySymbol} {value:#,0.00}";
			}
		}

		public static string FormatNoZeroes(this double value, string currencySymbol = "")
		{
			if (string.IsNullOrEmpty (currencySymbol)) {
				// Rounds to a whole number, e.g. 1234.56 gives 1,235.
				return $"{value:#,0}";
			}
			else {
				return $"{currencySymbol} {value:#,0}";
			}
		}

		public static string FormatPercentForLabel(double data)
		{
			// "P" multiplies by 100, e.g. 0.125 shows as 12.50 with the culture's percent sign.
			return data.ToString("P");
		}
	}
}
