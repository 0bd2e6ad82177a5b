/*
 * Defines constant names for the embedded application icon images.
 */
namespace App.OnTrack.OSX
{
	public class Resources
	{
		public Resources ()
		{
		}

		public static class Images
		{
			/// <summary>
			/// Shared prefix joined to each image file name below to form its full resource name.
			/// </summary>
			public const string RESOURCE_PREFIX = "OnTrack.OSX.Resources.";
			public const string DARHBOARD_SB_ICON = RESOURCE_PREFIX + "OnTrack-256.png";
			public const string DARHBOARD_SB_ICON_DISABLE = RESOURCE_PREFIX + "OnTrack-256-Unavailable.png";

		}
	}
}
