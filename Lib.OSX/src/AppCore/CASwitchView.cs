/*
 * Draws a layer-backed on/off switch: a rounded background layer, filled with the tint when on and
 * clear with a faint border when off, and a white shadowed circle that sits at the left when off
 * and at the right when on. A click flips the state, while a drag decides it by which half of the
 * view the pointer was last dragged over. Every state change goes through SetOn, which may raise
 * OnChanged and schedules ReloadLayers. Reloads are coalesced onto the main queue and applied
 * inside a CATransaction, animated only when requested and when the view is in a window. Frame
 * changes resize the layers at once through ReloadLayerSize.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.CoreFoundation;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
    [Register("CASwitchView")]
    public class CASwitchView : CAView
    {
        #region const

        /// <summary>
        /// The circle is inset by this width from the view's edges.
        /// </summary>
        private const float BORDER_LINE_WIDTH = 1f;
        /// <summary>
        /// Duration in seconds of animated state and tint changes.
        /// </summary>
        private const float ANIMATION_DURATION = 0.4f;
        #endregion

        #region files

        private CALayer _rootLayer;
        private CALayer _backgroundLayer;
        private CALayer _circleLayer;
        /// <summary>
        /// Set by MouseDragged, reset by MouseDown, and consumed by MouseUp.
        /// </summary>
        private bool _hasDrag;
        /// <summary>
        /// Side chosen by the most recent drag event.
        /// </summary>
        private bool _isDragToOn;
        private NSColor _tintColor;
        private bool _isEnabled;
        /// <summary>
        /// True while a ReloadLayersImpl call is queued; further calls only update the animation
        /// flag.
        /// </summary>
        private bool _isReloadLayerPengding;
        /// <summary>
        /// The last ReloadLayers call before the queued work runs decides whether that reload
        /// animates.
        /// </summary>
        private bool _isReloadLayerWillAnimated;
        private bool _on;

        #endregion

        #region .ctor
        public CASwitchView()
        {
            Intialize();
        }

        public CASwitchView(IntPtr handle) : base(handle)
        {
            Intialize();
        }

        public CASwitchView(NSCoder coder) : base(coder)
        {
            Intialize();
        }
        #endregion

        #region properties

        /// <summary>
        /// Each of these colour properties creates a new colour on every read.
        /// </summary>
        private static NSColor OFF_BORDER_COLOR
        {
            get
            {
                return NSColor.FromDeviceWhite(0f, 0.2f);
            }
        }

        private static NSColor OFF_BACKGROUND_COLOR
        {
            get
            {
                return NSColor.Clear;
            }
        }

        private static NSColor DEAFAULT_TINT_COLOR
        {
            get
            {
                // Components are given as fractions of 255, with full alpha.
                return NSColor.FromDeviceRgba(78 / 255f, 190f / 255f, 208 / 255f, 1);
            }
        }

        private static NSColor CIRCLE_BACKGROUND_COLOR
        {
            get
            {
                return NSColor.White;
            }
        }
        #endregion

        public bool DefaultAnimated { get; set; }
        #region methods

        private void Intialize()
        {
            DefaultAnimated = true;
            _rootLayer = new CALayer();
            // The layer is assigned before WantsLayer is set, so the view uses this layer as its
            // own.
            Layer = _rootLayer;
            WantsLayer = true;

            if (_tintColor == null)
            {
                _tintColor = DEAFAULT_TINT_COLOR;
            }

            // background layer;
            _backgroundLayer = new CALayer();
            // Bounds can still be empty at this point; ReloadLayerSize sets the real frames.
            _backgroundLayer.Bounds = Bounds;
            _backgroundLayer.BorderWidth = BORDER_LINE_WIDTH;
            _backgroundLayer.AutoresizinMask = CAAutoresizingMask.MinXMargin | CAAutoresizingMask.WidthSizable | CAAutoresizingMask.MinYMargin | CAAutoresizingMask.HeightSizable;
            _rootLayer.AddSublayer(_backgroundLayer);

            // circle layer ;
            _circleLayer = new CALayer();
            _circleLayer.ShadowColor = NSColor.Black.CGColor;
            _circleLayer.ShadowOpacity = 0.35f;
            _circleLayer.ShadowRadius = 1;
            _circleLayer.BorderColor = OFF_BORDER_COLOR.CGColor;
            _circleLayer.BorderWidth = 0.5f;
            _circleLayer.ShadowOffset = new SizeF(0, -2);
            _circleLayer.BackgroundColor = NSColor.White.CGColor;
            _rootLayer.AddSublayer(_circleLayer);

            // Must come after _rootLayer exists, because the setter changes its opacity.
            IsEnabled = true;
            AcceptsTouchEvents = true;

            // Sizes the layers first, then applies the colours and circle position without
            // animation.
            ReloadLayerSize();
            ReloadLayers(false);
        }

        public event EventHandler OnChanged;

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                if (_isEnabled)
                {
                    _rootLayer.Opacity = 1;
                }
                else
                {
                    _rootLayer.Opacity = 0.5f;
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="theEvent">The event.</param>
        public override void MouseDown(NSEvent theEvent)
        {
            if (!_isEnabled)
            {
                return;
            }

            // A new press starts without drag state, so a click that has no drag simply flips the
            // switch.
            _hasDrag = false;
        }

        public override void MouseUp(NSEvent theEvent)
        {
            if (!_isEnabled)
            {
                return;
            }

            bool on;
            if (_hasDrag)
            {
                _hasDrag = false;
                on = _isDragToOn;
            }
            else
            {
                // A plain click flips the current state.
                on = !On;
            }

            // A user change raises OnChanged; it animates only when DefaultAnimated is true.
            SetOn(on, DefaultAnimated, true);
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            if (!_isEnabled)
            {
                return;
            }

            var point = ConvertPointFromView(theEvent.LocationInWindow, null);
            // Example: with a width of 50, a pointer at x 25 or more turns the switch on.
            _isDragToOn = point.X >= Bounds.Width / 2;
            _hasDrag = true;
        }

        private void ReloadLayers(bool animated)
        {
            _isReloadLayerWillAnimated = animated;
            if (_isReloadLayerPengding)
            {
                return;
            }

            _isReloadLayerPengding = true;

            // Defers the work to the main queue, so several changes in one pass produce a single
            // reload.
            DispatchQueue.MainQueue.DispatchAsync(ReloadLayersImpl);
        }

        private void ReloadLayersImpl()
        {
            // Cleared first, so a ReloadLayers call made after this point queues a new reload.
            _isReloadLayerPengding = false;

            // Removes running animations in a transaction of their own before the new values are
            // applied.
            CATransaction.Begin();
            if (Layer != null)
            {
                Layer.RemoveAllAnimations();
            }
            CATransaction.Commit();

            // A view outside a window never animates.
            _isReloadLayerWillAnimated &= Window != null;

            CATransaction.Begin();
            if (_isReloadLayerWillAnimated)
            {
                CATransaction.AnimationDuration = ANIMATION_DURATION;
            }
            else
            {
                CATransaction.DisableActions = true;
            }

            if (On)
            {
                _backgroundLayer.BackgroundColor = TintColor.CGColor;
                // When on, the border takes the same colour as the fill.
                _backgroundLayer.BorderColor = _backgroundLayer.BackgroundColor;
            }
            else
            {
                _backgroundLayer.BackgroundColor = OFF_BACKGROUND_COLOR.CGColor;
                _backgroundLayer.BorderColor = OFF_BORDER_COLOR.CGColor;
            }

            // Moves the circle to the side matching On.
            _circleLayer.Frame = RectForCircle();
            if (!_isReloadLayerWillAnimated)
            {
                CATransaction.DisableActions = true;
            }
            CATransaction.Commit();
        }

        private void ReloadLayerSize()
        {
            float boundsHeight = Bounds.Height;
            // A corner radius of half the height makes the background a pill and the square circle
            // layer a circle.
            float halfHeight = boundsHeight / 2;

            _backgroundLayer.Frame = Bounds;
            _backgroundLayer.CornerRadius = halfHeight;

            _circleLayer.Frame = RectForCircle();
            _circleLayer.CornerRadius = halfHeight;
        }

        private RectangleF RectForCircle()
        {
            // Example: bounds 60x30 give a 28-point circle at (1, 1) when off; when on, X = 60 -
            // 28 - 2 = 30.
            float circleLength = Bounds.Height - (BORDER_LINE_WIDTH * 2);
            RectangleF frame = new RectangleF(BORDER_LINE_WIDTH, BORDER_LINE_WIDTH, circleLength, circleLength);
            if (On)
            {
                frame.X = Bounds.Width - circleLength - (BORDER_LINE_WIDTH * 2);
            }

            return frame;
        }

        public NSColor TintColor
        {
            get
            {
                return _tintColor;
            }
            set
            {
                _tintColor = value;

                // A tint change always requests an animated reload.
                ReloadLayers(true);
            }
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
                ReloadLayerSize();
            }
        }

        public bool On
        {
            get
            {
                return _on;
            }
            set
            {
                // Assigning On directly neither animates nor raises OnChanged.
                SetOn(value, false, false);
            }
        }

        public override bool CanBecomeKeyView
        {
            get
            {
                // Lets the switch take part in the key view loop.
                return true;
            }
        }

        public void SetOn(bool value, bool animated, bool fireEvent = true)
        {
            // Setting the same value is a no-op and raises no event.
            if (_on == value)
            {
                return;
            }

            _on = value;
            // A non-animated reload is requested before OnChanged and an animated one after it.
            // Both are dispatched asynchronously, so handlers run before any layer changes.
            if (!animated)
            {
                ReloadLayers(false);
            }

            if (OnChanged != null && fireEvent)
            {
                OnChanged(this, EventArgs.Empty);
            }

            if (animated)
            {
                ReloadLayers(true);
            }
        }
        #endregion
    }
}
