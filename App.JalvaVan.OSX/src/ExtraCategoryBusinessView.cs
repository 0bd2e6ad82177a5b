using Lib.OSX.AppCore;
using MonoMac.Foundation;
using System;

namespace App.JalvaVan.OSX {
    /// <summary>
    /// The registered name must match the class name used in the XIB, or the nib loader cannot
    /// instantiate this view.
    /// </summary>
    [Register("ExtraCategoryBusinessView")]
    public class ExtraCategoryBusinessView : CAParentView {
        #region Constructors

        // Called when created from unmanaged code
        public ExtraCategoryBusinessView(IntPtr handle) : base(handle) {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ExtraCategoryBusinessView(NSCoder coder) : base(coder) {
            Initialize();
        }
        #endregion

        //shared initialization code
        void Initialize() {
        // Setting WantsLayer makes this view layer-backed, so it and its subviews draw through
        // Core Animation layers. Both constructors route here so XIB-loaded and handle-created
        // instances behave the same.
        this.WantsLayer = true;
        }

        private void ReleaseDesignerOutlets() {
        }
    }
}
