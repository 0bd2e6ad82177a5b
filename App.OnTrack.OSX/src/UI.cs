/*
 * Provides the macOS user-interface services: loading the application icon from this assembly's
 * embedded resources and opening URLs through the shared workspace.
 */
using AF.Common;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using App.OnTrack.Common;


namespace App.OnTrack.OSX
{
	public class UI : IOnTrackUserInterface, IUserInterface
	{
		public UI ()
		{

		}
		public IImage GetApplicationIcon (bool disabled)
		{
			// The disabled flag selects the unavailable icon variant, and the lookup is given the
			// assembly that contains UI.
			var icon = ImageLoaderManger.ResourceImageLoader.Load (disabled ? Resources.Images.DARHBOARD_SB_ICON_DISABLE : Resources.Images.DARHBOARD_SB_ICON, typeof(UI).Assembly);
			return new OSXImage (icon);
		}

		public void LaunchBrowser (string url)
		{
			NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (url));
		}
	}
}
