/*
 * Shows a combobox field's value as editable text with a dropdown list of its options, and writes
 * text back to the field as a value. AwakeFromNib builds a CAComboboxManager over the nib's text
 * field, popup panel and table. It gives the manager a nested data source that holds the option
 * texts and reaches back into the view through a weak reference. UpdateFieldToView pushes the
 * field into the manager with _ignoreViewEvents raised. Row selection and ended editing convert
 * the text with TextToValueFunc into Field.Value. Binding needs the manager and source that
 * AwakeFromNib creates.
 */
using System;
using System.Linq;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using System.ComponentModel;
using Lib.OSX.WeakSubscription;

namespace Lib.OSX
{
	[Register("ComboboxFieldView")]
	public class ComboboxFieldView : BaseFieldView
	{
		CAComboboxManager _comboboxManager;
		ComboboxDataSource _comboboSource;
		/// <summary>
		/// While true, OnComboboxRowSelected and OnComboboxTextChanged return at once, so callbacks
		/// arriving while UpdateFieldToView rewrites the manager don't write back into the field.
		/// </summary>
		bool _ignoreViewEvents;

		public ComboboxFieldView () : base()
		{
		}

		public static ComboboxFieldView Create()
		{
			return new ComboboxFieldView ();
		}

		protected override void LoadContentView()
		{
			base.LoadContentView ();
			this.WantsLayer = true;
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// The manager takes over the text field, panel and table outlets, which AppKit has
			// connected by the time AwakeFromNib runs.
			_comboboxManager = new CAComboboxManager (this.TextFieldValue, PanelPopup, TableView);
			_comboboxManager.Source = _comboboSource = new ComboboxDataSource (this);
			_comboboxManager.TextField.EditingEnded += Weak.WeakHandler (new EventHandler (TextField_EditingEnded));
			// Key commands typed in the text field go to the base class's command handler, which
			// holds this view only through a weak reference.
			_comboboxManager.DoCommandBySelector = CreateTextFieldControlCommand (new WeakReference<BaseFieldView> (this));
			ButtonShowPopup.SetImageResource ("Lib.OSX.Resources.ic_combobox_dropdown.png", this.GetType ().Assembly);
		}

		public override void ViewDidMoveToWindow ()
		{
			base.ViewDidMoveToWindow ();
			_comboboxManager.TextFieldDidMovedToWindow ();
		}

		void TextField_EditingEnded (object sender, EventArgs e)
		{
			// Ended editing before a field is bound is ignored; otherwise the typed text becomes
			// the field's value and the required marker is refreshed.
			if (Field == null)
				return;

			UpdateViewToField ();
			// The marker stays hidden unless the field is required and ValidInput(false) fails.
			this.RequiredView.Hidden = !Field.IsRequired || Field.ValidInput (false);
		}

		/// <summary>
		/// Narrows the base Field to ComboboxField; binding another field type makes this cast
		/// throw.
		/// </summary>
		public new ComboboxField Field {
			get{ return (ComboboxField)base.Field;}
		}

		[Action ("ShowDropdown:")]
		void ShowDropdown (NSObject sender)
		{
			_comboboxManager.Toggle ();
		}

		protected override void OnBindField ()
		{
			base.OnBindField ();

			// Pushes placeholder, options and current text into the controls, then resets the text
			// field to its valid look.
			UpdateFieldToView ();
			ViewHelper.SetupValidState (TextFieldValue, true);
		}

		private void UpdateFieldToView ()
		{
			_ignoreViewEvents = true;

			if (Field == null)
				return;

			// Change place holder
			if (this.Field.IsRequired) {
				TextFieldValue.Cell.PlaceholderString = "Required Field";
			} else {
				TextFieldValue.Cell.PlaceholderString = string.Empty;
			}

			// Update table source
			_comboboSource.SetData (Field.ValueOptions, Field.ValueToTextFunc);
			// The value is shown through the same ValueToTextFunc that built the option texts, so
			// a selected option's text matches its row; a null result shows as empty text.
			_comboboxManager.Text = Field.ValueToTextFunc.Invoke (Field.Value) ?? string.Empty;
			// Reassigning the source and reloading makes the table show the list SetData just
			// replaced.
			_comboboxManager.Source = _comboboSource;
			_comboboxManager.ReloadData ();

			_ignoreViewEvents = false;
			this.RequiredView.Hidden = !Field.IsRequired || Field.ValidInput (false);
		}

		private void UpdateViewToField ()
		{
			// Whatever TextToValueFunc returns for the current text is stored, including for text
			// that matches no option.
			Field.Value = Field.TextToValueFunc.Invoke (_comboboxManager.Text);
		}

		protected override void OnFieldPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnFieldPropertyChanged (sender, e);
			// Any property change re-pushes the whole field into the view, not only the property
			// that changed.
			UpdateFieldToView ();
		}

