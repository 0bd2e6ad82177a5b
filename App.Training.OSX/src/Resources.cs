/*
 * Defines string constants naming the training icon images, in normal and unavailable variants.
 */
namespace App.Training.OSX
{
	public class Resources
	{
		public Resources()
		{
		}

		public static class Images
		{
			/// <summary>
			/// Prepended to each file name to form the full resource name.
			/// </summary>
			public const string RESOURCE_PREFIX = "Training.OSX.Resources.";

			#region DARHBOARD_SB_ICON
			public const string DARHBOARD_SB_ICON = RESOURCE_PREFIX + "Training-256.png";
			public const string DARHBOARD_SB_ICON_DISABLE = RESOURCE_PREFIX + "Training-256-Unavailable.png";
			#endregion
		}
	}
}
