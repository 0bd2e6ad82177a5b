/*
 * Date option row view that copies its view model into a label and a date picker and writes picker
 * edits back through the model. UpdateModelToView pushes the label, the value and the enabled
 * state. The change handler is attached only while the view is in a window. After each edit the
 * picker is reset to the model's stored value, so input the model did not keep is replaced on
 * screen.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.CodeDom.Compiler;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register ("DateOptionFieldView")]
    public partial class DateOptionFieldView : OptFieldView
    {
        public DateOptionFieldView () {
        }

        public override void UpdateModelToView ()
        {
            base.UpdateModelToView ();
            var viewModel = ViewModel;
            if (viewModel == null) {
                return;
            }
            TextFieldLabel.StringValue = viewModel.Label ?? string.Empty;
            // The unboxing cast throws if the model's Value is null or is not a DateTime.
            DatePicker.Value = (DateTime) viewModel.Value;
            DatePicker.Enabled = ViewModel.IsEnabled;
        }

        public override void ViewDidMoveToWindow ()
        {
            base.ViewDidMoveToWindow ();
            // Removing the handler first prevents a double subscription when the view moves
            // between windows, and it is re-added only while a window exists.
            DatePicker.OnChange -= OnDatePickerValueChanged;
            if (Window != null) {
                DatePicker.OnChange += OnDatePickerValueChanged;
            }
        }

        public void OnDatePickerValueChanged (object sender, EventArgs e) {
            if (ViewModel == null) {
                return;
            }
            if (Window != null) {
                // Resigning the first responder ends any editing in progress before the picker
                // value is read.
                Window.MakeFirstResponder (null);
            }
            ViewModel.SetInputValue (DatePicker.Value);
            DatePicker.Value = (DateTime) ViewModel.Value;
        }
    }
}
