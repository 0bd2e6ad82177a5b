using System;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.CoreImage;
using MonoMac.Foundation;
using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	/// <summary>
	/// Double field view model.
	/// </summary>
	public class DoubleFieldViewModel : OptFieldViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DoubleFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="value">Value.</param>
		public DoubleFieldViewModel (string label, double value)
			: base (label, value)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DoubleFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="value">Value.</param>
		/// <param name="valueChanged">Value changed.</param>
		public DoubleFieldViewModel (string label, double value, Action<double> valueChanged)
			: base (label, value)
		{
			ValueChanged = (s, v) => {
				if (valueChanged != null)
					valueChanged ((double)v);
			};
		}

		public override bool Validate (object inputValue)
		{
			if (!base.Validate (inputValue))
				return false;
			// Only input that converts to a double is accepted; TransferValue then stores it as a
			// double.
			return inputValue.CanConvertToDouble ();
		}

		protected override object TransferValue (object value)
		{
			return Convert.ToDouble (value);
		}
	}
}
