/*
 * A background-colour view that consumes mouse, scroll and touch events through empty overrides
 * that never call the base handler, so those events stop here and go no further up the responder
 * chain. Its one output is Clicked, raised from MouseUp for a single click while IsEnabled is
 * true.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
    /// <summary>
    /// 
    /// This view will clear mouse event, and we can ignore these event, AKA CA_View will dirven by CAParentView;
    /// </summary>
    [Register("CAClearEventView")]
    public class CAClearEventView : CABackgroundColorView
    {
        #region .ctor

        public CAClearEventView()
        {
            // Each constructor sets IsEnabled, so Clicked works by default.
            IsEnabled = true;
        }

        public CAClearEventView(IntPtr handle) : base (handle)
        {
            IsEnabled = true;
        }

        public CAClearEventView(NSCoder coder) : base (coder)
        {
            IsEnabled = true;
        }
        #endregion

        #region events

        public event EventHandler Clicked;

        public bool IsEnabled { get; set; }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Lib.OSX.AppCore.CAClearEventView"/>
        /// mouse down can move window.
        /// </summary>
        /// <value><c>true</c> if mouse down can move window; otherwise, <c>false</c>.</value>
        public override bool MouseDownCanMoveWindow
        {
            get
            {
                // Pressing on this view never drags the window.
                return false;
            }
        }
        #endregion

        #region methods

        #region mouse
        /// <summary>
        /// Left empty so the press is consumed here instead of being forwarded.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            // DO NOTING;
        }

        public override void MouseUp(NSEvent theEvent)
        {
            // A double click's second release has ClickCount 2, so a double click raises Clicked
            // only once.
            if (theEvent.ClickCount != 1 || !IsEnabled)
            {
                return;
            }

            var handler = Clicked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The remaining empty overrides consume their events in the same way as MouseDown.
        /// </summary>
        public override void OtherMouseDown(NSEvent theEvent)
        {
        }

        public override void MouseMoved(NSEvent theEvent)
        {
        }

        public override void MouseDragged(NSEvent theEvent)
        {
        }

        public override void TouchesBeganWithEvent(NSEvent theEvent)
        {
        }

        public override void TouchesMovedWithEvent(NSEvent theEvent)
        {
        }

        public override void TouchesCancelledWithEvent(NSEvent theEvent)
        {
        }

        public override void TouchesEndedWithEvent(NSEvent theEvent)
        {
        }

        public override void OtherMouseUp(NSEvent theEvent)
        {
        }

        public override void ScrollWheel(NSEvent theEvent)
        {
        }

        public override bool CanBecomeKeyView
        {
            get
            {
                // Lets the view take part in the key view loop.
                return true;
            }
        }

        #endregion

        #endregion
    }
}
