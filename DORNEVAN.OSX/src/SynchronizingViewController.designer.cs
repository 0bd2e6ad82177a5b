using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace DORNEVAN.OSX
{
    [Register("SynchronizingViewController")]
    partial class SynchronizingViewController
    {
        [Outlet]
        AnimationImageView AnimationImageView { get; set; }

        [Outlet]
        NSButton ButtonAction1 { get; set; }

        [Outlet]
        NSButton ButtonAction2 { get; set; }

        [Outlet]
        NSButton ButtonAction3 { get; set; }

        [Outlet]
        NSButton ButtonKeepBoth { get; set; }

        [Outlet]
        CAImageView ImageViewOptionSync1 { get; set; }

        [Outlet]
        CAImageView ImageViewOptionSync2 { get; set; }

        [Outlet]
        NSTextField TextFieldSumaryOptionSync1 { get; set; }

        [Outlet]
        NSTextField TextFieldSumaryOptionSync2 { get; set; }

        [Outlet]
        NSView ViewHostOptions { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (AnimationImageView != null)
            {
                AnimationImageView.Dispose();
                AnimationImageView = null;
            }

            if (ButtonAction1 != null)
            {
                ButtonAction1.Dispose();
                ButtonAction1 = null;
            }

            if (ButtonAction2 != null)
            {
                ButtonAction2.Dispose();
                ButtonAction2 = null;
            }

            if (ButtonAction3 != null)
            {
                ButtonAction3.Dispose();
                ButtonAction3 = null;
            }

            if (ButtonKeepBoth != null)
            {
                ButtonKeepBoth.Dispose();
                ButtonKeepBoth = null;
            }

            if (ImageViewOptionSync1 != null)
            {
                ImageViewOptionSync1.Dispose();
                ImageViewOptionSync1 = null;
            }

            if (ImageViewOptionSync2 != null)
            {
                ImageViewOptionSync2.Dispose();
                ImageViewOptionSync2 = null;
            }

            if (TextFieldSumaryOptionSync1 != null)
            {
                TextFieldSumaryOptionSync1.Dispose();
                TextFieldSumaryOptionSync1 = null;
            }

            if (TextFieldSumaryOptionSync2 != null)
            {
                TextFieldSumaryOptionSync2.Dispose();
                TextFieldSumaryOptionSync2 = null;
            }

            if (ViewHostOptions != null)
            {
                ViewHostOptions.Dispose();
                ViewHostOptions = null;
            }
        }
    }
}
