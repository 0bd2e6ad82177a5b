/*
 * Draws Image inside the bounds reduced by Insets, placed according to ScaleMode. Center draws the
 * image at its natural size and centred, AspectFit scales it to fit wholly inside, and AspectFill
 * scales it to cover the area and clips the excess. Setting the image, scale mode or insets
 * invalidates the whole bounds. SetImageResource loads an image asynchronously and drops the
 * result when a newer key was requested while it loaded.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
    [Register("CAImageView")]
    public class CAImageView : CAView
    {
        #region .ctor

        public CAImageView()
        {
        }

        public CAImageView(IntPtr handle) : base(handle)
        {
        }

        public CAImageView(NSCoder coder) : base(coder)
        {
        }
        #endregion

        #region files

        private CAImageViewScaleMode _scaleMode;
        private NSImage _image;
        private string _lastKey;
        private NSEdgeInsets _insets;

        #endregion

        #region properties

        public CAImageViewScaleMode ScaleMode
        {
            get
            {
                return _scaleMode;
            }
            set
            {
                _scaleMode = value;
                SetNeedsDisplayInRect(Bounds);
            }
        }

        public NSImage Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
                SetNeedsDisplayInRect(Bounds);
            }
        }
        #endregion

        #region methods

        #region draw

        public override void DrawRect(RectangleF dirtyRect)
        {
            // Nothing is drawn when there is no image.
            if (Image == null)
            {
                return;
            }

            SizeF imageSize = Image.Size;
            // Source rectangle covering the whole image.
            var imageBouds = new RectangleF(PointF.Empty, imageSize);

            var bounds = Bounds;
            bounds.X += _insets.Left;
            bounds.Width = bounds.Width - _insets.Left - _insets.Right;
            bounds.Y += _insets.Bottom;
            bounds.Height = bounds.Height - _insets.Bottom - _insets.Top;

            var scaleMode = ScaleMode;
            var renderRect = RenderRectForRect(bounds, imageSize, scaleMode);

            var context = NSGraphicsContext.CurrentContext.GraphicsPort;
            // Only the scaled modes clip; AspectFill produces a rectangle larger than the inset
            // bounds, and the clip is the inset bounds, so the drawing stays within them.
            if (scaleMode != CAImageViewScaleMode.Center)
            {
                // SaveState and RestoreState are paired under the same condition, so the clip does
                // not outlive this draw.
                context.SaveState();
                context.ClipToRect(bounds);
            }

            // The whole image is drawn into the render rectangle; in Center mode that is the image's
            // natural size centred on the inset bounds.
            Image.DrawInRect(renderRect, imageBouds, NSCompositingOperation.SourceOver, 1f);
            if (scaleMode != CAImageViewScaleMode.Center)
            {
                context.RestoreState();
            }
        }

        private RectangleF RenderRectForRect(RectangleF bounds, SizeF imageSize, CAImageViewScaleMode scaleMode)
        {
            if (scaleMode == CAImageViewScaleMode.Center)
            {
                // Example: bounds (0, 0, 100, 50) and a 40x20 image give (30, 15, 40, 20). An
                // image larger than the bounds gets negative offsets, and in this mode it is not
                // clipped.
                return new RectangleF(bounds.X + (bounds.Width - imageSize.Width) / 2f, bounds.Y + (bounds.Height - imageSize.Height) / 2f, imageSize.Width, imageSize.Height);
            }

            // Scale factors that would make the image's width or its height match the inset
            // bounds.
            float widthRatio = bounds.Width / imageSize.Width;
            float heightRatio = bounds.Height / imageSize.Height;

            float ratio;
            switch (scaleMode)
            {
                // Example: bounds 100x50 and a 40x40 image give ratios 2.5 and 1.25. Fill takes
                // 2.5, giving 100x100 at (0, -25), which the clip trims; Fit takes 1.25, giving
                // 50x50 at (25, 0).
                case CAImageViewScaleMode.AspectFill:
                    ratio = Math.Max(widthRatio, heightRatio);
                    break;
                case CAImageViewScaleMode.AspectFit:
                    ratio = Math.Min(widthRatio, heightRatio);
                    break;
                default:
                    // Any scale mode other than the three handled here throws while drawing.
                    throw new NotSupportedException("ScaleMode not support");
            }

            var renderSize = new SizeF(imageSize.Width * ratio, imageSize.Height * ratio);

            // Centre of the inset bounds; the scaled rectangle is centred on it.
            var x = bounds.X + bounds.Width / 2f;
            var y = bounds.Y + bounds.Height / 2f;

            var result = new RectangleF(x - renderSize.Width / 2f, y - renderSize.Height / 2, renderSize.Width, renderSize.Height);

            return result;
        }

        /// <summary>
        /// A repeated key is ignored. The key is recorded before the await, and the result is
        /// applied only if it is still the latest key.
        /// </summary>
        public async void SetImageResource(string key, object state)
        {
            if (_lastKey == key)
            {
                return;
            }

            _lastKey = key;

            var image = await ImageLoaderManger.ResourceImageLoader.LoadAsync(key, state);
            if (key == _lastKey)
            {
                Image = image;
            }
        }

        /// <summary>
        /// Gets or sets the background image insets.
        /// </summary>
        /// <value>The insets.</value>
        public NSEdgeInsets Insets
        {
            get
            {
                return _insets;
            }
            set
            {
                _insets = value;
                // Insets change where the image is placed, so the whole bounds are redrawn.
                SetNeedsDisplayInRect(Bounds);
            }
        }
        #endregion

        #endregion
    }
}
