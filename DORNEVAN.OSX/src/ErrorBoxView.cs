/*
 * Draws the error panel as a rounded rectangle with 10-point corner radii.
 */
using System;
using System.Drawing;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace DORNEVAN.OSX
{
	[Register ("ErrorBoxView")]
	public class ErrorBoxView : NSView
	{
		public ErrorBoxView (IntPtr handle) : base (handle)
		{
		}

		public override void DrawRect (RectangleF dirtyRect)
		{
			using (var fillColor = NSColor.FromDeviceWhite(1.0f, 0.2f))
			{
				// Fills with white at 20 percent opacity over whatever lies behind the view.
				fillColor.SetFill();
			}
			using (var path = NSBezierPath.FromRoundedRect(this.Bounds, 10f, 10f))
			{
				path.Fill();
			}
		}
	}
}
