/*
 * Keeps horizontal scrolling but hands mostly vertical wheel motion to the next responder, so an
 * enclosing view scrolls instead.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace App.JalvaVan.OSX
{
	[Register("DisableVerticalScrollView")]
	public class DisableVerticalScrollView : NSScrollView
	{
		#region Constructors

		public DisableVerticalScrollView()
		{
		}
		// Called when created from unmanaged code
		public DisableVerticalScrollView (IntPtr ptr) : base(ptr)
		{
		}

		public override void ScrollWheel (NSEvent theEvent)
		{
			float scrollingDeltaX = theEvent.ScrollingDeltaX;
			float scrollingDeltaY = theEvent.ScrollingDeltaY;

			// Ties count as horizontal. dx 3, dy 2 scrolls here; dx 1, dy 4 is forwarded; dx 0, dy
			// 0.5 is dropped.
			if (Math.Abs (scrollingDeltaX) >= Math.Abs (scrollingDeltaY)) {
				base.ScrollWheel (theEvent);
			} else if(Math.Abs (scrollingDeltaY) > 1.0) {
				var responder = NextResponder;
				if (responder != null) {
					responder.ScrollWheel (theEvent);
				}
			}
		}

		#endregion

	}
}
