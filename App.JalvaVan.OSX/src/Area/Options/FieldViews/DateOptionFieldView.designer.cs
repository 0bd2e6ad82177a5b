using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    partial class DateOptionFieldView
    {
        [Outlet]
        DateFieldSingleView DatePicker { get; set; }

        [Outlet]
        NSTextField TextFieldLabel { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (DatePicker != null) {
                DatePicker.Dispose ();
                DatePicker = null;
            }
            if (TextFieldLabel != null) {
                TextFieldLabel.Dispose ();
                TextFieldLabel = null;
            }
        }
    }
}
