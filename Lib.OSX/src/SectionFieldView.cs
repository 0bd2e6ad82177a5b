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
	[Register("SectionFieldView")]
	public class SectionFieldView : BaseFieldView
	{
		public SectionFieldView () : base()
		{
		}

		public static SectionFieldView Create()
		{
			return new SectionFieldView ();
		}
	}
}
