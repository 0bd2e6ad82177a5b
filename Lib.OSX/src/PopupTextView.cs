/*
 * A layer-backed view registered as "PopupTextView" that PopupTextViewController loads as its
 * view. It only turns on layer backing at construction.
 */
using System;
using System.CodeDom.Compiler;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;
using Lib.Common;
using MonoMac.CoreGraphics;

namespace Lib.OSX
{
    [Register ("PopupTextView")]
    public class PopupTextView : CAParentView
    {
        #region DI

        #endregion

        #region Constructors

        public PopupTextView (IntPtr handle) : base (handle)
        {
            this.Initialize ();
        }
            
        [Export("initWithCoder:")]
        public PopupTextView(NSCoder coder) : base(coder)
        {
            this.Initialize();
        }

        #endregion

        #region Private Methods
        void Initialize()
        {
            // Set from both constructors so the view is layer-backed whether it is created from a
            // handle or from a nib.
            WantsLayer = true;
        }

        private void ReleaseDesignerOutlets()
        {

               
        }
        #endregion

        #region Public methods
           

        #endregion
    }
}
