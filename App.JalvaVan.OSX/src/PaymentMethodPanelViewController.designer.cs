using MonoMac.Foundation;
using MonoMac.AppKit;
namespace App.JalvaVan.OSX
{
    partial class PaymentMethodPanelViewController
    {
        [Outlet]
        NSTableView TableView { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (TableView != null) {
                TableView.Dispose ();
                TableView = null;
            }
        }
    }
}
