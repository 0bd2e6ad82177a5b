/*
 * Registers the executing assembly with the Objective-C runtime once; the static flag makes later
 * calls return immediately without registering again.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.Common;
using System.Runtime.Versioning;
using Lib.OSX;

namespace App.RP.OSX
{
	public static class RegisterType
	{
		static bool _registered = false;

		public static void Register()
		{
			if (_registered)
			{
				return;
			}
			_registered = true;
			MonoMac.ObjCRuntime.Runtime.RegisterAssembly (System.Reflection.Assembly.GetExecutingAssembly ());
		}
	}
}
