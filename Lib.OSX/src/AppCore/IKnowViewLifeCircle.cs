/*
 * Declares four callbacks, each passed the NSView concerned: moved to a window, size changed,
 * before layout and after layout.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Lib.OSX.AppCore
{
	public interface IKnowViewLifeCircle
	{
		void ViewDidMoveToWindow (NSView view);

		void ViewSizeChanged (NSView view);

		void ViewDidLayout (NSView view);

		void ViewWillLayout (NSView view);
	}
}
