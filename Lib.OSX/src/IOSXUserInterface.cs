/*
 * Declares showing and hiding an NSView as an overlay, each call passed that view.
 */
using MonoMac.AppKit;

namespace Lib.OSX
{
	public interface IOSXUserInterface
	{
		void ShowAsOverlay (NSView view);

		void HideOverlay (NSView view);
	}
}
