/*
 * Supplies the macOS application icon from this assembly's embedded images and opens web addresses
 * through the system workspace.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace App.DalreVik.OSX
{
	public class UI : Common.IDalreVikUserInterface
	{
		#region Constructors

		public UI ()
		{
		}

		#endregion

		#region IUserInterface implementation

		public AF.Common.IImage GetApplicationIcon(bool disabled)
		{
			// The disabled flag picks the unavailable icon variant, looked up in the assembly that
			// contains UI.
			var image = Lib.OSX.ImageLoaderManger.ResourceImageLoader.Load(
				disabled ? Resources.Images.DARHBOARD_SB_ICON_DISABLE : Resources.Images.DARHBOARD_SB_ICON, 
				typeof(UI).Assembly);
			return new Lib.OSX.OSXImage (image);
		}

		public void LaunchBrowser(string url)
		{
			NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (url));
		}

		#endregion
	}
}
