using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
namespace App.JalvaVan.OSX
{
    partial class QuoteMenuModeAddItemCellView
    {
        [Outlet]
        CAButton ButtonAdd { get; set; }

        [Outlet]
        NSTextField TxtTitle { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (ButtonAdd != null) {
                ButtonAdd.Dispose ();
                ButtonAdd = null;
            }
            if (TxtTitle != null) {
                TxtTitle.Dispose ();
                TxtTitle = null;
            }
        }
    }
}
