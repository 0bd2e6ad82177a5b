/*
 * Provides a one-time assembly registration with the Objective-C runtime, plus helpers that
 * format, parse and filter prices and numbers.
 */
using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.AppKit;
using MonoMac.Security;
using MonoMac.CoreAnimation;
using MonoMac.CoreGraphics;
using System.Globalization;

namespace Lib.OSX
{
	public static class RegisterType
	{
		public static void Register()
		{
			// Only the first call registers the assembly; later calls return at once.
			if(_registered)
			{
				return;
			}

			_registered = true;
			Runtime.RegisterAssembly (typeof(RegisterType).Assembly);
		}

		static bool _registered = false;
	}

	public static class DisplayUtils
	{
		public static string FormatPrice (double value)
		{
			// Example: 1234.5 becomes "1,234.50", using the current culture's separators.
			return string.Format ("{0:#,0.00}", value);
		}

		public static double ParsePrice (string str, double defaultValue)
		{
			double value;
			// Uses the invariant culture with any number style, so "1,234.50" parses to 1234.5.
			if(double.TryParse(str, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
			{
				return value;
			}

			return defaultValue;
		}

		public static double ParseDouble (string value, double defaultValue = 0)
		{
			double d = 0;
			if (!double.TryParse (value, out d)) {
				return defaultValue;
			}

			return d;
		}

		public static int ParseInt (string value, int defaultValue = 0)
		{
			// Dots and commas are stripped before parsing, so "1,234" gives 1234 and "12.50" gives
			// 1250.
			value = value.Replace (".", string.Empty).Replace (",", string.Empty);
			int d = 0;
			if (!int.TryParse (value, out d)) {
				return defaultValue;
			}

			return d;
		}

		/// <summary>
		/// Accepts the field itself or a notification carrying it, and keeps only digits, dots and
		/// commas. The value is written back only when something was removed.
		/// </summary>
		public static void TextFieldPriceValueChanged(object sender, EventArgs e)
		{
			var textField = sender as NSTextField;
			if (sender is NSNotification) {
				textField = ((NSNotification)sender).Object as NSTextField;
			}
			if (textField == null) {
				return;
			}

			var str = textField.StringValue;
			var newValue = new System.Text.StringBuilder ();
			foreach (var c in str) {
				if (char.IsNumber (c) || c == '.' || c == ',') {
					newValue.Append (c);
				}
			}

			var txValue = newValue.ToString ();
			if (txValue != str) {
				textField.StringValue = txValue;
			}
		}

		public static string FormatCurrency (double value, string currencySymbol)
		{
			// A pound sign uses en-GB currency formatting; any other symbol is prefixed to a
			// "#,0.00" number.
			if (currencySymbol == "£") {
				return string.Format (new CultureInfo ("en-GB"), "{0:C}", value);
			}
			return string.Format ("{0}{1:#,0.00}", currencySymbol, value);
		}
	}
}
