/*
 * Shows a web page over a window and turns the user's choice into an integer result. ShowPopup
 * covers the window's content view with this controller's view, and ResultAsync hands out a task
 * backed by the same TaskCompletionSource. The web view's load delegate reports each navigation: a
 * URL holding the link marker followed by a number completes the task with that number, while
 * Remove completes it with 0 and Back with null. DissmisPopup detaches the delegate and view,
 * completes with null if nothing else did, and drops the source so the next show starts a fresh
 * one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX;
using Lib.OSX.AppCore;
using static App.JalvaVan.OSX.Resources;
using MonoMac.WebKit;
using System.Reflection;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("TUPopupFileBrowserViewController")]
    public class PopupFileBrowserViewController : CANibViewController
    {
        #region Constants
        /// <summary>
        /// Searched for in the lower-cased URL; the text after it must parse entirely as an int.
        /// Example: ".../document/link/42" yields 42, while ".../document/link/42?x=1" fails to
        /// parse and completes nothing.
        /// </summary>
        private const string PathIdentifier = "/document/link/";
        #endregion
        #region Members
        /// <summary>
        /// Shared by ShowPopup, ResultAsync and the handlers; TrySetResult means only the first
        /// outcome counts and later ones are ignored.
        /// </summary>
        private System.Threading.Tasks.TaskCompletionSource<int?> _tcs;
        /// <summary>
        /// Assigned by LoadingHubView.Show through ref, and hidden when a load finishes or fails
        /// and on dismissal.
        /// </summary>
        private LoadingHubView _loadingHubView;
        private BrowserFilePickerFieldViewModel _viewModel;
        #endregion

        public PopupFileBrowserViewController() : base(typeof(PopupFileBrowserView), null)
        {
        }

        public BrowserFilePickerFieldViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Setting the model loads its StartURI and sets the title at once, so the WebView
                // outlet must already be connected.
                _viewModel = value;
                SyncView();
            }
        }

        #region Override
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            View.WantsLayer = true;

            ButtonRemove.SetImageResource("App.JalvaVan.OSX.Resources.Delete_gray.png", this.GetType().Assembly);
            ButtonBack.SetImageResource("App.JalvaVan.OSX.Resources.Back.png", this.GetType().Assembly);

            ButtonRemove.Insets = Sizes.INSETS_BTN_TOOLBAR;
            ButtonBack.Insets = Sizes.INSETS_BTN_TOOLBAR;

            // The delegate holds the controller only through a weak reference, so it does not keep
            // the controller alive.
            WebView.FrameLoadDelegate = new MyWebFrameLoadDelegate(this);

            // Fixed user agent string sent with every request from this web view.
            WebView.CustomUserAgent = "Mozilla/5.0 AppleWebKit/600.5.17 Version/8.0.5 Safari/600.5.17";
        }

        public override void UpdateTitleView()
        {
            base.UpdateTitleView();
            if (TextFieldTitle != null && ViewModel != null)
            {
                TextFieldTitle.StringValue = ViewModel.Label;
            }
        }

        private void SyncView()
        {
            if(ViewModel == null)
            {
                return;
            }
            WebView.MainFrameUrl = ViewModel.StartURI;
            Title = this.ViewModel.Label;
            
        }

        public override void ViewDidMoveToWindow(NSView view)
        {
            base.ViewDidMoveToWindow(view);

            // Handlers are detached first so repeated moves never attach them twice; they are
            // attached again only while the view is in a window.
            ButtonBack.Clicked -= OnButtonBackClicked;
            ButtonRemove.Clicked -= OnButtonRemoveClicked;

            if(View.Window != null)
            {
                ButtonBack.Clicked += OnButtonBackClicked;
                ButtonRemove.Clicked += OnButtonRemoveClicked;
            }
        }

        #region WebView Delegate
        //Note: because the DOM may not be available
        //	(that's why the frame is loading)
        //We cannot get the current data at here.
        private void OnWebViewStartedProvisionalLoad(WebView webview)
        {
            try
            {
                // The loading overlay stays until the load finishes or fails.
                LoadingHubView.Show(ref _loadingHubView, webview);
                // Reads the web view's current main frame URL rather than anything from the frame
                // being loaded.
                string url = this.WebView.MainFrameUrl;
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                // Lower-casing lets the marker match regardless of the URL's letter case.
                var path = url.ToLower();
                if (!path.Contains(PathIdentifier))
                {
                    return;
                }
                // Takes everything after the first occurrence of the marker. Example:
                // ".../document/link/42" gives "42".
                var idStr = path.Substring(path.IndexOf(PathIdentifier, StringComparison.Ordinal) + PathIdentifier.Length);
                int id;
                if (int.TryParse(idStr, out id))
                {
                    // A pick completes the task but neither stops the navigation nor closes the
                    // popup.
                    _tcs.TrySetResult(id);
                }
            }
            catch(Exception ex)
            {
                // Errors are written to the console and not rethrown from the delegate callback.
                Console.WriteLine(ex);
            }
        }

        private void OnButtonRemoveClicked(object sender, EventArgs e)
        {
            if (_tcs != null)
            {
                // Completes with 0, which callers can tell apart from null for Back and from a
                // parsed id.
                _tcs.TrySetResult(0);
            }
        }
        private void OnButtonBackClicked(object sender, EventArgs e)
        {
            if (_tcs != null)
            {
                _tcs.TrySetResult(null);
            }
        }
        #endregion
        #endregion

        public void ShowPopup(NSWindow window)
        {
            // Reuses a source already created by ResultAsync, so a caller that awaited before
            // showing still receives this popup's result.
            if (_tcs == null)
            {
                _tcs = new TaskCompletionSource<int?>();
            }
            var parent = window.ContentView;
            var view = View;
            // Installed again here because DissmisPopup clears it, which lets the same controller
            // be shown more than once.
            WebView.FrameLoadDelegate = new MyWebFrameLoadDelegate(this);
            // The fill mask and parent bounds keep the popup covering the whole window as it
            // resizes.
            view.AutoresizingMask = ViewHelper.FillResizeMask();
            view.Frame = parent.Bounds;
            parent.AddSubview(view);
        }

        public void DissmisPopup()
        {
            WebView.FrameLoadDelegate = null;
            View.RemoveFromSuperview();
            LoadingHubView.Hide(_loadingHubView);
            // Awaiters finish with null when the popup closes without a pick; after a pick this
            // call has no effect.
            _tcs.TrySetResult(null);
            // Dropping the source makes the next ShowPopup or ResultAsync create a fresh task.
            _tcs = null;
        }

        #region Delegate
        #region WebView Delegate
        private class MyWebFrameLoadDelegate : WebFrameLoadDelegate
        {
            /// <summary>
            /// Weak so the web view's delegate does not keep the controller alive.
            /// </summary>
            private readonly WeakReference _weakParent;
            public MyWebFrameLoadDelegate(PopupFileBrowserViewController parent)
            {
                this._weakParent = new WeakReference(parent);
            }

            public PopupFileBrowserViewController Parent
            {
                get
                {
                    return (PopupFileBrowserViewController)(_weakParent.Target);
                }
            }
            public override void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
            {
                var parent = Parent;
                // Skips callbacks that arrive after the controller was collected or its native
                // object was released.
                if ((parent == null) || (parent.Handle == IntPtr.Zero))
                {
                    return;
                }
                parent.OnWebViewStartedProvisionalLoad(sender);
            }

            public override void FinishedLoad(WebView sender, WebFrame forFrame)
            {
                var parent = Parent;
                if ((parent == null) || (parent.Handle == IntPtr.Zero))
                {
                    return;
                }
                parent.OnWebViewFinishedLoad(sender);
            }

            /// <summary>
            /// Failures are routed to FinishedLoad so the loading overlay is hidden whatever the
            /// outcome.
            /// </summary>
            public override void FailedProvisionalLoad(WebView sender, NSError error, WebFrame forFrame)
            {
                FinishedLoad(sender, forFrame);
            }

            public override void FailedLoadWithError(WebView sender, NSError error, WebFrame forFrame)
            {
                FinishedLoad(sender, forFrame);
            }
        }

        private void OnWebViewFinishedLoad(WebView webview)
        {
            LoadingHubView.Hide(_loadingHubView);
        }


        #endregion
        #endregion

        public Task<int?> ResultAsync()
        {
            // Whether called before or after ShowPopup, this returns the same task until
            // DissmisPopup clears the source.
            if (_tcs == null)
            {
                _tcs = new System.Threading.Tasks.TaskCompletionSource<int?>();
            }
            return _tcs.Task;
        }

        [Outlet]
        private CAButton ButtonBack { get; set; }

        [Outlet]
        private CAButton ButtonRemove { get; set; }

        [Outlet]
        private NSTextField TextFieldTitle { get; set; }

        [Outlet]
        private WebView WebView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (ButtonRemove != null)
            {
                ButtonRemove.Dispose();
                ButtonRemove = null;
            }
            if (ButtonBack != null)
            {
                ButtonBack.Dispose();
                ButtonBack = null;
            }
            if (WebView != null)
            {
                WebView.Dispose();
                WebView = null;
            }
            if (TextFieldTitle != null)
            {
                TextFieldTitle.Dispose();
                TextFieldTitle = null;
            }
        }
    }
}
