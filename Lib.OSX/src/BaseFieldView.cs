/*
 * Displays one ViewModelField inside a nib-backed content view. Binding subscribes to the field's
 * PropertyChanged and IsValidChanged events and pushes its title, bottom-line flag and
 * document-button visibility into the outlets, while edits in the title text field are written
 * back to Field.Title. ViewDidMoveToWindow drives the lifecycle: entering a window subscribes view
 * events and rebinds the stored field, and leaving one detaches the handlers but keeps the field
 * so a later re-entry can rebind it. Subclasses extend the behaviour through OnBindField,
 * OnUnbindField, OnFieldPropertyChanged and SubscribeViewEvents. A control-command helper turns
 * Tab into a move to the next editable text field among the rows of the enclosing table.
 */
using System;
using System.ComponentModel;
using System.IO;
using Lib.OSX.AppCore;
using Lib.OSX.Utils;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Lib.OSX
{
	[Register("BaseFieldView")]
	public class BaseFieldView : CANibContentView
	{
		public BaseFieldView() { Initialize(); }
		public BaseFieldView(System.Drawing.RectangleF frame) : base(frame) { Initialize(); }
		public BaseFieldView(IntPtr handle) : base (handle) { Initialize (); }

		private void Initialize() 
		{
		}

		[Outlet]
		public CACocoaButton ButtonViewDocument { get; set; }

		[Outlet]
		public CABackgroundColorView ViewBottomLine { get; set; }

		[Outlet]
		public NSTextField TextFieldTitle { get; protected set; }

		/// <summary>
		/// The setter is private, so BindField, UnbindField and ViewDidMoveToWindow are what change
		/// it.
		/// </summary>
		public virtual ViewModelField Field { get; private set; }

	    public override void AwakeFromNib() 
		{
			base.AwakeFromNib();

			// The outlet may be left unconnected in the nib, so the image is set only when the
			// button exists; the image comes from an embedded resource of this assembly.
			if (ButtonViewDocument != null) {
				ButtonViewDocument.SetImageResource ("Lib.OSX.Resources.System-Builder-document@2x.png", GetType().Assembly);
			}
		}

		public override void ViewDidMoveToWindow()
		{
			base.ViewDidMoveToWindow ();

			// Events are subscribed only while the view is in a window; SubscribeViewEvents
			// removes before adding, so repeated calls never stack handlers.
			SubscribeViewEvents (Window != null);

			// UnbindField nulls Field, so the field is captured first. Off-window, the handlers
			// stay detached but the reference is restored, letting a later move into a window
			// rebind the same field.
			var field = Field;
			UnbindField ();
			if (Window != null && field != null) {
				BindField (field);
			} else {
				Field = field;
			}
		}

		protected virtual void SubscribeViewEvents (bool value)
		{
			if (TextFieldTitle != null) {
				TextFieldTitle.Changed -= OnTextFieldValueChanged;
				if (value) {
					TextFieldTitle.Changed += OnTextFieldValueChanged;
				}
			}
		}

		#region Binding Field

		public void BindField (ViewModelField field)
		{
			// Rebinding the field that is already bound is allowed; OnFieldPropertyChanged does
			// this. It unbinds first and then attaches again.
			UnbindField ();

			Field = field;
			if (Field != null) {
				Field.PropertyChanged -=  OnFieldPropertyChanged;
				Field.IsValidChanged -= OnFieldValidChanged;
				// SetViewTitle dereferences Field, so it runs only after Field is known to be
				// non-null.
				SetViewTitle ();

				Field.PropertyChanged +=  OnFieldPropertyChanged;
				Field.IsValidChanged += OnFieldValidChanged;
				if (ViewBottomLine != null) {
					ViewBottomLine.Hidden = Field.IsBottomLineHidden;
				}
				SetDocumentVisible (!string.IsNullOrWhiteSpace (Field.Document));
				// OnBindField runs last, so overrides see Field set and the base outlets already
				// updated.
				OnBindField ();
			}
		}

		protected virtual void OnBindField()
		{
		}

		private void UnbindField ()
		{
			if (Field == null)
				return;
			Field.PropertyChanged -= OnFieldPropertyChanged;
			Field.IsValidChanged -= OnFieldValidChanged;
			// OnUnbindField runs before Field is cleared, so overrides can still read the old
			// field to detach from it.
			OnUnbindField ();
			Field = null;
		}

		protected virtual void OnUnbindField()
		{
		}

		#endregion

		#region Document Button

		protected virtual void SetDocumentVisible(bool visible)
		{
			if (ButtonViewDocument != null) {
				ButtonViewDocument.Hidden = !visible;
			}
		}

		[Action ("ViewDocument:")]
		public void ViewDocument (NSObject sender) {
			// Document is treated as a file path. Any exception from copying or opening is
			// swallowed, so a missing or unreadable file silently does nothing.
			string file = Field == null ? null : Field.Document;
			if (!string.IsNullOrWhiteSpace(file)) {
				try {
					file = SaveToNewFile(file);
					if (!NSWorkspace.SharedWorkspace.OpenFile(file)) {
						AlertHelper.ShowMessage(string.Format("There is not application set to open document {0}", file), Window);
					}
				} catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Reads up to the first 30 bytes, asks MimeType.FileExtension for an extension and builds
		/// a sibling path with it. For example, "/docs/scan.dat" with extension "pdf" becomes
		/// "/docs/scan.pdf" and a copy is made there. If the new path matches the original ignoring
		/// case, the original is returned without copying.
		/// </summary>
		private string SaveToNewFile(string document)
		{
			string ext = null;
			using (var fs = File.OpenRead (document)) 
			{
				var buffer = new byte[30];
				// The return value of Read is not checked; for a file shorter than 30 bytes, the
				// rest of the buffer stays zero.
				fs.Read(buffer, 0, buffer.Length);
				ext = MimeType.FileExtension(buffer);
			}
			string withoutExt = Path.GetFileNameWithoutExtension (document);
			string newFile = string.Format ("{0}.{1}", withoutExt, ext);
			string path = Path.Combine(Path.GetDirectoryName (document), newFile);
			if (string.Equals (path, document, StringComparison.OrdinalIgnoreCase)) {
				return document;
			}
			// File.Copy without an overwrite flag throws if the target exists, so an older copy is
			// deleted first.
			if (File.Exists (path)) {
				File.Delete (path);
			}
			File.Copy (document, path);
			return path;
		}

		#endregion

		protected virtual void OnFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (Field == null)
				return;
			var propName = e.PropertyName;
			// A null property name conventionally means that all properties changed, so the whole
			// field is rebound. Names not listed below are ignored here and left to subclasses.
			if (propName == null) {
				BindField (Field);
				return;
			}
			switch (propName) {
			case ViewModelField.TitleProperty:
				SetViewTitle ();
				break;
			case ViewModelField.IsBottomLineHiddenProperty:
				if (ViewBottomLine != null) {
					ViewBottomLine.Hidden = Field.IsBottomLineHidden;
				}
				break;
			case ViewModelField.DocumentProperty:
				SetDocumentVisible (!string.IsNullOrWhiteSpace (Field.Document));
				break;
			}
		}

		protected virtual void OnFieldValidChanged(object sender, ValidChangedEventArgs e)
		{
		}

		protected virtual void SetViewTitle ()
		{
			if (TextFieldTitle != null) {
				// A null title is shown as an empty string. Field must be bound when this is
				// called.
				TextFieldTitle.StringValue = Field.Title ?? string.Empty;
			}
		}

		private void OnTextFieldValueChanged (object sender, EventArgs e)
		{
			if (TextFieldTitle != null) {
				// The Title setter ignores an unchanged value, so writing the same text back
				// raises no further PropertyChanged.
				Field.Title = TextFieldTitle.StringValue;
			}
		}

		#region handling Table row view events

		public override void Layout ()
		{
			if (ContentView != null) {
				// The content view is sized to fill the bounds before the base layout runs.
				ContentView.Frame = Bounds;
			}
			base.Layout();
		}

		/// <summary>
		/// The view is captured through a weak reference, so the command does not keep it alive;
		/// once the view is collected, the command returns false.
		/// </summary>
		protected NSControlCommand CreateTextFieldControlCommand(WeakReference<BaseFieldView> wThiz)
		{
			return new NSControlCommand(
				(control, textView, commandSelector) =>
				{
					BaseFieldView thiz = null;
					if (wThiz.TryGetTarget(out thiz))
					{
						return thiz.HandleControlCommand(control, textView, commandSelector);
					}
					return false;
				});
		}

		private bool HandleControlCommand(NSControl control, NSTextView textView, Selector commandSelector)
		{
			// Only the insertTab: selector is handled; every other command returns false.
			if (commandSelector.Name != "insertTab:")
				return false;
			return HandleOnTabPressed ();
		}

		/// <summary>
		/// Walks up to the nearest NSTableView, finds the bound field in its
		/// FieldsTableViewSource.Fields, then scans later rows for the first row view containing an
		/// enabled, editable text field. That field is focused with the caret at the start, and its
		/// row is scrolled into view. Row index is assumed equal to the index in Fields. For
		/// example, with the field at index 2, row 3 holding no text field and row 4 holding one,
		/// row 4 is focused. Returns false for the last field or when nothing qualifies.
		/// </summary>
		protected bool HandleOnTabPressed ()
		{
			if (Field == null || Window == null)
				return false;
			NSView view = this;
			NSTableView tableView = null;
			while (view != null && 
				(tableView = view.Superview as NSTableView) == null)
				view = view.Superview;
			
			if (tableView == null)
				return false;
			FieldsTableViewSource source = tableView.Source as FieldsTableViewSource;
			if (source == null || source.Fields == null)
				return false;
			ViewModelField[] fields = source.Fields;
			var field = Field;
			int idx = Array.IndexOf (fields, field);
			if (idx < 0)
				return false;
			idx ++;

			for (; idx < fields.Length; idx ++)
			{
				// With makeIfNecessary set to false, rows that are not loaded yield null;
				// FindEditableTextField returns null for them, so they are skipped.
				NSTableRowView tableRowView = tableView.GetRowView (idx, false);
				var textField = FindEditableTextField(tableRowView);
				if (textField != null)
				{
					Window.MakeFirstResponder (textField);
					var tempValue = textField.StringValue;
					if (string.IsNullOrWhiteSpace (tempValue))
					{
						// An empty field is temporarily given non-empty text while the selection
						// is set to position 0, and then its original value is restored.
						textField.StringValue = "ABC";
						textField.CurrentEditor.SelectedRange = new NSRange (0, 0);
						textField.StringValue = tempValue; //restore
					}
					else
					{
						try
						{
							textField.CurrentEditor.SelectedRange = new NSRange (0, 0);
						}
						catch (Exception ex)
						{
							Console.WriteLine (ex.Message);
						}
					}
					tableView.ScrollRowToVisible (idx);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Depth-first search. It returns the view itself if it is an enabled, editable
		/// NSTextField, otherwise the first such field among its subviews in order. A null view
		/// returns null.
		/// </summary>
		static NSTextField FindEditableTextField (NSView view)
		{
			var textField = view as NSTextField;
			if (view == null || (textField != null && textField.Editable && textField.Enabled)) 
				return view as NSTextField;
			
			foreach (var visitView in view.Subviews)
			{
				textField = FindEditableTextField (visitView);
				if (textField != null && textField.Editable && textField.Enabled)
					return textField;
			}
			return null;
		}

		#endregion
	}
}
