/*
 * Holds the type-registration hook that UI.Start calls before showing any window.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace App.ITP.OSX
{
	internal static class RegisterType
	{
		#region Static Methods

		public static void Register()
		{

		}

		#endregion
	}
}
