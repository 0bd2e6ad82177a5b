/*
 * Supplies the Mac user interface: loads the enabled or disabled application icon from embedded
 * resources and opens URLs through the system workspace.
 */
using App.BookCall.Common;
using AF.Common;

namespace App.BookCall.OSX
{
	public class UI : IBookCallUserInterface
	{
		public UI ()
		{
		}

		public IImage GetApplicationIcon(bool disabled)
		{
			// Reads the image from this assembly's embedded resources, so the chosen name must
			// match an embedded file.
			var img = Lib.OSX.ImageLoaderManger.ResourceImageLoader.Load (
				disabled ? Resources.Images.DARHBOARD_SB_ICON_DISABLE : Resources.Images.DARHBOARD_SB_ICON, typeof(UI).Assembly);
			return new Lib.OSX.OSXImage (img);
		}

		public void LaunchBrowser (string url)
		{
			MonoMac.AppKit.NSWorkspace.SharedWorkspace.OpenUrl (new MonoMac.Foundation.NSUrl (url));
		}
	}
}
