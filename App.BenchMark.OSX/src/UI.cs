/*
 * Gives the macOS side of the benchmark user interface: it picks and wraps the application icon,
 * and it opens URLs through the system workspace.
 */
using App.BenchMark.Common;
using AF.Common;
using MonoMac.Foundation;
using MonoMac.AppKit;
using static Lib.OSX.ImageLoaderManger;
using Lib.OSX;
namespace App.BenchMark.OSX
{
	public class UI:IBenchMarkUserInterface, IUserInterface
	{
		public UI (){
		}
		#region IBenchMarkUserInterface implementation
		public IImage GetApplicationIcon (bool disabled)
		{
			// The disabled flag picks the unavailable icon, and the name is loaded from the
			// assembly that holds this class.
			NSImage icon = ResourceImageLoader.Load (disabled?Resources.Images.DARHBOARD_SB_ICON_DISABLE:Resources.Images.DARHBOARD_SB_ICON, typeof(UI).Assembly);
			return new OSXImage (icon);
		}
		#endregion

		#region IUserInterface implementation
		public void LaunchBrowser (string url)
		{
			NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (url));
		}

		#endregion

	}
}
