/*
 * Constant resource names for an available and an unavailable dashboard icon, both built on one
 * shared prefix.
 */
namespace App.SSTW.OSX
{
	public class Resources
	{
		public Resources()
		{
		}
		
		public static class Images
		{
			// Resource
			public const string RESOURCE_PREFIX= "SSTW.OSX.Resources.";
			// Dashboard Icon
			public const string DARHBOARD_SB_ICON = RESOURCE_PREFIX + "SSTW-256.png";
			/// <summary>
			/// Same image name as above, with an unavailable suffix.
			/// </summary>
			public const string DARHBOARD_SB_ICON_DISABLE = RESOURCE_PREFIX + "SSTW-256-Unavailable.png";
		}
	}
}
