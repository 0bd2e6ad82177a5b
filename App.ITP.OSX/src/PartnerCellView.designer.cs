using MonoMac.Foundation;

namespace App.ITP.OSX
{
    partial class PartnerCellView
    {
        [Outlet]
        Lib.OSX.AppCore.CACocoaButton ButtonRight { get; set; }

        [Outlet]
        Lib.OSX.AppCore.CAImageView ImageViewCheck { get; set; }

        [Outlet]
        Lib.OSX.AppCore.CAImageView ImageViewIcon { get; set; }

        [Outlet]
        MonoMac.AppKit.NSTextField TxtTitle { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (ButtonRight != null) {
                ButtonRight.Dispose ();
                ButtonRight = null;
            }

            if (ImageViewCheck != null) {
                ImageViewCheck.Dispose ();
                ImageViewCheck = null;
            }

            if (ImageViewIcon != null) {
                ImageViewIcon.Dispose ();
                ImageViewIcon = null;
            }

            if (TxtTitle != null) {
                TxtTitle.Dispose ();
                TxtTitle = null;
            }
        }
    }
}
