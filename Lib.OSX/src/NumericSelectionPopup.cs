/*
 * A view registered with the Objective-C runtime as "NumericSelectionPopup" and built on
 * CAParentView. Both native construction paths run Initialize. Initialize and
 * ReleaseDesignerOutlets have empty bodies, so the class adds only its registered name.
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
    [Register ("NumericSelectionPopup")]
    public class NumericSelectionPopup : CAParentView
    {
        #region DI

        #endregion

        #region Constructors

        public NumericSelectionPopup (IntPtr handle) : base (handle)
        {
            this.Initialize ();
        }

        /// <summary>
        /// Export maps this constructor to the initWithCoder: selector, which runs when the view is
        /// unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public NumericSelectionPopup(NSCoder coder) : base(coder)
        {
            this.Initialize();
        }

        #endregion

        #region Private Methods
        void Initialize ()
        {


        }

        private void ReleaseDesignerOutlets()
        {

               
        }
        #endregion

        #region Public methods
           

        #endregion
    }
}
