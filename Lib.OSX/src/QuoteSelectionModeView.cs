/*
 * Root view for the quote selection screen; all three constructors, including the coder one, run
 * the same Initialize, which does nothing yet.
 */
using System;
using Lib.OSX.AppCore;
using MonoMac.Foundation;

namespace Lib.OSX
{
    [Register("QuoteSelectionModeView")]
    public class QuoteSelectionModeView : CAParentView
    {
        public QuoteSelectionModeView()
        {
            Initialize();
        }

        public QuoteSelectionModeView(IntPtr handle)
            : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public QuoteSelectionModeView(NSCoder coder)
            : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
