using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
	/// <summary>
	/// An amount of money with a minus and a plus button: each click moves Value by StepperValue,
	/// and the amount can also be typed. ValueChanged is raised for the user's changes only, not
	/// when Value is set by code.
	/// </summary>
	[Register("CAStepper")]
	public class CAStepper : CAView
	{
		const float ButtonWidth = 28f;

		private CAButton _buttonDecrease;
		private CAButton _buttonIncrease;
		private NSTextField _textFieldValue;
		private int _value;
		private string _currency = string.Empty;
		private NSColor _tintColor;

		public CAStepper()
		{
			Initialize();
		}

		public CAStepper(RectangleF frame) : base(frame)
		{
			Initialize();
		}

		public CAStepper(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public CAStepper(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		private void Initialize()
		{
			StepperValue = 1;

			_buttonDecrease = new CAButton { Title = "-" };
			_buttonDecrease.Clicked += (sender, e) => ChangeValue(_value - StepperValue);
			AddSubview(_buttonDecrease);

			_buttonIncrease = new CAButton { Title = "+" };
			_buttonIncrease.Clicked += (sender, e) => ChangeValue(_value + StepperValue);
			AddSubview(_buttonIncrease);

			_textFieldValue = new NSTextField {
				Alignment = NSTextAlignment.Center,
				Bordered = false,
				DrawsBackground = false
			};
			_textFieldValue.EditingEnded += OnTextFieldEditingEnded;
			AddSubview(_textFieldValue);

			AutoresizesSubviews = false;
			TintColor = NSColor.Black;
			ShowValue();
			LayoutContent();
		}

		public event EventHandler ValueChanged;

		public int Value
		{
			get { return _value; }
			set {
				_value = value;
				ShowValue();
			}
		}

		/// <summary>
		/// The step of one click.
		/// </summary>
		public int StepperValue { get; set; }

		/// <summary>
		/// Symbol written before the amount.
		/// </summary>
		public string Currency
		{
			get { return _currency; }
			set {
				_currency = value ?? string.Empty;
				ShowValue();
			}
		}

		/// <summary>
		/// Colour of the buttons' titles and of the amount.
		/// </summary>
		public NSColor TintColor
		{
			get { return _tintColor; }
			set {
				_tintColor = value ?? NSColor.Black;
				_buttonDecrease.TextField.TextColor = _tintColor;
				_buttonIncrease.TextField.TextColor = _tintColor;
				_textFieldValue.TextColor = _tintColor;
			}
		}

		public NSTextField TextFieldValue
		{
			get { return _textFieldValue; }
		}

		public CAButton ButtonDecrease
		{
			get { return _buttonDecrease; }
		}

		public CAButton ButtonIncrease
		{
			get { return _buttonIncrease; }
		}

		private void ChangeValue(int newValue)
		{
			bool changed = newValue != _value;
			Value = newValue;
			if (!changed)
				return;
			var handler = ValueChanged;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Typed text keeps its digits and minus sign only, so "£12,500" reads 12500; text with no
		/// digits puts the shown amount back.
		/// </summary>
		private void OnTextFieldEditingEnded(object sender, EventArgs e)
		{
			var text = _textFieldValue.StringValue ?? string.Empty;
			var digits = new System.Text.StringBuilder();
			foreach (var c in text) {
				if (char.IsDigit(c) || (c == '-' && digits.Length == 0)) {
					digits.Append(c);
				}
			}
			int typed;
			if (int.TryParse(digits.ToString(), out typed)) {
				ChangeValue(typed);
			} else {
				ShowValue();
			}
		}

		private void ShowValue()
		{
			if (_textFieldValue == null)
				return;
			_textFieldValue.StringValue = ViewHelper.FormatPriceNoZeorSpace(_value, _currency);
		}

		public override void SetFrameSize(SizeF newSize)
		{
			base.SetFrameSize(newSize);
			LayoutContent();
		}

		public override void Layout()
		{
			base.Layout();
			LayoutContent();
		}

		private void LayoutContent()
		{
			if (_textFieldValue == null)
				return;
			var bounds = Bounds;
			_buttonDecrease.Frame = new RectangleF(0, 0, ButtonWidth, bounds.Height);
			_buttonIncrease.Frame = new RectangleF(Math.Max(ButtonWidth, bounds.Width - ButtonWidth), 0, ButtonWidth, bounds.Height);
			_textFieldValue.Frame = new RectangleF(ButtonWidth, 0, Math.Max(0, bounds.Width - 2 * ButtonWidth), bounds.Height);
		}
	}
}
