/*
 * A registered view class whose three constructors, for code, a native handle and nib decoding,
 * all call Initialize, which has an empty body, as does ReleaseDesignerOutlets.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.Timers;
using MonoMac.ObjCRuntime;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
    [Register("ClientSelectionModeView")]
	public class ClientSelectionModeView : CAParentView
	{
        public ClientSelectionModeView()
        {
            Initialize ();
        }

        public ClientSelectionModeView(IntPtr handle)
            : base(handle)
        {
            Initialize ();
        }

        /// <summary>
        /// The initWithCoder: export lets the native side create this view when it is decoded from
        /// a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public ClientSelectionModeView(NSCoder coder)
            : base(coder)
        {
            Initialize ();
        }

        void Initialize()
        {
        }

        public override void ViewDidMoveToWindow()
        {
            base.ViewDidMoveToWindow();
        }

        void ReleaseDesignerOutlets()
        {
        }
	}
}
