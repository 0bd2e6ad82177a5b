/*
 * Edits an EntryField's text in a single-line box and marks required or invalid input. Binding
 * copies placeholder, text, enabled state and title styling from the field. SubscribeViewEvents
 * hooks the box's editing-ended event, whose handler writes the text to the field and
 * re-validates. Validity changes from the field show or hide the required marker and tint either
 * the marker view or the box. _ignoreTextFieldValueChanged is raised while the view sets the box's
 * text itself, so OnTextChanged skips events arriving meanwhile.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.CoreLocation;
using MonoMac.CoreGraphics;
using Lib.OSX.AppCore;
using Lib.OSX.WeakSubscription;

namespace Lib.OSX
{
	[Register("EntryFieldView")]
	public class EntryFieldView : BaseFieldView
	{
		bool _ignoreTextFieldValueChanged;

		public EntryFieldView () : base()
		{
		}

		public static EntryFieldView Create()
		{
			return new EntryFieldView ();
		}

		protected override void LoadContentView ()
		{
			this.WantsLayer = true;
			base.LoadContentView ();
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			TextFieldEditor.WantsLayer = true;
			TextFieldEditor.Cell.UsesSingleLineMode = true;
			ViewHelper.SetupTextField (TextFieldEditor);
			// Key commands typed in the box go to the base class's command handler, which holds
			// this view only through a weak reference.
			TextFieldEditor.DoCommandBySelector = CreateTextFieldControlCommand (new WeakReference<BaseFieldView>(this));
		}

		protected override void OnBindField ()
		{
			base.OnBindField ();

			if (this.Field.IsRequired) {
				TextFieldEditor.Cell.PlaceholderString = "Required Field";
			} else {
				TextFieldEditor.Cell.PlaceholderString = string.Empty;
			}
			SetTextForTextField (Field.Value);
			Field.ValidInput (true);
			// Editable only when the field is enabled and its format is Enabled; either alone
			// turns editing off.
			TextFieldEditor.Enabled = Field.Enabled && Field.Format == ViewModelField.FieldFormat.Enabled;
			// Bold and regular titles both use the 15-point system font.
			TextFieldTitle.Font = Field.Bold ? NSFont.BoldSystemFontOfSize (15f) : NSFont.SystemFontOfSize (15f);
			if (Field.TitleTextColor != null) {
				TextFieldTitle.TextColor = Field.TitleTextColor;
			}
			SetupValidState (true);
		}

		protected override void SubscribeViewEvents (bool value)
		{
			base.SubscribeViewEvents (value);
			// Removing first means repeated calls with true attach one handler, and a call with
			// false leaves none.
			TextFieldEditor.EditingEnded -=  OnTextChanged;
			if (value) {
				TextFieldEditor.EditingEnded += OnTextChanged;
			}
		}

		/// <summary>
		/// Whenever user changes the value of text field editor, update field's value
		/// </summary>
		void OnTextChanged (object sender, EventArgs e)
		{
			if (Field == null)
				return;
			if (_ignoreTextFieldValueChanged)
				return;
			var value = GetTextFromTextField ();
			// The text read from the box is written back into it with the ignore flag raised, so
			// any editing event that raises is skipped, before the field gets the value.
			SetTextForTextField (value);
			Field.Value = value;
			Field.ValidInput (true);
			SetupValidState (true);
		}

		protected override void OnFieldValidChanged (object sender, ValidChangedEventArgs e)
		{
			base.OnFieldValidChanged (sender, e);
			// Valid input hides the required marker; invalid input shows it.
			this.RequiredView.Hidden = e.IsValid;
			SetupValidState (e.IsValid);
		}

		public new EntryField Field {
			get{ return (EntryField)base.Field;}
		}
	
		private void SetTextForTextField (string value)
		{
			_ignoreTextFieldValueChanged = true;
			ViewHelper.SetText (TextFieldEditor, value);
			_ignoreTextFieldValueChanged = false;
		}

		private string GetTextFromTextField ()
		{
			return ViewHelper.GetText (TextFieldEditor);
		}

		private void SetupValidState (bool isValid)
		{
			// Both controls are reset to valid first; when invalid, a required field marks the
			// marker view, while an optional one marks the text box.
			ViewHelper.SetupValidState (ViewRequiredValidate, true);
			ViewHelper.SetupValidState (TextFieldEditor, true);
			if (isValid)
				return;
			if (Field != null && Field.IsRequired) {
				ViewHelper.SetupValidState (ViewRequiredValidate, false);
			} else {
				ViewHelper.SetupValidState (TextFieldEditor, false);
			}
		}

		[Outlet]
		CABackgroundColorView RequiredView { get; set; }

		[Outlet]
		CATextField TextFieldEditor { get; set; }

		[Outlet]
		NSView ViewRequiredValidate { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (RequiredView != null) {
				RequiredView.Dispose ();
				RequiredView = null;
			}

			if (TextFieldEditor != null) {
				TextFieldEditor.Dispose ();
				TextFieldEditor = null;
			}

			if (ViewRequiredValidate != null) {
				ViewRequiredValidate.Dispose ();
				ViewRequiredValidate = null;
			}
		}
	}
}
