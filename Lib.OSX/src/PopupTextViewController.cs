/*
 * Shows a full-window text popup and reports the final text through a task. ShowAsync fills the
 * header and text view, then adds the controller's view over the window's content view. It returns
 * a task that Commit completes with the text view's current value, and Commit also removes the
 * view. Both the back button and the commit button run Commit, so closing the popup always yields
 * the text rather than a cancellation.
 */
using System;
using System.CodeDom.Compiler;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;
using Lib.Common;
using System.Drawing;
using System.Threading.Tasks;
using Lib.OSX.WeakSubscription;
using MonoMac.CoreGraphics;

namespace Lib.OSX
{
    [Register ("PopupTextViewController")]
    public class PopupTextViewController : CANibViewController
    {
        #region DI

        #endregion

        #region Constructors

        /// <summary>
        /// Passes PopupTextView as the view type, which ties this controller's nib view to that
        /// class.
        /// </summary>
        public PopupTextViewController () : base (typeof(PopupTextView), null)
        {
            
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Created on the first ShowAsync call and again after the previous one has completed.
        /// Calls while it is pending return this same task.
        /// </summary>
        private TaskCompletionSource<string> _tcs;
        #endregion

        #region Properties

        [Outlet]
        private HeaderButtonsView HeaderView { get; set; }
        [Outlet]
        private NSTextView TextView { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Disposes the native outlets and clears them, so later use of TextView or HeaderView sees
        /// null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if(TextView != null)
            {
                TextView.Dispose();
                TextView = null;
            }
            if(HeaderView != null)
            {
                HeaderView.Dispose();
                HeaderView = null;
            }
        }

        #endregion

        #region Public methods

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // The text view uses a 17-point system font for every call to ShowAsync.
            TextView.Font = NSFont.SystemFontOfSize(17.0f);
        }

        public override void UpdateTitleView ()
        {
            base.UpdateTitleView();
            // A null Title shows as an empty label.
            HeaderView.LabelTitle.StringValue = Title ?? string.Empty;
        }

        public Task<string> ShowAsync(NSWindow window, NSColor headerColor, string title, string text, bool edittable, bool showBothButtons = false)
        {
            // Weak.WeakAction wraps Commit so the header buttons are given a weak-wrapped action
            // instead of Commit itself.
            HeaderView.LeftHeaderButtonViewModels = new[] { new HeaderButtonViewModel(ButtonTypeEnum.Back, Weak.WeakAction(new Action(Commit)), true) };
            // Replaces the right-hand buttons only when text is editable or both buttons are
            // requested. Otherwise RightHeaderButtonViewModels is left as it is.
            if (showBothButtons || edittable)
            {
                HeaderView.RightHeaderButtonViewModels = new[] { new HeaderButtonViewModel(ButtonTypeEnum.Commit, Weak.WeakAction(new Action(Commit)), true) };
            }

            HeaderView.BackgroundColor = headerColor;
            HeaderView.LabelTitle.StringValue = title ?? string.Empty;
            TextView.Value = text ?? string.Empty;
            Editable = edittable;

            var targetView = View;
            var windowContentView = window.ContentView;
            // Sizes the view to the content view's bounds, and the autoresize mask keeps it
            // filling the window as that resizes.
            targetView.Frame = windowContentView.Bounds;
            targetView.AutoresizingMask = ViewHelper.FillResizeMask();
            windowContentView.AddSubview(targetView);

            // A second ShowAsync before Commit adds the view again but returns the same pending
            // task.
            if (_tcs == null || _tcs.Task.IsCompleted)
            {
                _tcs = new TaskCompletionSource<string>();
            }
            return _tcs.Task;
        }

        public bool Editable
        {
            get { return TextView.Editable; }
            set { TextView.Editable = value; }
        }

        private void Commit()
        {
            // TrySetResult does not throw when the task has already completed, so a repeated
            // Commit leaves the first result in place.
            _tcs.TrySetResult(TextView.Value);
            View.RemoveFromSuperview();
        }

        #endregion
    }
}
