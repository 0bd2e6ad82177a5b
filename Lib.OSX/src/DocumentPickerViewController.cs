/*
 * Shows a web page over a window's content and reports a chosen document id through a task.
 * ShowPopup attaches the view and loads the base URL with the cached id appended. A frame-load
 * delegate forwards each navigation start. When the requested URL contains the document link path
 * followed by an integer, that integer becomes the result and the overlay is dismissed. Remove
 * resolves with 0 and Back with the id passed in. ResultAsync works whether it is called before or
 * after ShowPopup, because both create the shared completion source on first use.
 */
using System;
using System.Threading.Tasks;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.WebKit;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
	[Register("DocumentPickerViewController")]
	public partial class DocumentPickerViewController : CANibViewController
	{
		/// <summary>
		/// This marker is searched for in the lowercased URL. It therefore matches regardless of
		/// the URL's letter case.
		/// </summary>
		private const string PathIdentifier = "/document/link/";

		/// <summary>
		/// ShowPopup, ResultAsync and SetResultAndClose share this source. DoDissmisPopup clears
		/// it, so the next show hands out a fresh task.
		/// </summary>
		private TaskCompletionSource<int?> _tcs;
		private string _title;
		private string _wordPickUrl;
		/// <summary>
		/// This id is both appended to the page URL and returned unchanged when Back is pressed.
		/// </summary>
		private int _cachedDocumentId;
		private LoadingHubView _loadingHubView;

		public DocumentPickerViewController(string title, string wordPickUrl, int documentId, NSColor tintColor)
			: base(typeof(DocumentPickerView), null)
		{
			_cachedDocumentId = documentId;
			_title = title;
			_wordPickUrl = wordPickUrl;
			// Outlets can still be null at construction. UpdateTitleView applies the stored title
			// again once they exist.
			if (TextFieldTitle != null) {
				TextFieldTitle.StringValue = title;
			}
			if (viewHeader != null) {
				viewHeader.BackgroundColor = tintColor;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			ButtonRemove.SetImageResource("Lib.OSX.Resources.Delete_gray.png", GetType().Assembly);
			ButtonBack.SetImageResource("Lib.OSX.Resources.Back.png", GetType().Assembly);
			ButtonRemove.Insets = CommonResources.Sizes.INSETS_BTN_TOOLBAR;
			ButtonBack.Insets = CommonResources.Sizes.INSETS_BTN_TOOLBAR;
			WebView.FrameLoadDelegate = new MyWebFrameLoadDelegate(this);
			WebView.CustomUserAgent = "Mozilla/5.0 AppleWebKit/600.5.17 Version/8.0.5 Safari/600.5.17";
		}

		public override void ViewDidMoveToWindow(NSView view)
		{
			base.ViewDidMoveToWindow(view);
			// Removing the handlers first keeps them from stacking up when the view moves between
			// windows. They are added back only while the view sits in a window.
			ButtonBack.Clicked -= OnButtonBackClicked;
			ButtonRemove.Clicked -= OnButtonRemoveClicked;
			if (View.Window != null) {
				ButtonBack.Clicked += OnButtonBackClicked;
				ButtonRemove.Clicked += OnButtonRemoveClicked;
			}
		}

		public override void UpdateTitleView()
		{
			base.UpdateTitleView();
			if (TextFieldTitle != null
				&& _title != null) {
				TextFieldTitle.StringValue = _title;
			}
		}

		private void SyncView()
		{
			// The id is appended as text. For example, id 42 produces the base URL followed by
			// "42".
			var url = _wordPickUrl + _cachedDocumentId;
			WebView.MainFrameUrl = url;
		}

		public void ShowPopup(NSWindow window)
		{
			if (_tcs == null) {
				_tcs = new TaskCompletionSource<int?>();
			}
			var parent = window.ContentView;
			var view = View;
			view.AutoresizingMask = Lib.OSX.AppCore.ViewHelper.FillResizeMask();
			view.Frame = parent.Bounds;
			parent.AddSubview(view);
			// The delegate is created again here because DoDissmisPopup clears it on every
			// dismissal.
			WebView.FrameLoadDelegate = new MyWebFrameLoadDelegate(this);
			SyncView();
		}

		/// <summary>
		/// Loading is stopped and the delegate detached before the view is removed, so no further
		/// load callbacks reach this controller.
		/// </summary>
		private void DoDissmisPopup() {
			WebView.MainFrame.StopLoading();
			WebView.FrameLoadDelegate = null;
			LoadingHubView.Hide(_loadingHubView);
			View.RemoveFromSuperview();
			_tcs = null;
		}

		public Task<int?> ResultAsync()
		{
			if (_tcs == null) {
				_tcs = new TaskCompletionSource<int?>();
			}
			return _tcs.Task;
		}

		private void OnWebViewStartedProvisionalLoad(WebView webview)
		{
			try {
				LoadingHubView.Show(ref _loadingHubView, webview);
				var url = WebView.MainFrameUrl;
				if (string.IsNullOrEmpty(url)) {
					return;
				}
				var lowerUrl = url.ToLower();
				if (!lowerUrl.Contains(PathIdentifier)) {
					return;
				}
				// Example: ".../document/link/57" yields "57", which parses to 57. If anything
				// follows the digits, such as "57?x=1", TryParse fails and navigation simply
				// continues.
				var urlId = lowerUrl.Substring(lowerUrl.IndexOf(PathIdentifier, StringComparison.InvariantCulture) + PathIdentifier.Length);
				int id;
				var success = int.TryParse(urlId, out id);
				if (success) {
					SetResultAndClose(id);
				}
			} catch {}
		}

		private void SetResultAndClose(int id)
		{
			if (_tcs != null) {
				// TrySetResult does not throw if the task is already complete.
				_tcs.TrySetResult(id);
			}
			DoDissmisPopup();
		}

		private void OnWebViewFinishedLoad(WebView webview)
		{
			LoadingHubView.Hide(_loadingHubView);
		}

		private void OnButtonRemoveClicked(object sender, EventArgs e)
		{
			SetResultAndClose(0);
		}

		private void OnButtonBackClicked(object sender, EventArgs e)
		{
			SetResultAndClose(_cachedDocumentId);
		}

		private class MyWebFrameLoadDelegate : WebFrameLoadDelegate
		{
			/// <summary>
			/// The parent is held only weakly, and each callback first checks that it is still
			/// reachable and that its native handle is non-zero.
			/// </summary>
			private readonly WeakReference _weakParent;

			public MyWebFrameLoadDelegate(DocumentPickerViewController parent)
			{
				_weakParent = new WeakReference(parent);
			}

			public DocumentPickerViewController Parent {
				get { return _weakParent.Target as DocumentPickerViewController; }
			}

			public override void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
			{
				var parent = Parent;
				if (parent == null || parent.Handle == IntPtr.Zero) {
					return;
				}
				parent.OnWebViewStartedProvisionalLoad(sender);
			}

			public override void FinishedLoad(WebView sender, WebFrame forFrame)
			{
				var parent = Parent;
				if (parent == null || parent.Handle == IntPtr.Zero) {
					return;
				}
				parent.OnWebViewFinishedLoad(sender);
			}
		}

	}
}
