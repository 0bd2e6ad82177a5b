/*
 * Provides the Mac side of the app's user interface: it loads the enabled or disabled dashboard
 * icon from this assembly's resources and opens addresses through the shared workspace.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace App.SSTW.OSX
{
	public class UI
		: App.SSTW.Common.ISSTWUserInterface
	{
		#region Constructors
		public UI()
		{
			
		}
		#endregion
		#region Public Methods
		public AF.Common.IImage GetApplicationIcon(bool disabled)
		{
			// Both names must match resources embedded in this assembly.
			NSImage app_icon = Lib.OSX.ImageLoaderManger.ResourceImageLoader.Load(disabled ? Resources.Images.DARHBOARD_SB_ICON_DISABLE : Resources.Images.DARHBOARD_SB_ICON, typeof(UI).Assembly);
			
			return new Lib.OSX.OSXImage(app_icon);
		}
		
		public void LaunchBrowser(string url)
		{
			// The shared workspace hands the address to the system's default handler for its
			// scheme, such as the default browser for web links.
			NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(url));
		}
		#endregion
	}
}
