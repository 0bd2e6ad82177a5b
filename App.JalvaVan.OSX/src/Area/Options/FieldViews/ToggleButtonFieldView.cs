/*
 * Shows a labelled on/off switch bound to a boolean option. A refresh sets the label, the switch
 * state with fireEvent false, the switch's default animation and whether it is enabled. The change
 * handler is attached only while the view is in a window. A user toggle clears the window's first
 * responder, passes the switch state to SetInputValue, then sets the switch back to the view
 * model's Value.
 */
using System;
using MonoMac.Foundation;
using Lib.OSX.AppCore;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

// ReSharper disable once CheckNamespace
namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register ("ToggleButtonFieldView")]
    public class ToggleButtonFieldView : OptFieldView {
        #region Constructors
        public ToggleButtonFieldView ()
        {
        }
        #endregion

        #region Properties
        public new ToggleButtonFieldViewModel ViewModel {
            get {
                return (ToggleButtonFieldViewModel)base.ViewModel;
            }
            set {
                base.ViewModel = value;
            }
        }
        #endregion
        #region Methods
        public override void ViewDidMoveToWindow ()
        {
            base.ViewDidMoveToWindow ();

            // Detaching before the conditional attach leaves at most one subscription however
            // often the view moves, and none once it has no window.
            SwitchViewValue.OnChanged -= OnSwitchViewOnChanged;
            if ( Window != null ) {
                SwitchViewValue.OnChanged += OnSwitchViewOnChanged;
            }
        }

        public override void UpdateModelToView ()
        {
            base.UpdateModelToView ();

            if ( ViewModel == null )
                return;

            TextFieldLabel.StringValue = ViewModel.Label ?? string.Empty;
            SwitchViewValue.SetOn (ViewModel.Value, ViewModel.Animated, fireEvent: false);
            SwitchViewValue.DefaultAnimated = ViewModel.Animated;
            SwitchViewValue.IsEnabled = ViewModel.IsEnabled;
        }

        private void OnSwitchViewOnChanged (object sender, EventArgs e)
        {
            if ( ViewModel == null )
                return;

            //	release our reference so that it resigns from our textboxes
            if ( Window != null ) {
                Window.MakeFirstResponder (null);
            }
            ViewModel.SetInputValue (SwitchViewValue.On);
            // Because the switch is resynced from Value, it shows what the view model kept, so if
            // SetInputValue alters the input the switch moves back. This call also passes
            // fireEvent false.
            SwitchViewValue.SetOn (ViewModel.Value, ViewModel.Animated, fireEvent: false);
        }
        #endregion

        #region Outlets
        [Outlet]
        CASwitchView SwitchViewValue { get; set; }

        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldLabel { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (TextFieldLabel != null) {
                TextFieldLabel.Dispose ();
                TextFieldLabel = null;
            }
            if (SwitchViewValue != null) {
                SwitchViewValue.Dispose ();
                SwitchViewValue = null;
            }
        }
        #endregion
    }
}
