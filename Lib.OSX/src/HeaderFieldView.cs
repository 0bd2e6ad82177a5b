/*
 * Adds only a parameterless constructor and a Create factory to BaseFieldView, with no behaviour
 * of its own.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.CoreLocation;

namespace Lib.OSX
{
	[Register("HeaderFieldView")]
	public class HeaderFieldView : BaseFieldView
	{
		public HeaderFieldView ()	: base()
		{
		}

		public static HeaderFieldView Create()
		{
			return new HeaderFieldView ();
		}
	}
}
