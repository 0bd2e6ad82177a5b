/*
 * Loads the view's content from a nib stored as an embedded resource, named by default after the
 * concrete type's name. Nibs are cached per type in a static dictionary shared by all instances,
 * so each one is created from the resource only once. Instantiating the nib with this view as
 * owner connects the ContentView outlet, whose setter swaps in the new view, sized to the bounds
 * and set to resize with them. Frame and Layout re-apply the bounds to the content view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
    [Register("CANibContentView")]
    public class CANibContentView : CABackgroundColorView
    {
        /// <summary>
        /// Keyed by GetCacheXibType, and shared by all instances across all subclasses.
        /// </summary>
        private static readonly Dictionary<Type, NSNib> _nibContainer = new Dictionary<Type, NSNib>();

        private NSView _contentView;

        #region .ctor

        public CANibContentView()
        {
            Initialize();
        }

        public CANibContentView(RectangleF frame) : base(frame)
        {
            Initialize();
        }

        public CANibContentView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public CANibContentView(NSCoder coder) : base(coder)
        {
            Initialize();
        }
        #endregion

        #region methods

        private void Initialize()
        {
            // Runs from every constructor, so overrides of LoadContentView, GetXibName and
            // GetCacheXibType execute before the derived constructor body.
            LoadContentView();
        }

        protected virtual void LoadContentView()
        {
            NSNib nib = null;
            var xibType = GetCacheXibType();
            if (!_nibContainer.TryGetValue(xibType, out nib))
            {
                // On a cache miss the nib is built from the resource named by GetXibName in the
                // concrete type's assembly, then cached.
                nib = NibEmbeddedResourceHelper.Create(GetType().Assembly, GetXibName(), null);
                _nibContainer.Add(xibType, nib);
            }

            NSArray objects = null;
            // This instance is the owner, so outlets such as ContentView are assigned on it during
            // instantiation.
            nib.InstantiateNibWithOwner(this, out objects);

            if (objects != null)
            {
                // Only the managed wrapper for the top-level object array is disposed.
                objects.Dispose();
            }
        }

        protected virtual string GetXibName()
        {
            // By default the resource name is the type's simple name.
            return GetCacheXibType().Name;
        }

        /// <summary>
        /// Subclasses can return a shared type so that they reuse one cached nib.
        /// </summary>
        protected virtual Type GetCacheXibType()
        {
            return GetType();
        }
        #endregion

        #region Properties

        [Outlet]
        public NSView ContentView
        {
            get
            {
                return _contentView;
            }
            set
            {
                // Any previous content view is detached before the new one is installed.
                if (_contentView != null)
                {
                    _contentView.RemoveFromSuperview();
                    _contentView = null;
                }

                _contentView = value;
                _contentView.Frame = Bounds;
                // Keeps the content filling the view as it resizes.
                _contentView.AutoresizingMask = ViewHelper.FillResizeMask();
                AddSubview(_contentView);
            }
        }
        #endregion

        #region Methods

        public override RectangleF Frame
        {
            get
            {
                return base.Frame;
            }
            set
            {
                base.Frame = value;
                if (ContentView != null)
                {
                    // Resizes the content at once when the frame is set directly.
                    ContentView.Frame = Bounds;
                }
            }
        }

        public override void Layout()
        {
            if (ContentView != null)
            {
                ContentView.Frame = Bounds;
            }

            base.Layout();
        }
        #endregion
    }
}
