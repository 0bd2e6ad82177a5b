/*
 * Implements the training user interface on macOS, loading the icon from this assembly's resources
 * and opening URLs via the shared workspace.
 */
using AF.Common;
using App.Training.Common;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace App.Training.OSX
{
	public class UI : ITrainingUserInterface
	{
		public UI ()
		{
		}

		public IImage GetApplicationIcon (bool disabled)
		{
			// A false flag picks the normal icon; true picks the unavailable one.
			NSImage image = ImageLoaderManger.ResourceImageLoader.Load (!disabled ? Resources.Images.DARHBOARD_SB_ICON : Resources.Images.DARHBOARD_SB_ICON_DISABLE, typeof(UI).Assembly);
			return new OSXImage (image);
		}

		public void LaunchBrowser (string url)
		{
			NSUrl bodyUrl = new NSUrl (url);

			NSWorkspace.SharedWorkspace.OpenUrl (bodyUrl);

		}
	}
}
