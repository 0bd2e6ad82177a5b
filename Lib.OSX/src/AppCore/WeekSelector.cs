/*
 * Declares a delegate that takes the old and new page indices and returns a bool verdict on the
 * move.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;

namespace Lib.OSX.AppCore
{
	public delegate bool ShouldChangeToPageIndex (int oldIndex, int newIndex);
}
