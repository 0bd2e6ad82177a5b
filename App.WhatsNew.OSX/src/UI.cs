/*
 * Implements the WhatsNew user-interface contract on macOS, loading the application icon from
 * embedded resources and opening links through the system workspace.
 */
using AF.Common;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Resource = App.WhatsNew.OSX.Resources;

namespace App.WhatsNew.OSX
{
	public class UI
		: Common.IWhatsNewUserInterface
    {
		public UI ()
		{
        }

		#region IUserInterface implementation
        public IImage GetApplicationIcon (bool disabled)
        {
            // Chooses the unavailable icon when disabled is true, and loads it from the assembly
            // that contains UI.
            NSImage image = ImageLoaderManger.ResourceImageLoader.Load(disabled ? Resource.Images.DARHBOARD_SB_ICON_DISABLE : Resource.Images.DARHBOARD_SB_ICON, typeof(UI).Assembly);

            return new OSXImage(image);
        }

        /// <summary>
        /// Launches url with the configured UI browser
        /// </summary>
        /// <param name="url">Valid url to launch</param>
        public void LaunchBrowser(string url)
        {
            // The pool frees autoreleased Cocoa objects from the call when the block ends.
            using (var arool = new NSAutoreleasePool())
            {
                NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(url));
            }
        }
        #endregion
    }
}
