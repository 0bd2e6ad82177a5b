/*
 * Shows an option's label and value as read-only text, with the value turned into a string by
 * Convert.ToString.
 */
using System;
using MonoMac.Foundation;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

// ReSharper disable once CheckNamespace
namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register ("ReadOnlyFieldView")]
    public class ReadOnlyFieldView : OptFieldView {
        public ReadOnlyFieldView ()
        {
        }

        public new ReadOnlyFieldViewModel ViewModel {
            get {
                return (ReadOnlyFieldViewModel)base.ViewModel;
            }

            set {
                base.ViewModel = value;
            }
        }

        /// <summary>
        /// This override does not call the base UpdateModelToView, unlike the other field views
        /// here, so that base step is skipped for this view.
        /// </summary>
        public override void UpdateModelToView ()
        {
            var vm = ViewModel;
            if (vm == null) {
                return;
            }

            TextFieldLabel.StringValue = vm.Label ?? string.Empty;
            // Convert.ToString gives an empty string for a null Value, so no null check is needed
            // here.
            TextFieldValue.StringValue = Convert.ToString (vm.Value);
        }

        #region Outlets
        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldLabel { get; set; }

        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldValue { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (TextFieldLabel != null) {
                TextFieldLabel.Dispose ();
                TextFieldLabel = null;
            }
            if (TextFieldValue != null) {
                TextFieldValue.Dispose ();
                TextFieldValue = null;
            }
        }
        #endregion
    }
}
