/*
 * A native view type registered under its class name. Both constructors, the handle one and the
 * nib-unarchiving one, run the same Initialize step, which has no body.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

using Lib.Common;
using Lib.OSX;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX
{
    [Register("OfficeUsePanelView")]
    public class OfficeUsePanelView
        : CAView
    {
        #region Ctor

        public OfficeUsePanelView(IntPtr handle)
            : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public OfficeUsePanelView(NSCoder coder)
            : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        #endregion

        #region NibDesigner
        private void ReleaseDesignerOutlets()
        {
        }

        #endregion
    }
}
