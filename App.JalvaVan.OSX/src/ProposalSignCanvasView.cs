/*
 * Records freehand mouse strokes in one CGPath and draws them. Mouse down starts a new subpath at
 * the pointer, each drag adds a line to it and asks for a redraw, and DrawRect strokes the whole
 * path at width 4, so all strokes build up in the same path. ToImage captures what the view shows
 * as a bitmap scaled to a quarter of its width and height.
 */
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;
using System;
using System.Drawing;

namespace App.JalvaVan.OSX {
    [Register("ProposalSignCanvasView")]
    public class ProposalSignCanvasView : NSView {
        CGPath _path;

        public ProposalSignCanvasView() {
            Initialize();
        }

        public ProposalSignCanvasView(IntPtr ptr)
            : base(ptr) {
            Initialize();
        }

        void Initialize() {
            _path = new CGPath();
        }

        #region Events

        public override void MouseDown(NSEvent theEvent) {
            PointF locOnWindow = theEvent.LocationInWindow;
            // Passing null converts from window coordinates into this view's own coordinates.
            PointF p = this.ConvertPointFromView(locOnWindow, null);
            _path.MoveToPoint(p);
        }

        public override void MouseDragged(NSEvent theEvent) {
            PointF locOnWindow = theEvent.LocationInWindow;
            PointF p = this.ConvertPointFromView(locOnWindow, null);
            _path.AddLineToPoint(p);
            this.NeedsDisplay = true;
        }

        public override void MouseUp(NSEvent theEvent) {
            this.NeedsDisplay = true;
        }

        public override void DrawRect(RectangleF dirtyRect) {
            base.DrawRect(dirtyRect);
            CGContext _g = NSGraphicsContext.CurrentContext.GraphicsPort;
            _g.AddPath(_path);
            _g.SetLineWidth(4);
            _g.DrawPath(CGPathDrawingMode.Stroke);
        }

        public NSImage ToImage() {
            var bounds = this.Bounds;
            var rep = this.BitmapImageRepForCachingDisplayInRect(bounds);
            rep.Size = bounds.Size;
            this.CacheDisplay(bounds, rep);
            // Each side is scaled by 0.25, so a 400 by 200 view gives a 100 by 50 image.
            var size = new SizeF(bounds.Size.Width * 0.25f, bounds.Size.Height * 0.25f);
            var image = new NSImage(size);
            image.LockFocus();
            rep.DrawInRect(new RectangleF(PointF.Empty, size));
            image.UnlockFocus();
            return image;
        }
        #endregion
    }
}
