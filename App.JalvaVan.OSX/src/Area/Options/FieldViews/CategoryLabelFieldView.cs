/*
 * Shows a read-only text label for an option field: each model-to-view refresh runs the base
 * refresh, then copies the view model's Label into the label outlet, with a null label shown as
 * empty text.
 */
using MonoMac.Foundation;

// ReSharper disable once CheckNamespace
namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register ("CategoryLabelFieldView")]
    public class CategoryLabelFieldView : OptFieldView
    {
        public CategoryLabelFieldView ()
        {
        }

        public override void UpdateModelToView ()
        {
            base.UpdateModelToView ();

            var vm = ViewModel;
            // Without a view model the label keeps whatever text it showed before.
            if (vm == null) {
                return;
            }
            TextFieldLabel.StringValue = vm.Label ?? string.Empty;
        }

        #region Outlets
        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldLabel { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (TextFieldLabel != null) {
                TextFieldLabel.Dispose ();
                TextFieldLabel = null;
            }
        }
        #endregion
    }
}
