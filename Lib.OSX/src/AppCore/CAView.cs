/*
 * An NSView subclass that reports its lifecycle to an optional observer held only by weak
 * reference: moving to a window, frame assignment, and the points before and after layout. Each
 * notification is skipped while no observer is set or after it has been collected. The Frame
 * getter logs any exception from the native frame and falls back to a 100×100 rect at the origin.
 * Tag is stored in a managed field and exported as the Objective-C tag selector.
 */
using System;
using MonoMac.AppKit;
using System.Drawing;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
    public class CAView : NSView
    {
        public CAView ()
        {

        }

        public CAView(RectangleF frame)
            : base(frame)
        {
            
        }

        public CAView (IntPtr handle) : base (handle)
        {
            
        }

        public CAView (NSCoder coder) : base (coder)
        {
        }

        #region IKnowViewLifeCircle
        /// <summary>
        /// Weak, so the observer must be kept alive elsewhere; the view never extends its lifetime.
        /// </summary>
        WeakReference<IKnowViewLifeCircle> _weakLifeCircleObserver;

        public IKnowViewLifeCircle LifeCircleObserver 
        {
            get
            {
                if (_weakLifeCircleObserver == null)
                {
                    return null;
                }
                IKnowViewLifeCircle target;
                _weakLifeCircleObserver.TryGetTarget(out target);
                return target;
            }
            set
            {
                if (value == null)
                {
                    _weakLifeCircleObserver = null;
                }
                _weakLifeCircleObserver = new WeakReference<IKnowViewLifeCircle>(value);
            }
        }

        public override void ViewDidMoveToWindow ()
        {
            base.ViewDidMoveToWindow ();
            IKnowViewLifeCircle lifeCircle = null;
            if(_weakLifeCircleObserver != null
                && _weakLifeCircleObserver.TryGetTarget(out lifeCircle))
            {
                lifeCircle.ViewDidMoveToWindow(this);
            }
        }

        public override RectangleF Frame {
            get {
                try
                {
                return base.Frame;
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex);
                }

                return new RectangleF(0, 0, 100, 100);
            }
            set {
                // The base frame is set before notifying, so ViewSizeChanged sees the new size.
                base.Frame = value;

                IKnowViewLifeCircle lifeCircle = null;
                if (_weakLifeCircleObserver != null
                    && _weakLifeCircleObserver.TryGetTarget (out lifeCircle)) {
                    lifeCircle.ViewSizeChanged (this);
                }
            }
        }

        public override void Layout ()
        {
            // The observer is resolved once into a strong local, so the same instance gets both
            // ViewWillLayout and ViewDidLayout and cannot be collected between them.
            IKnowViewLifeCircle lifeCircle = null;
            if(_weakLifeCircleObserver != null
                && _weakLifeCircleObserver.TryGetTarget(out lifeCircle))
            {
                lifeCircle.ViewWillLayout(this);
            }
            base.Layout ();
            if (lifeCircle != null)
                lifeCircle.ViewDidLayout(this);
        }
        #endregion

        #region for Xamarin.Mac bug. tag property will not generate Selector in objc
        int _tag;
        [Export("tag")] public int Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        #endregion
    }
}
