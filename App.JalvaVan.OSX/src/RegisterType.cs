/*
 * Registers this assembly's types with the MonoMac Objective-C runtime once; later calls return
 * immediately.
 */
using System.Runtime.CompilerServices;

namespace App.JalvaVan.OSX
{
	public static class RegisterType
	{
		public static void Register()
		{
			if (_registered)
			{
				return;
			}
			_registered = true;
			MonoMac.ObjCRuntime.Runtime.RegisterAssembly(typeof(RegisterType).Assembly);
		}

		private static bool _registered = false;
	}
}
