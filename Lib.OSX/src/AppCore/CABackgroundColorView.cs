/*
 * Draws a solid background color behind an AppKit view. Setting BackgroundColor marks the whole
 * bounds dirty, so the next DrawRect pass repaints with the new color.
 */
namespace Lib.OSX.AppCore
{
    using System;
    using System.Drawing;
    using MonoMac.AppKit;
    using MonoMac.Foundation;

    [Register("CABackgroundColorView")]
    public class CABackgroundColorView : CAView
    {
        #region Construction

        /// <summary>
        /// Unlike the other constructors this one skips Initialize, so BackgroundColor stays null
        /// until set; DrawRect treats null like clear and paints nothing.
        /// </summary>
        public CABackgroundColorView(RectangleF frame)
            : base(frame)
        {
        }

        public CABackgroundColorView()
        {
            Initialize();
        }

        public CABackgroundColorView(IntPtr handle)
            : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public CABackgroundColorView(NSCoder coder)
            : base(coder)
        {
            Initialize();
        }
        #endregion

        #region Properties

        private NSColor _backgroundColor;

        [Export("BackgroundColor")]
        public virtual NSColor BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                SetNeedsDisplayInRect(Bounds);
            }
        }
            
        #endregion

        private void Initialize()
        {
            if (this.BackgroundColor == null)
            {
                // Defaults to clear; going through the setter also requests a redraw of the
                // bounds.
                this.BackgroundColor = NSColor.Clear;
            }
        }

        public override void DrawRect(RectangleF dirtyRect)
        {
            base.DrawRect(dirtyRect);

            // Null or clear means transparent, so the fill is skipped and only the base drawing
            // shows.
            if (this.BackgroundColor == null || this.BackgroundColor == NSColor.Clear)
            {
                return;
            }

            var context = NSGraphicsContext.CurrentContext.GraphicsPort;

            this.BackgroundColor.SetFill();
            context.FillRect(dirtyRect);
        }
    }
}
