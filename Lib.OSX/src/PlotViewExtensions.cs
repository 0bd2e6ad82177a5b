/*
 * Renders an OxyPlot model off screen for use as an NSImage. GenerateImage sizes a System.Drawing
 * bitmap from the plot view's frame and has the model update and draw itself through
 * BitmapRenderContext. It then encodes the bitmap as PNG. The render context turns OxyPlot's
 * drawing calls into Graphics calls and keeps one saved Graphics state per pushed clip, so clips
 * nest and unwind in order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using OxyPlot;
using OxyPlot.XamMac;
using LineJoin = OxyPlot.LineJoin;

namespace Lib.OSX
{
    public static class PlotViewExtensions
    {
        /// <summary>
        /// Draws the view's plot model at the size of its frame into a PNG image; null without a model.
        /// </summary>
        public static NSImage GenerateImage(this PlotView plotView)
        {
            PlotModel model = plotView.Model;
            // Fractional frame sizes round up: a 300.2 by 199.6 frame gives a 301 by 200 bitmap.
            int width = (int)Math.Ceiling(plotView.Frame.Width);
            int height = (int)Math.Ceiling(plotView.Frame.Height);
            if (model == null || width <= 0 || height <= 0)
            {
                return null;
            }

            using (Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (MemoryStream stream = new MemoryStream())
            {
                // An invisible model background would leave the ARGB bitmap transparent, so white
                // is painted instead.
                graphics.Clear(model.Background.IsVisible() ? ToColor(model.Background) : Color.White);
                IPlotModel plotModel = model;
                // Update(true) makes the model re-read its data and recompute its axes before
                // Render draws it into the whole bitmap.
                plotModel.Update(true);
                plotModel.Render(new BitmapRenderContext(graphics), new OxyRect(0, 0, width, height));
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // The PNG bytes are read out before the using blocks dispose the stream, the
                // graphics and the bitmap.
                return new NSImage(NSData.FromArray(stream.ToArray()));
            }
        }

        internal static Color ToColor(OxyColor color)
        {
            // OxyColor and System.Drawing Color both use 8-bit channels, so each channel maps
            // unchanged.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Draws OxyPlot's lines, polygons and text with System.Drawing, one unit being one pixel.
        /// </summary>
        class BitmapRenderContext : RenderContextBase
        {
            readonly Graphics _graphics;
            /// <summary>
            /// One saved Graphics state per PushClip, restored by the matching PopClip.
            /// </summary>
            readonly Stack<GraphicsState> _clips = new Stack<GraphicsState>();

            public BitmapRenderContext(Graphics graphics)
            {
                _graphics = graphics;
                _graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                _graphics.PageUnit = GraphicsUnit.Pixel;
                RendersToScreen = false;
            }

            public override int ClipCount
            {
                get { return _clips.Count; }
            }

            public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
            {
                // Fewer than two points, an invisible stroke or a non-positive thickness draws
                // nothing.
                if (points.Count < 2 || !stroke.IsVisible() || thickness <= 0)
                {
                    return;
                }

                // The smoothing mode is set on every call because the Graphics keeps it between
                // calls; the base class decides it from the edge mode and the points.
                _graphics.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
                using (Pen pen = CreatePen(stroke, thickness, dashArray, lineJoin))
                {
                    _graphics.DrawLines(pen, ToPoints(points));
                }
            }

            public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
            {
                if (points.Count < 2)
                {
                    return;
                }

                PointF[] pts = ToPoints(points);
                _graphics.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
                // The fill is drawn first and the outline after it, so the outline stays on top.
                if (fill.IsVisible())
                {
                    using (Brush brush = new SolidBrush(ToColor(fill)))
                    {
                        _graphics.FillPolygon(brush, pts);
                    }
                }

                if (stroke.IsVisible() && thickness > 0)
                {
                    using (Pen pen = CreatePen(stroke, thickness, dashArray, lineJoin))
                    {
                        _graphics.DrawPolygon(pen, pts);
                    }
                }
            }

            public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
            {
                if (string.IsNullOrEmpty(text) || !fill.IsVisible())
                {
                    return;
                }

                using (Font font = CreateFont(fontFamily, fontSize, fontWeight))
                using (Brush brush = new SolidBrush(ToColor(fill)))
                {
                    // Measured with GenericTypographic, the same format used for drawing and in
                    // MeasureText, so layout and drawing agree on size.
                    SizeF size = _graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                    if (maxSize.HasValue)
                    {
                        // A maximum size can only shrink the box, never grow it.
                        size = new SizeF(Math.Min(size.Width, (float)maxSize.Value.Width), Math.Min(size.Height, (float)maxSize.Value.Height));
                    }

                    // The offsets move the box so the anchor p lands on the chosen edge or centre:
                    // a 40 by 12 text centred both ways gets dx = -20 and dy = -6.
                    float dx = halign == HorizontalAlignment.Center ? -size.Width / 2 : halign == HorizontalAlignment.Right ? -size.Width : 0;
                    float dy = valign == VerticalAlignment.Middle ? -size.Height / 2 : valign == VerticalAlignment.Bottom ? -size.Height : 0;

                    GraphicsState state = _graphics.Save();
                    // Moving the origin to p first makes the rotation, in degrees, turn the text
                    // about its anchor point.
                    _graphics.TranslateTransform((float)p.X, (float)p.Y);
                    if (Math.Abs(rotate) > double.Epsilon)
                    {
                        _graphics.RotateTransform((float)rotate);
                    }
                    _graphics.DrawString(text, font, brush, new RectangleF(dx, dy, size.Width + 1, size.Height + 1), StringFormat.GenericTypographic);
                    // Restoring the saved state undoes the translation and rotation for later
                    // drawing calls.
                    _graphics.Restore(state);
                }
            }

            public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
            {
                if (string.IsNullOrEmpty(text))
                {
                    // Empty text measures as zero size without creating a font.
                    return OxySize.Empty;
                }

                using (Font font = CreateFont(fontFamily, fontSize, fontWeight))
                {
                    SizeF size = _graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                    return new OxySize(size.Width, size.Height);
                }
            }

            public override void PushClip(OxyRect clippingRectangle)
            {
                _clips.Push(_graphics.Save());
                // Intersect keeps a nested clip inside its parent's clip; the state saved just
                // before is what PopClip returns to.
                _graphics.SetClip(new RectangleF((float)clippingRectangle.Left, (float)clippingRectangle.Top, (float)clippingRectangle.Width, (float)clippingRectangle.Height), CombineMode.Intersect);
            }

            public override void PopClip()
            {
                // Pushes and pops must pair: a PopClip with no clip pushed throws, because the
                // stack is empty.
                _graphics.Restore(_clips.Pop());
            }

            static Pen CreatePen(OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
            {
                Pen pen = new Pen(ToColor(stroke), (float)thickness);
                if (dashArray != null && dashArray.Length > 0)
                {
                    // Dash lengths below 0.1 are raised to 0.1.
                    pen.DashPattern = dashArray.Select(x => (float)Math.Max(x, 0.1)).ToArray();
                }
                // Round and Bevel map directly; every other join becomes Miter.
                pen.LineJoin = lineJoin == LineJoin.Round ? System.Drawing.Drawing2D.LineJoin.Round
                    : lineJoin == LineJoin.Bevel ? System.Drawing.Drawing2D.LineJoin.Bevel
                    : System.Drawing.Drawing2D.LineJoin.Miter;
                return pen;
            }

            static Font CreateFont(string fontFamily, double fontSize, double fontWeight)
            {
                // Weights from FontWeights.Bold upwards are drawn bold and anything lighter
                // regular; sizes are in pixels, with a minimum of 1.
                FontStyle style = fontWeight >= FontWeights.Bold ? FontStyle.Bold : FontStyle.Regular;
                // An unknown family falls back to the machine's default sans-serif font.
                return new Font(string.IsNullOrEmpty(fontFamily) ? FontFamily.GenericSansSerif.Name : fontFamily, (float)Math.Max(fontSize, 1), style, GraphicsUnit.Pixel);
            }

            static PointF[] ToPoints(IList<ScreenPoint> points)
            {
                // OxyPlot's double coordinates are narrowed to float for System.Drawing.
                return points.Select(x => new PointF((float)x.X, (float)x.Y)).ToArray();
            }
        }
    }
}
