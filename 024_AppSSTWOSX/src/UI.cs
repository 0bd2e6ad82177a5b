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
			// Both names must match resources embedded in this assembly; they repeat the
			// DARHBOARD_SB_ICON constants in Resources.Images.
			NSImage app_icon = Lib.OSX.ImageLoaderManger.ResourceImageLoader.Load(disabled ? Resources.Images.RESOURCE_PREFIX + "SSTW-256-Unavailable.png" : Resources.Images.RESOURCE_PREFIX + "SSTW-256.png", typeof(UI).Assembly);
			
			return new Lib.OSX.OSXImage(app_icon);
		}
		
		public void LaunchBrowser(string url)
		{
			NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(url));
		}
		#endregion
	}
}
