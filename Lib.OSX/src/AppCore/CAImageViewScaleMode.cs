/*
 * Declares four image scale modes with implicit values 0 to 3, in declared order.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;

namespace Lib.OSX.AppCore
{
	public enum CAImageViewScaleMode
	{
		Fill,
		AspectFill,
		AspectFit,
		Center,
	}
}
