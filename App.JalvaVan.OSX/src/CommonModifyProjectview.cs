using Lib.OSX.AppCore;
using MonoMac.Foundation;
using System;

namespace App.JalvaVan.OSX {
    /// <summary>
    /// The registered name must match the class name in the XIB so the nib loader can instantiate
    /// this view.
    /// </summary>
    [Register("CommonModifyProjectview")]
    public class CommonModifyProjectview : CAParentView {
        #region Constructors

        // Called when created from unmanaged code
        public CommonModifyProjectview(IntPtr handle) : base(handle) {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public CommonModifyProjectview(NSCoder coder) : base(coder) {
            Initialize();
        }
        #endregion

        //shared initialization code
        void Initialize() {
        // Layer-backed for the same reason as the other content views. Both constructors route
        // here.
        this.WantsLayer = true;
        }

        private void ReleaseDesignerOutlets() {
        }
    }
}
