/*
 * Cell view that shows a field's value as text and writes edited text back when editing ends.
 * While the model is copied into the view a flag is set, so the resulting text change is not fed
 * back into the model.
 */
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using App.JalvaVan.OSX.Area.Options.FieldViews;
using Lib.OSX;
using Lib.OSX.AppCore;
using Lib.OSX.WeakSubscription;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;

namespace App.JalvaVan.OSX.Area.Options
{
	[Register("OptTextCellView")]
	public class OptTextCellView : OptFieldCellView
	{
		private bool _ignoreTextChanged;

		public OptTextCellView()
		{
			this.WantsLayer = true;
		}

		[Outlet]
		protected NSTextField TextField { get; set; }

		#region Override
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            // A weak handler, so the text field's event does not keep the cell alive.
            TextField.EditingEnded+=Weak.WeakHandler(new EventHandler(OnEditingEnded));
			ViewHelper.SetupTextField(TextField);
		}

		public override void UpdateModelToView()
		{
			base.UpdateModelToView();
			if (ViewModel == null)
			{
				return;
			}
			_ignoreTextChanged = true;
            ViewHelper.SetText(TextField,
				Convert.ToString(ViewModel.Value) ?? string.Empty);
			TextField.Editable = !ViewModel.IsReadOnly;
			_ignoreTextChanged = false;
			// Clears any invalid marking, since the text now matches the model.
			SetupViewValidState(TextField, true);
		}
		#endregion
		#region Text event
		protected virtual void OnEditingEnded(object sender, EventArgs e)
		{
			if(_ignoreTextChanged)
			{
				return;
			}
            var text = ViewHelper.GetText(TextField);
			SetTextToModel(text);
		}
		#endregion
		protected virtual void SetTextToModel(string text)
		{
			// The comparison is with the raw Value, so a non-string value never equals the text
			// and always goes on to validation.
			if (ViewModel == null || ViewModel.IsReadOnly || object.Equals(ViewModel.Value, text))
			{
				return;
			}
			// Invalid text is not stored; it only marks the field invalid, and the typed text
			// stays visible.
			if (ViewModel.Validate(text))
			{
				ViewModel.SetInputValue(text);
				SetupViewValidState(TextField, true);
			}
			else
			{
				SetupViewValidState(TextField, false);
			}
		}

		protected virtual void SetupViewValidState(NSView view, bool value)
		{
			ViewHelper.SetupValidState(view, value);
		}
	}
}
