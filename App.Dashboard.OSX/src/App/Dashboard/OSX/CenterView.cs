/*
 * Loads an embedded logo image and draws it inside a centered 350x350 frame, and also computes a
 * larger centered 450x450 frame that AppView reads while dragging to confine icons. Both frames
 * are fixed when the view is built with a rect, from the Bounds at that moment. addAppview
 * positions a new icon view before adding it as a subview.
 */
using System.Drawing;
using Lib.OSX;
using Lib.OSX.AppCore;
using App.Dashboard.Common;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.WebKit;
using System.IO;
using System.Reflection;


namespace App.Dashboard.OSX
{
	public class CenterView : NSView
	{
	
		#region Constructors
	
		/// <summary>
		/// Initializes a new instance of the <see cref="App.Dashboard.OSX.CenterView"/> class.
		/// </summary>
		public CenterView ()
		{
		}

			
		/// <summary>
		/// Initializes a new instance of the <see cref="App.Dashboard.OSX.CenterView"/> class.
		/// </summary>
		/// <param name="rect">Rect.</param>
		public CenterView (RectangleF rect) : base (rect)
		{
			Stream newImageStream = ResourceLoader.GetEmbeddedResourceStream (Assembly.GetExecutingAssembly (), 
			                   "Logo-and-circle-only.png");

			// The resource stream is read fully into NSData, and the NSImage is created from those
			// bytes.
			NSData imageData = NSData.FromStream (newImageStream);
			Image = new NSImage (imageData);
			var newImageSize = new SizeF (450.0f, 450.0f);

			var boundingFrame = Bounds;
			// The origin centers a 450x450 square in the bounds; for a 768-wide view, X = (768 -
			// 450) / 2 = 159.
			this.newImageFrame = new RectangleF (new PointF (
				                     ((boundingFrame.Width - newImageSize.Width) / 2), 
				                     ((boundingFrame.Height - newImageSize.Height) / 2)),
				new SizeF (newImageSize.Width, newImageSize.Height));
			var centerImageSize = new SizeF (350.0f, 350.0f);
			// This uses the same centering at 350x350; for a 768-wide view, X = (768 - 350) / 2 =
			// 209.
			this.centerImageFrame = new RectangleF (new PointF (
				((boundingFrame.Width - centerImageSize.Width) / 2), 
				((boundingFrame.Height - centerImageSize.Height) / 2)),
				new SizeF (centerImageSize.Width, centerImageSize.Height));

		}
		#endregion
		
		public NSImage Image;
		public RectangleF newImageFrame { get; set; }

		public RectangleF centerImageFrame { get; set; }

		public override void DrawRect (System.Drawing.RectangleF dirtyRect)
		{
			// A zero-size source rect tells AppKit to draw the whole image, scaled into
			// centerImageFrame.
			Image.DrawInRect (centerImageFrame, 
			             new RectangleF (new PointF (0, 0), new SizeF (0, 0)), 
			             NSCompositingOperation.SourceOver, 
			             1.0f);
		}

		public void addAppview (AppView appview)
		{
			var appViewFrame = appview.Frame;
			var appViewFrameSize = appViewFrame.Size;
			var containerBounds = this.Bounds; 
			// A frame origin of exactly (0,0) counts as "no position yet". Any other origin is
			// kept as given.
			if (appViewFrame.Location.X == 0) {
				if (appViewFrame.Location.Y == 0) {
					var posX = (containerBounds.Size.Width - appViewFrameSize.Width) / 2;
					// The icon is centered horizontally and vertically on the edge at
					// newImageFrame.Y + Height; for a 100x100 icon in a 768-wide view, X = 334.
					var posY = newImageFrame.Location.Y + newImageFrame.Size.Height - (appViewFrameSize.Height) / 2;
					var initialViewFrame = new RectangleF (new PointF (posX, posY),
						                       appViewFrameSize);
					appview.Frame = initialViewFrame;
				}

			}

			AddSubview (appview);
		}
	}
}
