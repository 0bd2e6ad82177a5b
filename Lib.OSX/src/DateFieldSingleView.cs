using System;
using System.Drawing;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	/// <summary>
	/// A date picker without a title, built in code: OnChange fires when the user picks a date, not
	/// when Value is set from code.
	/// </summary>
	[Register("DateFieldSingleView")]
	public class DateFieldSingleView : NSView
	{
		private NSDatePicker _datePicker;
		private bool _ignoreViewEvents;

		public DateFieldSingleView()
		{
			Initialize();
		}

		public DateFieldSingleView(RectangleF frame) : base(frame)
		{
			Initialize();
		}

		public DateFieldSingleView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public DateFieldSingleView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		private void Initialize()
		{
			_datePicker = new NSDatePicker();
			_datePicker.Cell.DatePickerElements = NSDatePickerElementFlags.YearMonthDateDay;
			_datePicker.Frame = Bounds;
			_datePicker.AutoresizingMask = ViewHelper.FillResizeMask();
			_datePicker.Activated += OnDatePickerActivated;
			AddSubview(_datePicker);
		}

		public event EventHandler OnChange;

		public NSDatePicker DatePicker
		{
			get { return _datePicker; }
		}

		public DateTime Value
		{
			get { return (DateTime)_datePicker.DateValue; }
			set {
				_ignoreViewEvents = true;
				_datePicker.DateValue = value;
				_ignoreViewEvents = false;
			}
		}

		/// <summary>
		/// A disabled picker is faded, as in DateFieldView.
		/// </summary>
		public bool Enabled
		{
			get { return _datePicker.Enabled; }
			set {
				_datePicker.Enabled = value;
				_datePicker.AlphaValue = value ? 1f : 0.6f;
			}
		}

		private void OnDatePickerActivated(object sender, EventArgs e)
		{
			if (_ignoreViewEvents)
				return;
			var handler = OnChange;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}
	}
}
