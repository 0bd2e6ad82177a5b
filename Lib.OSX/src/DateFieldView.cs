/*
 * Shows a DateField in an inline date picker plus a calendar popover, and writes picked dates back
 * to the field. OnBindField copies the field's date into the inline picker with _ignoreViewEvents
 * raised, so OnDataPickerChanged skips any change arriving meanwhile. It enables the picker and
 * button only for the Enabled format. The popover is built on first use and reused; a date chosen
 * there goes to the inline picker and the field, then the popover closes. ViewDidMoveToWindow
 * detaches that handler when the view leaves a window and reattaches it when it joins one.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.CoreLocation;
using MonoMac.CoreGraphics;
using Lib.OSX.AppCore;
using MonoMac.Dispatch;
using System.Reflection;
using MonoMac.CoreAnimation;

namespace Lib.OSX
{
	[Register("DateFieldView")]
	public class DateFieldView : BaseFieldView
	{
		bool _ignoreViewEvents;
		NSPopover _popup;
		DatePickerViewController _datePickerViewController;

		#region Constructors

		public DateFieldView () : base ()
		{
		}

		public static DateFieldView Create ()
		{
			return new DateFieldView ();
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			ButtonShowPopup.SetImageResource ("Lib.OSX.Resources.ic_calendar.png", this.GetType ().Assembly);
		}

		protected override void OnBindField ()
		{
			base.OnBindField ();

			var dateTime = ((DateField)Field).DateTime;
			// A field with no date leaves the picker showing whatever it held before.
			if (dateTime.HasValue) {
				_ignoreViewEvents = true;
				DatePicker.DateValue = dateTime.HasValue ? (NSDate)dateTime.Value : null;
				_ignoreViewEvents = false;
			}

			DatePicker.Enabled = Field.Format == ViewModelField.FieldFormat.Enabled;
			ButtonShowPopup.Enabled = Field.Format == ViewModelField.FieldFormat.Enabled;
			// A disabled picker is dimmed to 60% opacity.
			DatePicker.AlphaValue = DatePicker.Enabled ? 1f : 0.6f;
		}

		//
		// The Action for DatePicker
		//
		[Action ("OnDataPickerChanged:")]
		void OnDataPickerChanged (NSObject sender)
		{
			// Skips changes made during binding and changes before any field is bound.
			if (_ignoreViewEvents || Field == null)
				return;

			UpdateFieldDate ();
		}

		private void UpdateFieldDate ()
		{
			((DateField)Field).DateTime = (DateTime)DatePicker.DateValue;
		}

		[Action ("ShowPopupCalendar:")]
		void ShowPopupCalendar (NSObject sender)
		{
			// Built once: the controller's view is the picker itself, so the popover takes the
			// picker's fitted size.
			if (_popup == null) {
				
				_datePickerViewController = new DatePickerViewController ();
				_popup = new NSPopover ();
				_popup.ContentViewController = _datePickerViewController;
				_popup.ContentSize = _popup.ContentViewController.View.Bounds.Size;
				// Transient behaviour lets the popover close when the user interacts outside it.
				_popup.Behavior = NSPopoverBehavior.Transient;
			}

			// Removing the handler before adding it keeps repeated openings from attaching it more
			// than once; the popover picker starts from the inline picker's date.
			_datePickerViewController.DatePicker.ValidateProposedDateValue -= OnPopupDatePickerValidateProposedDateValue;
			_datePickerViewController.DatePicker.DateValue = DatePicker.DateValue;
			_datePickerViewController.DatePicker.ValidateProposedDateValue += OnPopupDatePickerValidateProposedDateValue;
			_popup.Show (DatePicker.Bounds, DatePicker, NSRectEdge.MinYEdge);
		}

		public override void ViewDidMoveToWindow ()
		{
			base.ViewDidMoveToWindow ();
			// Applies only once the popover exists; the handler is removed and re-added only while
			// the view has a window, so a view out of a window stops receiving popover picks.
			if (_datePickerViewController != null) {
				_datePickerViewController.DatePicker.ValidateProposedDateValue -= OnPopupDatePickerValidateProposedDateValue;
				if (Window != null)  {
					_datePickerViewController.DatePicker.ValidateProposedDateValue += OnPopupDatePickerValidateProposedDateValue;
				}
			}
		}

		void OnPopupDatePickerValidateProposedDateValue (object sender, NSDatePickerValidatorEventArgs e)
		{
			// The proposed date goes into the inline picker, and UpdateFieldDate reads it from
			// there into the field; the popover then closes after this single pick.
			DatePicker.DateValue = e.ProposedDateValue;
			UpdateFieldDate ();

			if (_popup != null) {
				_popup.Close ();
			}
		}

		[Outlet]
		CACocoaButton ButtonShowPopup { get; set; }

		[Outlet]
		NSDatePicker DatePicker { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (ButtonShowPopup != null) {
				ButtonShowPopup.Dispose ();
				ButtonShowPopup = null;
			}

			if (DatePicker != null) {
				DatePicker.Dispose ();
				DatePicker = null;
			}
		}

		/// <summary>
		/// The constructor loads the view at once; the view is a clock-and-calendar picker showing
		/// year, month and day, sized to fit.
		/// </summary>
		class DatePickerViewController : NSViewController
		{
			public DatePickerViewController ()
			{
				this.LoadView ();
			}

			#region DatePicker
			public NSDatePicker DatePicker {
				get;
				private set;
			}
			#endregion

			public override void LoadView ()
			{
				DatePicker = new NSDatePicker ();
				DatePicker.Cell.DatePickerStyle = NSDatePickerStyle.ClockAndCalendar;
				DatePicker.Cell.DatePickerElements = NSDatePickerElementFlags.YearMonthDateDay;
				DatePicker.SizeToFit ();
				View = DatePicker;
			}					
		}
	}
}
