/*
 * Holds the embedded resource names of the application icon images that UI loads.
 */
namespace PelbeVel.OSX
{
	public class Resources
	{
		public Resources()
		{
		}

		public static class Images
		{
			/// <summary>
			/// Each image constant is this prefix plus a file name.
			/// </summary>
			public const string RESOURCE_PREFIX = "PelbeVel.OSX.Resources.";
			public const string DARHBOARD_SB_ICON = RESOURCE_PREFIX + "System-Builder-256.png";
			public const string DARHBOARD_SB_ICON_DISABLE = RESOURCE_PREFIX + "System-Builder-Unavailable-256.png";
		}
	}
}
