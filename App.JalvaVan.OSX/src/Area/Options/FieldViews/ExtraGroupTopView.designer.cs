using MonoMac.Foundation;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    partial class ExtraGroupTopView
    {
        [Outlet]
        CategoryAddNewView CategoryAddNewView { get; set; }

        [Outlet]
        CASwitchView SwitchViewIsDefault { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (SwitchViewIsDefault != null) {
                SwitchViewIsDefault.Dispose ();
                SwitchViewIsDefault = null;
            }
            if (CategoryAddNewView != null) {
                CategoryAddNewView.Dispose ();
                CategoryAddNewView = null;
            }
        }
    }
}
