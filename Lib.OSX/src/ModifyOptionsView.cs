/*
 * A view registered under an Objective-C name so a nib can create it. Both native constructors
 * call an empty Initialize.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
    [Register("ModifyOptionsView")]
    public class ModifyOptionsView : CAParentView
    {
        public ModifyOptionsView(IntPtr handle) : base(handle) {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ModifyOptionsView(NSCoder coder) : base(coder) {
            Initialize();
        }

        private void Initialize() {

        }
    }
}
