namespace Lib.OSX
{
	/// <summary>
	/// Number formatting for editable cells: the text shown is the text parsed back.
	/// </summary>
	public static class NumberHelpers
	{
		/// <summary>
		/// Group separators and at most two decimals, trailing zeros dropped: 1234.5 gives "1,234.5"
		/// under en-GB.
		/// </summary>
		public static string Format(this double value)
		{
			return value.ToString("#,0.##");
		}

		/// <summary>
		/// Reads the text in the current culture, group separators allowed; blank or unreadable text
		/// gives defaultValue.
		/// </summary>
		public static double ParseDouble(this string text, int defaultValue = 0)
		{
			double value;
			if (string.IsNullOrWhiteSpace(text) || !double.TryParse(text, out value)) {
				return defaultValue;
			}
			return value;
		}
	}
}
