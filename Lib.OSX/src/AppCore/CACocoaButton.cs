using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Lib.OSX.AppCore
{
    /// <summary>
    /// C a cocoa button.
    /// </summary>
    [Register("CACocoaButton")]
    public class CACocoaButton : NSButton
    {
        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="Lib.OSX.AppCore.CACocoaButton"/> class.
        /// </summary>
        public CACocoaButton()
        {
            Intialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Lib.OSX.AppCore.CACocoaButton"/> class.
        /// </summary>
        /// <param name="handle">Handle.</param>
        public CACocoaButton(IntPtr handle): base (handle)
        {
            Intialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Lib.OSX.AppCore.CACocoaButton"/> class.
        /// </summary>
        /// <param name="coder">Coder.</param>
        public CACocoaButton(NSCoder coder) : base (coder)
        {
            Intialize();
        }

        #endregion

        #region events

        /// <summary>
        /// Clicked event.
        /// </summary>
        public event EventHandler Clicked;

        #endregion

        #region methods

        #region cococa

        /// <summary>
        /// Keeps whatever action and target the base button had, then points the real action at a
        /// no-op selector; the stored pair is invoked from MouseDown instead.
        /// </summary>
        private void Intialize()
        {
            _action = base.Action;
            _target = base.Target;

            base.Action = new Selector("CACocoaButton_OnClicked:");
        }

        public override void ViewDidMoveToWindow()
        {
            // The real target is set to this view only while it is in a window and cleared when it
            // leaves one.
            base.ViewDidMoveToWindow();

            if (Window == null)
            {
                base.Target = null;
            }
            else
            {
                base.Target = this;
            }
        }

        private string _lastKey;

        public async void SetImageResource(string key, object state)
        {
            // A repeated request for the key already asked for is ignored; an image loaded for an
            // older key is dropped if a newer key was requested.
            if (_lastKey == key)
            {
                return;
            }

            _lastKey = key;

            var image = await ImageLoaderManger.ResourceImageLoader.LoadAsync(key, state);
            if (key == _lastKey)
            {
                Image = image;
            }
        }

        /// <summary>
        /// Exported under the selector set in Intialize; doing nothing here keeps the base button's
        /// own action dispatch from doing anything.
        /// </summary>
        [Export("CACocoaButton_OnClicked:")]
        private void OnClicked(NSObject obj)
        {
            // Do nothing, just intertupt NVView's default handler;
        }

        #endregion

        #region geometry
        /// <summary>
        /// Action and Target are redirected to private fields so callers set the pair that
        /// MouseDown invokes, not the base button's.
        /// </summary>
        public override Selector Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        private Selector _action;

        public override void MouseDown(NSEvent theEvent)
        {
            // The base MouseDown runs first; the stored action and Clicked are raised after it,
            // and only while the button is enabled and the press was released inside it.
            base.MouseDown(theEvent);

            if (!Enabled)
            {
                return;
            }

            var upEvent = NSApplication.SharedApplication.CurrentEvent;
            if (upEvent != null && !Bounds.Contains(ConvertPointFromView(upEvent.LocationInWindow, null)))
            {
                return;
            }

            if (_action != null && _target != null)
            {
                // The stored action is sent to the stored target once the press is released inside the button.
                _target.PerformSelector(_action, this, 0);
            }


            var handler = Clicked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override MonoMac.Foundation.NSObject Target
        {
            get
            {
                return _target;
            }
            set
            {
                _target = value;
            }
        }

        private NSObject _target;

        #endregion

        #endregion
    }
}
