/*
 * Native-backed container view for the payment method panel, whose handle and coder constructors
 * both route through an empty Initialize hook.
 */
using System;
using System.CodeDom.Compiler;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
namespace App.JalvaVan.OSX
{
    [Register ("PaymentMethodPanelView")]
    public partial class PaymentMethodPanelView : CAParentView
    {
        public PaymentMethodPanelView (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public PaymentMethodPanelView (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        void Initialize ()
        {
        }
    }
}
