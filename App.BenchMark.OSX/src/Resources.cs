/*
 * Holds the resource names of the two dashboard icon images, each built by putting a shared prefix
 * before the file name.
 */
namespace App.BenchMark.OSX{
	public class Resources{
		public Resources(){
		}
		public static class Images {
			public const string RESOURCE_PREFIX = "BenchMark.OSX." + "Resources.";
			public const string DARHBOARD_SB_ICON = RESOURCE_PREFIX + "Benchmark-256.png";
			public const string DARHBOARD_SB_ICON_DISABLE = RESOURCE_PREFIX + "Benchmark-256-Unavailable.png";
		}
	}
}
