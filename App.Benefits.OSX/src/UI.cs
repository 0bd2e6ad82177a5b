/*
 * Implements the two interface contracts for the macOS build: it loads the application icon from
 * resources embedded in this assembly, choosing the normal or unavailable image, and wraps it for
 * shared code. URLs are handed to the system's shared workspace.
 */
using System;
using App.Benefits.Common;
using AF.Common;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;

namespace App.Benefits.OSX
{
	public class UI : IBenefitsUserInterface, IUserInterface
	{
		//constructor
		public UI ()
		{
		}

		#region IBenefitsUserInterface implementation

		public IImage GetApplicationIcon (Boolean disabled)
		{
			// The disabled flag only selects which resource name is loaded from the assembly that
			// defines UI.
			NSImage image = ImageLoaderManger.ResourceImageLoader.Load (disabled ? Resources.Images.DARHBOARD_SB_ICON_DISABLE : Resources.Images.DARHBOARD_SB_ICON, typeof(UI).Assembly);
			return new OSXImage (image);
		}

		#endregion

		#region IUserInterface implementation

		public void LaunchBrowser (String url)
		{
			// The string goes to NSUrl without any checking here.
			MonoMac.AppKit.NSWorkspace.SharedWorkspace.OpenUrl (new MonoMac.Foundation.NSUrl (url));	
		}
		#endregion
			
	}

	//Resources 
	public class Resources
	{

		//Image resource constants
		public static class Images
		{
			public const string RESOURCE_PREFIX = "Benefits.OSX.Resources."; //prefix added to all image resources
			/// <summary>
			/// Each name already contains the full prefix.
			/// </summary>
			public const string DARHBOARD_SB_ICON = "Benefits.OSX.Resources.Benefits-256.png";
			public const string DARHBOARD_SB_ICON_DISABLE = "Benefits.OSX.Resources.Benefits-256-Unavailable.png";
		}
	}
}
