using System;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.CoreImage;
using MonoMac.Foundation;
using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	/// <summary>
	/// Percentage field view model.
	/// </summary>
	public class PercentageFieldViewModel : OptFieldViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PercentageFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="value">Value.</param>
		public PercentageFieldViewModel (string label, double value)
			: base (label, value)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PercentageFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="value">Value.</param>
		/// <param name="valueChanged">Value changed.</param>
		public PercentageFieldViewModel (string label, double value, Action<double> valueChanged)
			: base (label, value)
		{
			ValueChanged = (s, v) => {
				// Unlike the double field, the callback is not checked for null, so passing null
				// fails when the value changes.
				valueChanged ((double)v);
			};
		}

		/// <summary>
		/// PercentageValue
		/// </summary>
		/// <value>The percentage value.</value>
		public int PercentageValue {
			get {
				// The stored value is a boxed double, so it is unboxed as double before the
				// cast to int.
				return (int)(double)Value;
			}
		}

		public override bool Validate (object inputValue)
		{
			if (!base.Validate (inputValue))
				return false;
			// The same double check as the double field; no range such as 0 to 100 is enforced
			// here.
			return inputValue.CanConvertToDouble ();
		}

		protected override object TransferValue (object value)
		{
			return Convert.ToDouble (value);
		}
	}
}
