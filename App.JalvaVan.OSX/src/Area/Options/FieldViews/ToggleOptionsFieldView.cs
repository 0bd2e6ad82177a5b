/*
 * Shows a label and a switch between two named options, where the switch on means the second
 * option is chosen. A refresh fills the label and both option captions, empty for null, and sets
 * the switch from SecondOptionChecked and IsEnabled. The switch's change handler is attached only
 * while the view is in a window. A toggle clears the window's first responder and writes the
 * switch state straight to SecondOptionChecked.
 */
using System;
using MonoMac.Foundation;
using Lib.OSX.AppCore;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

// ReSharper disable once CheckNamespace
namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("ToggleOptionsFieldView")]
    public class ToggleOptionsFieldView : OptFieldView
    {
        public ToggleOptionsFieldView()
        {
        }

        public new ToggleOptionsFieldViewModel ViewModel
        {
            get
            {
                return (ToggleOptionsFieldViewModel)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }

        public override void ViewDidMoveToWindow()
        {
            base.ViewDidMoveToWindow();
            // Removing before the conditional add keeps the handler attached at most once and
            // leaves it detached once the view has no window.
            SwitchViewOption.OnChanged -= OnSwitchViewOnChanged;
            if (Window != null)
            {
                SwitchViewOption.OnChanged += OnSwitchViewOnChanged;
            }
        }

        private void OnSwitchViewOnChanged(object send, EventArgs e)
        {
            if (Window != null)
            {
                //	release our reference so that it resigns from our textboxes
                Window.MakeFirstResponder(null);
            }
            // The state is assigned directly rather than through an input method, and the switch
            // is not resynced from the view model afterwards.
            ViewModel.SecondOptionChecked = SwitchViewOption.On;
        }

        public override void UpdateModelToView()
        {
            base.UpdateModelToView();

            if (ViewModel == null)
            {
                return;
            }

            TextFieldLabel.StringValue = ViewModel.Label ?? string.Empty;
            TextFieldOption1.StringValue = ViewModel.FirstOption ?? string.Empty;
            TextFieldOption2.StringValue = ViewModel.SecondOption ?? string.Empty;
            SwitchViewOption.On = ViewModel.SecondOptionChecked;
            SwitchViewOption.IsEnabled = ViewModel.IsEnabled;
        }

        [Outlet]
        CASwitchView SwitchViewOption { get; set; }

        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldLabel { get; set; }

        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldOption1 { get; set; }

        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldOption2 { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (TextFieldLabel != null)
            {
                TextFieldLabel.Dispose();
                TextFieldLabel = null;
            }
            if (TextFieldOption1 != null)
            {
                TextFieldOption1.Dispose();
                TextFieldOption1 = null;
            }
            if (TextFieldOption2 != null)
            {
                TextFieldOption2.Dispose();
                TextFieldOption2 = null;
            }
            if (SwitchViewOption != null)
            {
                SwitchViewOption.Dispose();
                SwitchViewOption = null;
            }
        }
    }
}
