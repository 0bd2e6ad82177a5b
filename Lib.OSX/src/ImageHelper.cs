/*
 * Holds image helpers: one redraws an image at a given height keeping its aspect ratio, and one
 * writes an image to a file as PNG.
 */
using System;
using MonoMac.AppKit;
using System.Drawing;
using MonoMac.Foundation;

namespace Lib.OSX
{
	public static class ImageHelper{

		public static NSImage CreateImageScaledFullHeight (NSImage src, float height)
		{
			var imageSize = src.Size;
			// Example: a 200×100 image scaled to height 50 becomes 100×50.
			imageSize.Width = height / imageSize.Height * imageSize.Width;
			imageSize.Height = height;

			var ret = new NSImage (imageSize);
			ret.LockFocus ();
			try {
				src.Draw (new RectangleF (PointF.Empty, ret.Size), new RectangleF (PointF.Empty, src.Size), NSCompositingOperation.SourceOver, 1);
			} finally {
				ret.UnlockFocus ();
			}
			return ret;
		}

		public static void SaveToFile(NSImage image, string file)
		{
			// The first representation must be a bitmap, otherwise the cast throws. A save error
			// is rethrown with its localized description.
			var bitmapImageRep = (NSBitmapImageRep)image.Representations () [0];

			using (var imgData = bitmapImageRep.RepresentationUsingTypeProperties (NSBitmapImageFileType.Png))
			{
				NSError error;
				imgData.Save (file, false, out error);
				if (error != null) {
					throw new Exception (error.LocalizedDescription);
				}
			}
		}
	}
}