		protected override void OnFieldValidChanged (object sender, ValidChangedEventArgs e)
		{
			base.OnFieldValidChanged (sender, e);
			// Valid input hides the required marker and restores the normal look; invalid input
			// shows the marker and marks the text field.
			RequiredView.Hidden = e.IsValid;
			SetupValidState (e.IsValid);
		}

		void OnComboboxRowSelected ()
		{
			if (_ignoreViewEvents)
				return;
			UpdateViewToField ();
			ViewHelper.SetupValidState (TextFieldValue, true);
		}

		private void OnComboboxTextChanged ()
		{
			if (_ignoreViewEvents)
				return;

			// Filtering happens only while the popup is open; the next opening restores the full
			// list through PopupWillShow.
			if (_comboboxManager.IsPopupShowing) {
				_comboboSource.Filter (_comboboxManager.Text);
				_comboboxManager.ReloadData ();             
			}
		}

		private void SetupValidState (bool isValid)
		{
			ViewHelper.SetupValidState (TextFieldValue, isValid);
		}

		[Outlet]
		CACocoaButton ButtonShowPopup { get; set; }

		[Outlet]
		NSPanel PanelPopup { get; set; }

		[Outlet]
		NSView RequiredView { get; set; }

		[Outlet]
		CATableView TableView { get; set; }

		[Outlet]
		NSTextField TextFieldValue { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (ButtonShowPopup != null) {
				ButtonShowPopup.Dispose ();
				ButtonShowPopup = null;
			}

			if (PanelPopup != null) {
				PanelPopup.Dispose ();
				PanelPopup = null;
			}

			if (RequiredView != null) {
				RequiredView.Dispose ();
				RequiredView = null;
			}

			if (TableView != null) {
				TableView.Dispose ();
				TableView = null;
			}

			if (TextFieldValue != null) {
				TextFieldValue.Dispose ();
				TextFieldValue = null;
			}
		}

		/// <summary>
		/// Serves the option texts to the manager's table and forwards selection and text changes
		/// to the view; the weak reference does not keep the view alive.
		/// </summary>
		class ComboboxDataSource : ICAComboboxDataSource
		{
			object[] _values;
			/// <summary>
			/// Holds the text of every value in the same order as _values; _textValues is the
			/// subset currently shown, equal to this array until Filter runs.
			/// </summary>
			string[] _originTextValues;
			string[] _textValues;
			WeakReference _weakComboboxFieldView;

			public ComboboxDataSource (ComboboxFieldView combobox)
			{
				_weakComboboxFieldView = new WeakReference (combobox);
				// Starts with empty arrays, so the row count is zero until the view supplies
				// options.
				SetData (null, null);
			}

			public void SetData (object[] values, Func<object,string> valueToText)
			{
				// A null value list becomes empty and a null converter falls back to
				// Convert.ToString, so values {1, 2} with no converter give texts "1" and "2".
				_values = values ?? new object[]{ };
				valueToText = valueToText ?? ((obj) => Convert.ToString (obj));
				_originTextValues = _values.Select (valueToText).ToArray ();
				// Replacing the data also drops any earlier filter.
				_textValues = _originTextValues;
			}

			public void Filter (string text)
			{
				// Case-insensitive substring match against the full list: "ap" keeps "Apple" and
				// "Grape" but drops "Pear", and deleting letters widens the list again.
				text = text.ToLower ();
				_textValues = _originTextValues.Where (x => x.ToLower ().Contains (text)).ToArray ();
			}

			#region ICAComboboxDataSource implementation

			public int GetRowCount (CAComboboxManager manager)
			{
				return _textValues.Length;
			}

			public string GetText (CAComboboxManager manager, int row)
			{
				// Rows index the filtered texts, so after filtering row 0 is the first match, not
				// the first value.
				return _textValues [row];
			}

			public void RowSelected (CAComboboxManager manager, string text, int row)
			{
				var comboboxFieldView = (ComboboxFieldView)_weakComboboxFieldView.Target;
				if (comboboxFieldView != null)
					comboboxFieldView.OnComboboxRowSelected ();
			}

			public void Changed (CAComboboxManager manager)
			{
				var comboboxFieldView = (ComboboxFieldView)_weakComboboxFieldView.Target;
				if (comboboxFieldView != null)
					comboboxFieldView.OnComboboxTextChanged ();
			}

			public int GetRow (CAComboboxManager manager, string text)
			{
				// Exact, case-sensitive lookup among the shown rows; -1 when the text is absent,
				// including when the current filter has removed it.
				return Array.IndexOf (_textValues, text);
			}

			public void PopupWillShow (CAComboboxManager manager)
			{
				// Each opening starts unfiltered, undoing the last Filter.
				_textValues = _originTextValues;
			}

			public void PopupDidHidden (CAComboboxManager manager)
			{

			}
			#endregion

		}
	}
}
