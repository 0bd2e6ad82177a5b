/*
 * Picks a date in a panel laid over a window's content. ShowAsync loads and lays out the view,
 * starts the picker on the field's date and returns a pending task. Back and Commit both go
 * through Close, which removes the overlay and completes that task. Each pick is written to the
 * DateField as soon as it is made, and Commit writes the final value once more.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	/// <summary>
	/// A popup over a window's content for picking one date: the header's Back cancels and gives
	/// null, Commit gives the picked date, which is also written to the DateField. Built in code.
	/// </summary>
	public class DateSelectionPopupController : NSViewController
	{
		/// <summary>
		/// Fixed panel size. LayoutPanel centres the panel in the content and places the header,
		/// the description and the picker inside it from these numbers.
		/// </summary>
		const float PanelWidth = 420f;
		const float PanelHeight = 330f;
		const float HeaderHeight = 44f;

		private readonly NSColor _tintColor;
		private CABackgroundColorView _panel;
		private HeaderButtonsView _headerView;
		private NSTextField _textFieldDescription;
		private NSDatePicker _datePicker;
		private DateField _field;
		/// <summary>
		/// Holds the pending result; it is replaced only once the previous task has completed.
		/// </summary>
		private TaskCompletionSource<DateTime?> _tcs;
		private string _panelDescription;

		public DateSelectionPopupController() : this(CommonResources.Colors.ITP_APP_TINT)
		{
		}

		public DateSelectionPopupController(NSColor tintColor)
		{
			_tintColor = tintColor ?? CommonResources.Colors.ITP_APP_TINT;
		}

		public override void LoadView()
		{
			// A dimmed view across the whole content area, under the white panel.
			var view = new CAClearEventView { BackgroundColor = NSColor.FromDeviceWhite(0f, 0.3f) };

			_panel = new CABackgroundColorView { BackgroundColor = NSColor.White };
			view.AddSubview(_panel);

			_headerView = new HeaderButtonsView { BackgroundColor = _tintColor };
			// Title may have been set before the view was loaded; the Title setter reaches the
			// header only once the header exists.
			_headerView.Title = Title ?? string.Empty;
			_headerView.LeftHeaderButtonViewModels = new[] {
				new HeaderButtonViewModel(ButtonTypeEnum.Back, Cancel, true)
			};
			_headerView.RightHeaderButtonViewModels = new[] {
				new HeaderButtonViewModel(ButtonTypeEnum.Commit, Commit, true)
			};
			_panel.AddSubview(_headerView);

			_textFieldDescription = new NSLabel {
				Font = NSFont.SystemFontOfSize(13f),
				BackgroundColor = NSColor.Clear,
				StringValue = _panelDescription ?? string.Empty
			};
			_panel.AddSubview(_textFieldDescription);

			_datePicker = new NSDatePicker();
			_datePicker.Cell.DatePickerStyle = NSDatePickerStyle.ClockAndCalendar;
			_datePicker.Cell.DatePickerElements = NSDatePickerElementFlags.YearMonthDateDay;
			// Every pick in the calendar is written straight to the field, before either Commit or
			// Back.
			_datePicker.Activated += OnDatePickerActivated;
			_panel.AddSubview(_datePicker);

			View = view;
		}

		public override string Title
		{
			get { return base.Title; }
			set {
				base.Title = value;
				if (_headerView != null) {
					_headerView.Title = value ?? string.Empty;
				}
			}
		}

		/// <summary>
		/// Text shown under the header, e.g. what the date stands for.
		/// </summary>
		public string PanelDescription
		{
			get { return _panelDescription; }
			set {
				_panelDescription = value;
				if (_textFieldDescription != null) {
					_textFieldDescription.StringValue = value ?? string.Empty;
				}
			}
		}

		public HeaderButtonsView HeaderView
		{
			// Reading View makes the controller load its view, so these getters return the
			// controls created in LoadView.
			get { return View == null ? null : _headerView; }
		}

		public NSDatePicker DatePicker
		{
			get { return View == null ? null : _datePicker; }
		}

		public DateField Field
		{
			get { return _field; }
		}

		/// <summary>
		/// Shows the popup over the window's content, starting on the field's date (today when it
		/// has none), and completes when the user commits or goes back.
		/// </summary>
		public Task<DateTime?> ShowAsync(NSWindow window, DateField field)
		{
			var contentView = window.ContentView;
			var view = View;
			// This first read of View loads it, so the panel and the picker exist before
			// LayoutPanel runs and the date is set.
			view.Frame = contentView.Bounds;
			view.AutoresizingMask = ViewHelper.FillResizeMask();
			LayoutPanel();
			contentView.AddSubview(view);

			_field = field ?? new DateField();
			// A field without a date opens on the current date and time.
			_datePicker.DateValue = _field.DateTime ?? DateTime.Now;

			// A second ShowAsync while a task is still pending returns that same task.
			if (_tcs == null || _tcs.Task.IsCompleted) {
				_tcs = new TaskCompletionSource<DateTime?>();
			}
			return _tcs.Task;
		}

		private void OnDatePickerActivated(object sender, EventArgs e)
		{
			if (_field != null) {
				_field.DateTime = (DateTime)_datePicker.DateValue;
			}
		}

		private void Commit()
		{
			DateTime date = _datePicker.DateValue;
			if (_field != null) {
				_field.DateTime = date;
			}
			Close(date);
		}

		private void Cancel()
		{
			Close(null);
		}

		private void Close(DateTime? result)
		{
			View.RemoveFromSuperview();
			if (_tcs != null) {
				// TrySetResult ignores a second completion, so only the first Commit or Back
				// decides the result.
				_tcs.TrySetResult(result);
			}
		}

		private void LayoutPanel()
		{
			var bounds = View.Bounds;
			// Centred in the content: in a 1000 by 800 area the panel sits at (290, 235).
			_panel.Frame = new RectangleF((bounds.Width - PanelWidth) / 2f, (bounds.Height - PanelHeight) / 2f, PanelWidth, PanelHeight);
			// The header spans the panel width at y 286 (330 - 44). The description sits 40 points
			// lower at y 246. The picker fills from y 15 with a height of 221 (330 - 44 - 65).
			_headerView.Frame = new RectangleF(0, PanelHeight - HeaderHeight, PanelWidth, HeaderHeight);
			_textFieldDescription.Frame = new RectangleF(15f, PanelHeight - HeaderHeight - 40f, PanelWidth - 30f, 30f);
			_datePicker.Frame = new RectangleF(15f, 15f, PanelWidth - 30f, PanelHeight - HeaderHeight - 65f);
		}
	}
}
