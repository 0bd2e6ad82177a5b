/*
 * A table view that, after its normal mouse-down handling, reports the row under the press to
 * ExtendsDelegate when one is set.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
    [Register("CATableView")]
    public class CATableView : NSTableView
    {
        #region .ctor

        public CATableView() : base()
        {
            // Do nothing;
        }

        public CATableView(RectangleF frame) : base(frame)
        {
            // Do nothing;
        }

        public CATableView(IntPtr handle) : base(handle)
        {

        }

        public CATableView(NSCoder coder) : base(coder)
        {

        }
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the extends delegate.
        /// </summary>
        /// <value>The extends delegate.</value>
        public ICATableViewExtendsDelegate ExtendsDelegate
        {
            // When this is null, clicks are not reported.
            get;
            set;
        }
        #endregion

        #region Methods

        public override void MouseDown(NSEvent theEvent)
        {
            base.MouseDown(theEvent);

            var actionListener = ExtendsDelegate;
            if (actionListener != null)
            {
                var locationInWindow = theEvent.LocationInWindow;
                // The window location is converted into the table's own coordinates before the row
                // lookup.
                var locationInView = this.ConvertPointFromView(locationInWindow, null);

                // GetRow returns -1 when the point is not over a row, so clicks on empty space are
                // not reported.
                var row = GetRow(locationInView);
                if (row != -1)
                {
                    actionListener.DidClickedRow(this, row);
                }
            }
        }
        #endregion
    }
}
