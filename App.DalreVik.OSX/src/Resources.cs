/*
 * Defines constant names for the application icon images embedded as resources.
 */
namespace App.DalreVik.OSX
{
	public class Resources
	{
		public Resources ()
		{
		}

		public static class Images
		{
			/// <summary>
			/// Prepended to each image file name below to form its full resource name.
			/// </summary>
			public const string RESOURCE_PREFIX = "DalreVik.OSX.Resources.";

			public const string DARHBOARD_SB_ICON = RESOURCE_PREFIX + "DalreVik-256.png";
			public const string DARHBOARD_SB_ICON_DISABLE = RESOURCE_PREFIX + "DalreVik-256-Unavailable.png";
		}
	}
}
