/*
 * Draws a clickable view made of an optional background image inset by Insets, a translucent
 * highlight overlay shown while pressed, and a lazily created non-editable text field that carries
 * the title. MouseDown marks the press and MouseUp clears it, raising Clicked only when the
 * release point lies inside Bounds. The image, insets and highlight setters each call
 * RequestRedraw, and DrawRect paints the image first and the overlay over it. LayoutCore centres
 * the title on every Layout and every Frame assignment, but does nothing until TextField has been
 * accessed. HitTest answers with the button itself for any hit in its subtree, so the text field
 * never takes the mouse.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
    /// <summary>
    /// Button.
    /// </summary>
    [Register("CAButton")]
    public class CAButton : CAView
    {
        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="LIB.OSX.AppCore.CAButton"/> class.
        /// </summary>
        public CAButton()
        {
            // Every constructor ends in Initialize, so the default highlight colour and the
            // enabled state are the same however the view is created.
            Initialize();
        }

        public CAButton(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CAButton"/> class.
        /// </summary>
        [Export("initWithCoder:")]
        public CAButton(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        #endregion

        #region fileds

        /// <summary>
        /// Key of the most recent SetImageResource request; an image that finishes loading after a
        /// newer key has been requested is dropped.
        /// </summary>
        private string _lastKey;
        private NSImage _image;
        /// <summary>
        /// With all fields zero, the image fills the whole bounds.
        /// </summary>
        private NSEdgeInsets _insets;
        private bool _isMouseDown;
        /// <summary>
        /// Painted over the whole bounds while _isMouseDown is true; Initialize supplies a default
        /// only when this is still null.
        /// </summary>
        private NSColor _hightlightColor;
        private NSTextField _textField;
        private bool _enabled;

        #endregion

        #region events

        /// <summary>
        /// Clicked event.
        /// </summary>
        public event EventHandler Clicked;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the Title(<see cref="TextField.StringValue"/>) padding
        /// </summary>
        public int Pading { get; set; }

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
                RequestRedraw();
            }
        }

        /// <summary>
        /// Gets or sets a background image.
        /// </summary>
        /// <value>The image.</value>
        public NSImage Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
                RequestRedraw();
            }
        }

        /// <summary>
        /// Gets or sets the hight light color, draw when IsMouseDown == true;
        /// </summary>
        public NSColor HightlightColor
        {
            get
            {
                return _hightlightColor;
            }
            set
            {
                _hightlightColor = value;
                RequestRedraw();
            }
        }

        /// <summary>
        /// .
        /// </summary>
        /// <value>The text field.</value>
        public NSTextField TextField
        {
            get
            {
                // Created on first access and added as a subview once; reading or setting Title is
                // enough to create it.
                if (_textField == null)
                {
                    _textField = new NSTextField
                    {
                        TranslatesAutoresizingMaskIntoConstraints = false,
                        Editable = false,
                        Selectable = false,
                        Bordered = false,
                        DrawsBackground = false
                    };

                    AddSubview(_textField);
                }

                return _textField;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            [Export("title")]
            get
            {
                return TextField.StringValue;
            }
            [Export("setTitle:")]
            set
            {
                // A null title is stored as an empty string.
                TextField.StringValue = value ?? string.Empty;
            }
        }

        #endregion

        #region methods

        private void Initialize()
        {
            if (_hightlightColor == null)
            {
                // Black at 30% alpha, so the pressed state darkens whatever is drawn beneath it.
                _hightlightColor = NSColor.FromDeviceRgba(0f, 0f, 0f, 0.3f);
            }

            // Goes through the property so AlphaValue is set as well.
            Enabled = true;
            // The text field is positioned only by LayoutCore, not by autoresizing.
            AutoresizesSubviews = false;
        }

        #region mouse

        /// <summary>
        /// Mouse down and up event
        /// </summary>
        /// <param name="theEvent">The event.</param>
        public override void MouseDown(NSEvent theEvent)
        {
            if (!Enabled)
            {
                return;
            }

            _isMouseDown = true;
            RequestRedraw();
        }

        /// <summary>
        /// Raises the mouse up event.
        /// </summary>
        /// <param name="theEvent">The event.</param>
        public override void MouseUp(NSEvent theEvent)
        {
            // MouseDown sets _isMouseDown only while Enabled, so a release without an accepted
            // press is ignored here.
            if (!_isMouseDown)
            {
                return;
            }

            _isMouseDown = false;
            RequestRedraw();

            // A null view converts from window coordinates into this view's coordinates.
            var point = ConvertPointFromView(theEvent.LocationInWindow, null);
            // Releasing outside the bounds cancels the click: the highlight is cleared, but
            // Clicked is not raised.
            var isInArea = Bounds.Contains(point);
            if (isInArea)
            {
                var handler = Clicked;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Draws a view.
        /// </summary>
        /// <param name="dirtyRect">Dirty rect.</param>
        public override void DrawRect(RectangleF dirtyRect)
        {
            base.DrawRect(dirtyRect);

            var context = NSGraphicsContext.CurrentContext.GraphicsPort;
            if (Image != null)
            {
                var drawRect = Bounds;

                // Example: bounds 100x40 with insets Left 10, Right 10, Bottom 5, Top 5 gives a
                // draw rect of (10, 5, 80, 30).
                drawRect.X += _insets.Left;
                drawRect.Width = drawRect.Width - _insets.Left - _insets.Right;
                drawRect.Y += _insets.Bottom;
                drawRect.Height = drawRect.Height - _insets.Bottom - _insets.Top;

                context.DrawImage(drawRect, Image.CGImage);
            }

            if (_isMouseDown)
            {
                // Filled after the image, so the highlight tints the image instead of being
                // covered by it.
                _hightlightColor.SetFill();
                context.FillRect(Bounds);
            }
        }

        /// <summary>
        /// Repeating the current key returns at once. Otherwise the key is recorded before the
        /// await, and the loaded image is applied only if no newer key replaced it while loading.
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

        #endregion

        #region geometry

        private void RequestRedraw()
        {
            // Invalidates the whole bounds, not only the region that changed.
            SetNeedsDisplayInRect(Bounds);
        }

        public override bool MouseDownCanMoveWindow
        {
            get
            {
                // A press on the button must not start a window drag.
                return false;
            }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                // A disabled button is drawn at half opacity.
                AlphaValue = Enabled ? 1f : 0.5f;
            }
        }

        public override void Layout()
        {
            base.Layout();

            LayoutCore();
        }

        public override RectangleF Frame
        {
            get
            {
                return base.Frame;
            }
            set
            {
                base.Frame = value;
                // Setting the frame re-centres the title at once, without waiting for a layout
                // pass.
                LayoutCore();
            }
        }

        private void LayoutCore()
        {
            var bounds = Bounds;
            // Does nothing until the text field exists and the view has a non-empty size.
            if (_textField == null || bounds.IsEmpty)
            {
                return;
            }

            // Width is limited to the bounds and height is unbounded, so SizeToFit yields the
            // text's natural size for that width.
            var sizeTemp = new SizeF(bounds.Width, float.MaxValue);
            _textField.Frame = new RectangleF(PointF.Empty, sizeTemp); // locate content;
            _textField.SizeToFit(); // calc size;

            sizeTemp = _textField.Bounds.Size;

            // Example: bounds 100x40 and a fitted size of 60x17 give x = 20 and y = 11.5,
            // truncated to 11.
            int x = (int)((bounds.Width - sizeTemp.Width) / 2f);
            int y = (int)((bounds.Height - sizeTemp.Height) / 2f);

            int width = (int) sizeTemp.Width;
            int height = (int) sizeTemp.Height;
            _textField.Frame = new RectangleF(x, y, width, height);
        }

        public override NSView HitTest(PointF aPoint)
        {
            // Any hit on this view or a subview is reported as this view, so the button receives
            // the mouse events.
            var view = base.HitTest(aPoint);
            if (view != null)
            {
                return this;
            }

            return null;
        }
        #endregion

        #endregion
    }
}
