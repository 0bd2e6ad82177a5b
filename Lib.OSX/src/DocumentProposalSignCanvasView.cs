/*
 * A freehand drawing surface. Mouse down starts a new subpath at the cursor, dragging adds line
 * segments and asks for a redraw, and DrawRect strokes the whole accumulated path at width 4.
 * ToImage renders the view into a bitmap and draws it at a quarter of its size. ClearImage
 * replaces the path with an empty one.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;

namespace Lib.OSX
{
    [Register("DocumentProposalSignCanvasView")]
    public class DocumentProposalSignCanvasView : NSView
    {
        private CGPath _path;

        public DocumentProposalSignCanvasView() {
            Initialize();
        }

        public DocumentProposalSignCanvasView(IntPtr ptr)
            : base(ptr) {
            Initialize();
        }

        void Initialize() {
            _path = new CGPath();
        }

        public override void MouseDown(NSEvent theEvent) {
            var mousePoint = theEvent.LocationInWindow;
            // Passing null converts the point from window coordinates into this view's own
            // coordinates.
            var convertedPoint = ConvertPointFromView(mousePoint, null);
            _path.MoveToPoint(convertedPoint);
        }

        public override void MouseDragged(NSEvent theEvent) {
            var mousePoint = theEvent.LocationInWindow;
            var convertedPoint = ConvertPointFromView(mousePoint, null);
            _path.AddLineToPoint(convertedPoint);
            NeedsDisplay = true;
        }

        public override void MouseUp(NSEvent theEvent) {
            NeedsDisplay = true;
        }

        public override void DrawRect(RectangleF dirtyRect) {
            base.DrawRect(dirtyRect);
            CGContext _context = NSGraphicsContext.CurrentContext.GraphicsPort;
            _context.AddPath(_path);
            _context.SetLineWidth(4);
            _context.DrawPath(CGPathDrawingMode.Stroke);
        }

        public NSImage ToImage() {
            var bounds = Bounds;
            var source = BitmapImageRepForCachingDisplayInRect(bounds);
            source.Size = bounds.Size;
            CacheDisplay(bounds, source);
            // Example: bounds of 400×200 give a 100×50 image.
            var newSize = new SizeF(bounds.Size.Width * 0.25f, bounds.Size.Height * 0.25f);

            var image = new NSImage(newSize);
            image.LockFocus();
            source.DrawInRect(new RectangleF(PointF.Empty, newSize));
            image.UnlockFocus();
            return image;
        }

        public void ClearImage() {
            // An empty path is left alone, which avoids a pointless redraw.
            if (!_path.IsEmpty) {
                _path.Dispose();
                _path = new CGPath();
                NeedsDisplay = true;
            }
        }
    }
}
