/*
 * A layer-backed container whose ViewBody outlet gets a rounded layer with a corner radius of 5.
 */
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;
using Lib.OSX.AppCore;

namespace DORNEVAN.OSX
{
    [Register("SynchronizingView")]
    public class SynchronizingView : CAParentView
    {
        /// <summary>
        /// Both constructors call Initialize, so the view is layer-backed however it is created.
        /// </summary>
        public SynchronizingView(System.IntPtr handle) : base(handle)
         {
            Initialize();
        }
        
        [Export("initWithCoder:")]
        public SynchronizingView (NSCoder coder) : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {
           WantsLayer = true;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
			ViewBody.WantsLayer = true;
            // A layer is created only if layer backing has not already supplied one.
            if (ViewBody.Layer == null)
            {
				ViewBody.Layer = new CALayer()
                {
                    CornerRadius = 5
                };
            }
        }

        public override void ViewDidMoveToWindow()
        {
            base.ViewDidMoveToWindow();
            // The radius is set again once the view is attached to a window.
            if (Window != null)
            {
                ViewBody.Layer.CornerRadius = 5;
            }
        }

        [Outlet]
        CABackgroundColorView ViewBody { get; set; }

        void ReleaseDesignerOutlets()
        {
            // The outlet is disposed and cleared so it is not used after release.
            if (ViewBody != null)
            {
                ViewBody.Dispose();
                ViewBody = null;
            }
        }
    }
}
