namespace Lib.OSX.AppCore
{
    using System;

    using MonoMac.AppKit;
    using MonoMac.Foundation;

    /// <summary>
    /// Base class for all window controller, you should need to use this
    /// By default, this will load window controller with the nib file with the same name of this class.
    /// </summary>
    public class CANibWindowController : NSWindowController
    {
        #region Construction

        /// <summary>
        /// A null nib name falls back to the window type's name; the bundle argument is not used by
        /// the other constructor.
        /// </summary>
        public CANibWindowController(Type windowType, String nibNameOrNull) : this(windowType.Assembly, nibNameOrNull ?? windowType.Name, NSBundle.MainBundle)
        {
        }

        public CANibWindowController(System.Reflection.Assembly assembly, String nibName, NSBundle bundle)
        {
            NibEmbeddedResourceHelper.InstantiateNibWithOwner(assembly, nibName, this, null);
        }

        #endregion

        #region Properties

        private CANibViewController _rootViewController;

        public CANibViewController RootViewController
        {
            get
            {
                return _rootViewController;
            }
            set
            {
                SetupRootViewController(value);
            }
        }

        #endregion

        /// <summary>
        /// The new root is shown before the old one is removed, so the window content is never left
        /// empty.
        /// </summary>
        private void SetupRootViewController(CANibViewController viewController)
        {
            if (viewController == _rootViewController)
            {
                return;
            }

            // Setting null removes the old root's view and clears _rootViewController, so the
            // getter returns null.
            if (viewController == null)
            {
                if (_rootViewController != null)
                {
                    _rootViewController.RemoveAsRootWindowController();
                    _rootViewController = null;
                }

                // otherwise do nothing
                return;
            }

            var lastRootViewController = _rootViewController;
            _rootViewController = viewController;

            _rootViewController.DisplayAsRootWindowController(this);

            if (lastRootViewController != null)
            {
                lastRootViewController.RemoveAsRootWindowController();
            }
        }
    }
}
