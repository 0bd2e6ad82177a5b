namespace App.BookCall.OSX
{
	/// <summary>
	/// Resources defined as a part of the assembly.
	/// </summary>
	public class Resources
	{
		public static class Images
		{
			/// <summary>
			/// Manifest names are this prefix plus the file name, e.g.
			/// BookCall.OSX.Resources.BookCall-256.png; keep in step with the files.
			/// </summary>
			public const string RESOURCE_PREFIX = "BookCall.OSX.Resources.";

			public const string DARHBOARD_SB_ICON = RESOURCE_PREFIX + "BookCall-256.png";
			public const string DARHBOARD_SB_ICON_DISABLE = RESOURCE_PREFIX + "BookCall-256-Unavailable.png";
		}


	}
}
