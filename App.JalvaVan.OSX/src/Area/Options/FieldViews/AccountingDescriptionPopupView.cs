/*
 * Root view of the accounting description popup, registered under its Objective-C name so that a
 * nib can create it; both native constructors make it layer-backed through Initialize.
 */
using Lib.OSX.AppCore;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;
using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("AccountingDescriptionPopupView")]
    public class AccountingDescriptionPopupView : CAParentView
    {
        public AccountingDescriptionPopupView (IntPtr handle) : base (handle)
        {
            Initialize();
        }
        [Export ("initWithCoder:")]
        public AccountingDescriptionPopupView (NSCoder coder) : base (coder)
        {
            Initialize();
        }

        void Initialize() {
            WantsLayer = true;
        }

        private void ReleaseDesignerOutlets() {
        }
    }
}
