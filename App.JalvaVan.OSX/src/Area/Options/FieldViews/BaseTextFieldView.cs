/*
 * Base for option fields that show a label and one editable text value from nib outlets.
 * UpdateModelToView pushes the view model's label, value and read-only flag into the text fields.
 * When editing ends, the view model validates the entered text, which is then either stored or
 * shown as invalid. The editing-ended handler is attached only while the view is in a window.
 */
using Lib.OSX.AppCore;
using MonoMac.Foundation;
using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("BaseTextFieldView")]
    public class BaseTextFieldView : OptFieldView
    {
        public BaseTextFieldView()
        {
            // Assigning Layer before WantsLayer makes the view host this layer, rather than having
            // AppKit create one.
            Layer = new MonoMac.CoreAnimation.CALayer();
            WantsLayer = true;
        }

        [Outlet]
        protected MonoMac.AppKit.NSTextField TextFieldLabel { get; set; }

        [Outlet]
        protected MonoMac.AppKit.NSTextField TextFieldValue { get; set; }

        protected void ReleaseDesignerOutlets() {
            if(TextFieldLabel != null) {
                TextFieldLabel.Dispose();
                TextFieldLabel = null;
            }
            if (TextFieldValue != null) {
                TextFieldValue.Dispose();
                TextFieldValue = null;
            }
        }

        public override void AwakeFromNib() {
            base.AwakeFromNib();
            ViewHelper.SetupTextField(TextFieldValue);
        }

        public override void ViewDidMoveToWindow() {
            base.ViewDidMoveToWindow();
            // Detaching first and then attaching only inside a window keeps at most one
            // subscription, and drops it when the view leaves its window.
            TextFieldValue.EditingEnded -= OnEditingEnded;
            if(Window != null) {
                TextFieldValue.EditingEnded += OnEditingEnded;
                ViewHelper.SetupValidState(TextFieldValue, true);
            }
        }

        void OnEditingEnded(object sender, EventArgs e) {
            if(ViewModel == null) {
                return;
            }
            string text = ViewHelper.GetText(TextFieldValue);
            SetTextToViewModel(text);
        }

        public override void UpdateModelToView() {
            base.UpdateModelToView();
            if (ViewModel == null) {
                return;
            }
            // Clears any invalid marking left by an earlier rejected entry before the model's
            // value is shown.
            ViewHelper.SetupValidState(TextFieldValue, true);
            TextFieldLabel.StringValue = ViewModel.Label ?? string.Empty;
            // Value is shown through Convert.ToString, so a null value becomes an empty string.
            ViewHelper.SetText(TextFieldValue, Convert.ToString(ViewModel.Value));
            TextFieldValue.Editable = !ViewModel.IsReadOnly;
            TextFieldValue.Selectable = !ViewModel.IsReadOnly;
        }

        /// <summary>
        /// Virtual so that subclasses can change how text reaches the view model; rejected text
        /// leaves the view model unchanged and only marks the field invalid.
        /// </summary>
        protected virtual void SetTextToViewModel(string text) {
            var vm = ViewModel;
            if(vm == null) {
                return;
            }

            if(vm.Validate(text)) {
                vm.SetInputValue(text);

                ViewHelper.SetupValidState(TextFieldValue, true);
            }
            else {
                ViewHelper.SetupValidState(TextFieldValue, false);
            }
        }

    }
}
