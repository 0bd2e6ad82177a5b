/*
 * Draws a filled circle in the view's background colour and, when the view is selected, a smaller
 * circle in the selected colour inside it. Setting Selected marks the view for redraw, so the next
 * DrawRect shows the new state.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.Common;
using System.Drawing;
using MonoMac.CoreGraphics;

namespace App.RP.OSX
{
    [Register ("CircleSelectableView")]
    public class CircleSelectableView : NSView
    {
        #region Fields

        private Boolean _selected;

        #endregion

        #region Constructor

        public CircleSelectableView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export ("initWithCoder:")]
        public CircleSelectableView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        /// <summary>
        /// Both constructors call this, so the two colours are set however the view is created.
        /// </summary>
        private void Initialize()
        {
            this.BackgroundColor = NSColor.FromRgba(0.8666667F, 0.8666667F, 0.8666667F, 1f);
            this.SelectedColor = NSColor.Green;
        }

        #endregion

        #region Properties

        public NSColor BackgroundColor { get; set; }
        public NSColor SelectedColor { get; set; }

        public Boolean Selected
        {
            get
            { 
                return this._selected;
            }
            set
            {
                _selected = value;
                NeedsDisplay = true;
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Both ovals are fitted to dirtyRect rather than to the view's bounds.
        /// </summary>
        public override void DrawRect (RectangleF dirtyRect)
        {
            base.DrawRect(dirtyRect);

            this.BackgroundColor.Set();
            NSBezierPath.FromOvalInRect(dirtyRect).Fill();
            if (this.Selected)
            {
                // A sixth of the width is taken from each side, e.g. a 60-point-wide rect gives a
                // margin of 10 and an inner oval 40 points wide.
                var margin = dirtyRect.Width / 6;
                var selectedInset = dirtyRect.Inset(margin, margin);
                this.SelectedColor.Set();
                NSBezierPath.FromOvalInRect(selectedInset).Fill();
            }
        }

        #endregion
    }
}
