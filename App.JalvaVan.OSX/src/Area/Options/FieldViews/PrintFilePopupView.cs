/*
 * Shows a file in an embedded web view inside a popup that covers a window's content view, with
 * Back, Email and Print header buttons. Show adds the view over the window, and AwakeFromNib wires
 * the header buttons and starts in the loading state. Setup later ends loading and either loads
 * the file path or shows an error text. The stored path and title are shared by SendEmail and
 * Print, which do nothing until Setup has supplied a non-empty path. Close returns to loading,
 * detaches the web view's frame delegate, blanks the page and removes the view.
 */
using Lib.OSX;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using MonoMac.Foundation;
using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
	[Register("PrintFilePopupView")]
	public class PrintFilePopupView : CANibContentView
	{
		public PrintFilePopupView()
		{
		}

		protected override void LoadContentView ()
		{
			// The layer is requested before the base call, so it is already on when the nib
			// content is loaded.
			WantsLayer = true;
			base.LoadContentView ();
		}

		#region Override Apis
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib();
			this.HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[]
			{
				new HeaderButtonViewModel(ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction(new Action(Close)), true )
			};
			this.HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[]
			{
				new HeaderButtonViewModel(ButtonTypeEnum.Email, Lib.OSX.WeakSubscription.Weak.WeakAction(new Action(SendEmail)), true ),
				new HeaderButtonViewModel(ButtonTypeEnum.Print, Lib.OSX.WeakSubscription.Weak.WeakAction(new Action(Print)), true ),
			};
			// The row starts with the spinner running and the error field hidden until Setup is
			// called.
			SetUpAsLoading (true);
			this.WebView.CustomUserAgent = "Mozilla/5.0 AppleWebKit/600.5.17 Version/8.0.5 Safari/600.5.17";
		}
		
		public void SetUpAsLoading(bool loading)
		{
			if (loading)
			{
				this.IndicatorLoading.Hidden = false;
				this.IndicatorLoading.StartAnimation(this);
				this.TextFieldErrorMessage.Hidden = true;
			}
			else
			{
				// Leaving the loading state clears the stored path, so Setup must assign its path
				// after this call or Email and Print would see none.
				_filePath = null;
				this.IndicatorLoading.Hidden = true;
				this.IndicatorLoading.StopAnimation(this);
				this.TextFieldErrorMessage.Hidden = false;
			}
		}
		#endregion
		
		#region Outlets
		[Outlet]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		NSProgressIndicator IndicatorLoading { get; set; }

		[Outlet]
		NSTextField TextFieldErrorMessage { get; set; }
		[Outlet]
		MonoMac.WebKit.WebView WebView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (TextFieldErrorMessage != null) {
				TextFieldErrorMessage.Dispose ();
				TextFieldErrorMessage = null;
			}

			if (WebView != null) {
				WebView.Dispose ();
				WebView = null;
			}

			if (IndicatorLoading != null) {
				IndicatorLoading.Dispose ();
				IndicatorLoading = null;
			}
		}
		#endregion
		
		#region Public methods
		public void Close()
		{
			this.SetUpAsLoading(true);
			// The frame delegate is detached before the page is replaced with about:blank, so that
			// navigation is not reported to it.
			WebView.WeakFrameLoadDelegate = null;
			WebView.MainFrameUrl = "about:blank";
			this.RemoveFromSuperview();
		}

		public bool IsShowwing()
		{
			// False when the native handle is gone or the view has no superview, true otherwise.
			return (this.Handle == IntPtr.Zero) || (this.Superview == null) ? false : true;
		}

		public void SendEmail()
		{
			var filePath = _filePath;
			if (string.IsNullOrEmpty(filePath))
				return;
			PlatformUtils.SendDocumentWithEmail (_title, _filePath);
		}

		public void Print()
		{
			var filePath = _filePath;
			if (string.IsNullOrEmpty(filePath))
				return;
			PlatformUtils.Open (filePath);
		}

		public void Show(NSWindow window)
		{
			if (window.ContentView == null)
				return;
			var container = window.ContentView;
			if (container == null)
				return;
			// Fills the container's bounds and resizes along with it.
			this.Frame = container.Bounds;
			this.AutoresizingMask = ViewHelper.FillResizeMask();
			container.AddSubview(this);
		}

		public void Setup(string filePath, string errorText)
		{
			this.SetUpAsLoading (false);
			_filePath = filePath;
			if (string.IsNullOrWhiteSpace(errorText))
			{
				// With no error text, the path is loaded as the main frame URL, and a null path
				// becomes an empty string. With error text, the web view keeps its current page
				// and only the message shows.
				WebView.MainFrameUrl = filePath ?? string.Empty;
				TextFieldErrorMessage.Hidden = true;
			}
			else
			{
				TextFieldErrorMessage.StringValue = errorText ?? string.Empty;
				TextFieldErrorMessage.Hidden = false;
			}
		}

		public void SetTitle(string title)
		{
			_title = title;
			HeaderView.LabelTitle.StringValue = title;
		}
		#endregion

		#region Private fields
		string _filePath;

		string _title;
		#endregion
	}
}
