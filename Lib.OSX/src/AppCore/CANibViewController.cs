/*
 * Hosts an AppKit view loaded from an embedded nib and lets controllers stack modally by swapping
 * views in place. PresentModalViewController links child and parent, takes this view out of its
 * superview and puts the deepest presented view there instead. DismissModal reverses the swap and
 * clears both links. A window controller shows a root controller through
 * DisplayAsRootWindowController, which places that same deepest view in the window's content view.
 * The lifecycle hooks are virtual no-ops for subclasses to override.
 */
namespace Lib.OSX.AppCore
{
    using System;

    using MonoMac.AppKit;
    using MonoMac.Foundation;

    /// <summary>
    /// Base class for all view controllers, you should need to use this
    /// </summary>
    public class CANibViewController : NSViewController, IKnowViewLifeCircle
    {
        /// <summary>
        /// Intialize runs before the nib is instantiated, so overrides cannot rely on nib-connected
        /// views yet; the nib is looked up by the view type's simple name in that type's assembly.
        /// </summary>
        public CANibViewController(Type viewType, String nibNameOrNull = null)
        {
            Intialize();
            NibEmbeddedResourceHelper.InstantiateNibWithOwner(viewType.Assembly, viewType.Name, this, null);
        }

        /// <summary>
        /// Child presented over this controller; null when nothing is presented.
        /// </summary>
        public CANibViewController ModalViewController { get; private set; }
        /// <summary>
        /// Back link set on the child while it is presented; Dismiss relies on it.
        /// </summary>
        public CANibViewController ParentModalViewController { get; private set; }
        /// <summary>
        /// Set only while this controller is a window's root.
        /// </summary>
        public CANibWindowController ParentWindowController { get; private set; }

        public override String Title
        {
            get
            {
                // Never returns null; a null title becomes an empty string in both directions.
                return base.Title ?? String.Empty;
            }
            set
            {
                base.Title = value ?? String.Empty;
                UpdateTitleView();
            }
        }

        #region Life Circle

        /// <summary>
        /// Override it to setup UI things
        /// </summary>
        protected virtual void Intialize() { }

        public virtual void UpdateTitleView() { }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Only a CAView can report lifecycle callbacks back to this controller.
            var view = this.View as CAView;
            if (view != null)
            {
                view.LifeCircleObserver = this;
            }

            // If the view is setup when it is in window, MovedToWindow should be called
            if (View.Window != null)
            {
                ViewDidMoveToWindow(View);
            }

            UpdateTitleView();
        }

        public virtual void ViewDidMoveToWindow(NSView view) { }
        public virtual void ViewDidLayout(NSView view) { }
        public virtual void ViewWillLayout(NSView view) { }
        public virtual void ViewSizeChanged(NSView view) { }

        #endregion

        #region Display Control

        public void PresentModalViewController(CANibViewController viewController)
        {
            // Presenting the current modal again is a no-op, presenting while another is shown
            // throws, and the child may not already belong to another parent or window.
            if (ModalViewController == viewController)
            {
                // do nothing
                return;
            }

            if (ModalViewController != null)
            {
                throw new InvalidOperationException("You must dismiss last ModelViewControll first");
            }

            if (viewController.ParentModalViewController != null || viewController.ParentWindowController != null)
            {
                throw new InvalidOperationException("viewController has other parent");
            }

            ModalViewController = viewController;
            viewController.ParentModalViewController = this;

            var fromView = this.View;
            // Takes the child's deepest view, so if the child has its own modal, that view is the
            // one shown.
            var toView = viewController.GetViewToDisplay();

            var superView = fromView.Superview;
            fromView.RemoveFromSuperview();

            // If this view had no superview nothing is displayed, but the links set above stay in
            // place.
            if (superView != null)
            {
                DisplayViewInView(toView, superView);
            }
        }

        public virtual void Dismiss()
        {
            // Only a presented controller can dismiss itself; any other returns silently.
            if (ParentModalViewController == null)
            {
                return;
            }

            ParentModalViewController.DismissModal();
        }

        private static void DisplayViewInView(NSView childView, NSView parentView)
        {
            // Detaching first lets a view move between parents; the autoresizing mask keeps it
            // filling the parent as the parent resizes.
            childView.RemoveFromSuperview();

            childView.Frame = parentView.Bounds;
            childView.TranslatesAutoresizingMaskIntoConstraints = true;
            childView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            parentView.AddSubview(childView);
        }

        #endregion

        #region Interior

        internal void DismissModal()
        {
            if (this.ModalViewController == null)
            {
                return;
            }

            var fromView = this.View;
            var toView = this.ModalViewController.GetViewToDisplay();

            // The superview of the view currently shown is where this controller's view goes back.
            var superView = toView.Superview;

            // If the dismissed child has its own modal, that deeper view is the one removed, and
            // the child keeps its own ModalViewController link.
            this.ModalViewController.ParentModalViewController = null;
            this.ModalViewController = null;

            if (superView != null)
            {
                DisplayViewInView(fromView, superView);
            }

            toView.RemoveFromSuperview();
        }

        internal NSView GetViewToDisplay()
        {
            // Recurses down the chain: if A presents B and B presents C, A returns C.View.
            return this.ModalViewController != null ? this.ModalViewController.GetViewToDisplay() : this.View;
        }

        internal void RemoveAsRootWindowController()
        {
            this.ParentWindowController = null;

            // Removes whatever is currently shown, including a modal presented over the root.
            var viewToDisplay = GetViewToDisplay();
            viewToDisplay.RemoveFromSuperview();
        }

        internal void DisplayAsRootWindowController(CANibWindowController windowController)
        {
            this.ParentWindowController = windowController;

            var viewToDisplay = GetViewToDisplay();
            DisplayViewInView(viewToDisplay, windowController.Window.ContentView);
        }

        #endregion
    }
}
