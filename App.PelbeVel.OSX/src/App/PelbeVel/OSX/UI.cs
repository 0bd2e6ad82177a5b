/*
 * Implements the macOS user interface contracts by loading the application icon from images
 * embedded in this assembly and opening URLs through the system workspace.
 */
using App.PelbeVel.Common;

using AF.Common;

using static Lib.OSX.ImageLoaderManger;
using Lib.OSX;

using MonoMac.AppKit;
using MonoMac.Foundation;

namespace App.PelbeVel.OSX
{
    public class UI : IPelbeVelUserInterface, IUserInterface
    {
        public UI()
        {
        }

        public IImage GetApplicationIcon(bool disabled)
        {
            // The disabled flag chooses between two embedded resource names from Resources.Images;
            // the loaded image is wrapped for the shared IImage contract.
            NSImage image = ResourceImageLoader.Load(disabled ? global::PelbeVel.OSX.Resources.Images.DARHBOARD_SB_ICON_DISABLE : global::PelbeVel.OSX.Resources.Images.DARHBOARD_SB_ICON, typeof(UI).Assembly);
            return new OSXImage(image);
        }

        #region IUserInterface implementation
        public void LaunchBrowser(string url)
        {
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(url));
        }
        #endregion
    }
}
