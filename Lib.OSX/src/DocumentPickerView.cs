/*
 * A view registered under an Objective-C name so a nib can create it. Both native constructors
 * call Initialize, which does nothing.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX.AppCore;
using MonoMac.WebKit;

namespace Lib.OSX
{
    [Register("DocumentPickerView")]
    public partial class DocumentPickerView : CAParentView
    {
        public DocumentPickerView(IntPtr handle) : base(handle) {
            Initialize();
        }

        [Export("initWithCoder:")]
        public DocumentPickerView(NSCoder coder) : base(coder)  {
            Initialize();
        }

        void Initialize() {
        }
    }
}
