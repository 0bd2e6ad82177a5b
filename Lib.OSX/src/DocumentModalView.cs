/*
 * Shows a document in a web view laid over the key window's content view, with a header whose
 * buttons email, print and, in sign mode, sign it. Show or ShowWithBankMode chooses the loader and
 * mode, then ShowWithData attaches the view and calls StartLoadingFile. StartLoadingFile runs the
 * loader on a background task and hands its (file path, error text) pair to Setup, but only if the
 * view is still attached. The mode flags, loaders, sign view model and _filePath are shared by
 * these steps, and Close detaches the view so a late load result is dropped.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.WebKit;
using System.Threading.Tasks;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
	/// <summary>
	/// Document modal view.
	/// </summary>
	[Register ("DocumentModalView")]
	public class DocumentModalView : CANibContentView
	{
		#region Properties

		[Outlet]
		HeaderButtonsView HeaderView { get; set; }
		[Outlet]
		NSProgressIndicator IndicatorLoading { get; set; }
		[Outlet]
		NSTextField TextFieldErrorMessage { get; set; }
		[Outlet]
		WebView WebView { get; set; }

		string _title;
		string _filePath;
		NSColor _appColor;

		/// <summary>
		/// placeholder to return the view instance without using alloc
		/// </summary>
		/// <value>The new instance.</value>
		public static DocumentModalView NewInstance {
			// Each read builds a fresh view, because the constructor is private.
			get {
				return new DocumentModalView();
			}
		}
        #endregion

		#region Constructor

		DocumentModalView () : base()
		{
		}

		#endregion

		#region Setup

		public void Show(NSColor appColor, string title, Func<Tuple<string, string>> loadFile)
		{
			// Clearing sign mode makes StartLoadingFile call _loadFile and leaves the sign button
			// out of the header.
			_isSignMode = false;
			_loadFile = loadFile;
			ShowWithData (appColor, title);
		}

		#region New BANK SIGN MODE
		public void ShowWithBankMode(NSColor appColor, string title, Func<DocumentProposalSignViewModel, Tuple<string, string>> loadFileWithSign, bool signEnabled)
		{
			_isSignMode = true;
			_isSignEnabled = signEnabled;
			_loadFileWithSign = loadFileWithSign;
			// Starts from an empty view model, so the first load passes a non-null model to the
			// loader before the user has signed anything.
			_signViewModel = new DocumentProposalSignViewModel ();
			ShowWithData (appColor, title);
		}

		private void ShowWithData(NSColor appColor, string title)
		{
			// The key window read here becomes the host in Show; if it has no content view the
			// view is never attached, and IsShowwing later discards the load result.
			var currentWindow = MonoMac.AppKit.NSApplication.SharedApplication.KeyWindow;

			_title = title;
			_appColor = appColor;

			this.HeaderView.BackgroundColor = appColor;
			this.HeaderView.LabelTitle.StringValue = title;
			
			Show (currentWindow);

			StartLoadingFile ();
		}
		#endregion

		bool _isSignMode = false;
		bool _isSignEnabled = false;

		Func<Tuple<string, string>> _loadFile;
		Func<DocumentProposalSignViewModel, Tuple<string, string>> _loadFileWithSign;
		DocumentProposalSignViewModel _signViewModel;
		DocumentProposalSignPopupView _documentProposalSignPopupView;

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			WantsLayer = true;

			HeaderView.LeftHeaderButtonViewModels = new []
				{
					new HeaderButtonViewModel(ButtonTypeEnum.Back, Close, true)
				};
			_isSignMode = false;
			this.TextFieldErrorMessage.Hidden = true;

			WebView.CustomUserAgent = "Mozilla/5.0 AppleWebKit/600.5.17 Version/8.0.5 Safari/600.5.17";
		}

		void SetEmptyHeaderRightButtons()
		{
			HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[0];
		}

		void UpdateHeaderRightButtons(bool enabled)
		{
			var emailButton = new HeaderButtonViewModel(ButtonTypeEnum.Email, SendEmail, enabled);
			var printButton = new HeaderButtonViewModel(ButtonTypeEnum.Print, Print, enabled);
			// The sign button needs both the caller's signEnabled flag and a loaded document; the
			// buttons appear in the order sign, email, print.
			if (_isSignMode) {
				var signButton = new HeaderButtonViewModel (ButtonTypeEnum.Sign, Sign, _isSignEnabled && enabled);
				HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[]
				{
					signButton,
					emailButton,
					printButton
				};
			} else {
				HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[]
				{
					emailButton,
					printButton
				};
			}
		}

		void SetUpAsLoading(bool loading)
		{
			// While loading, the spinner runs, any old error is hidden, the web view is cleared
			// and the header buttons are disabled.
			if (loading) {
				this.IndicatorLoading.Hidden = false;
				this.IndicatorLoading.StartAnimation (this);
				this.TextFieldErrorMessage.Hidden = true;
				this.WebView.MainFrameUrl = string.Empty;
			} else {
				// Clearing the path makes SendEmail and Print return early until Setup stores the
				// new path.
				_filePath = null;
				this.IndicatorLoading.Hidden = true;
				this.IndicatorLoading.StopAnimation (this);
				this.TextFieldErrorMessage.Hidden = false;
			}

			UpdateHeaderRightButtons(!loading);
		}
		#endregion

		#region Actions

		void Close()
		{
			// The load delegate is detached and the page blanked before removal; afterwards
			// IsShowwing is false, so a pending load is not shown.
			this.WebView.WeakFrameLoadDelegate = null;
			this.WebView.MainFrameUrl = "about:blank";
			RemoveFromSuperview ();
		}

		bool IsShowwing()
		{
			var handler = this.Handle;
			// A zero handle means the native view is gone, so it counts as not showing.
			if (handler == IntPtr.Zero) {
				return false;
			}
			return this.Superview == null ? false : true;
		}

		void SendEmail()
		{
			var filePath = _filePath;
			if (string.IsNullOrEmpty (filePath))
				return;
			
			PlatformUtils.SendDocumentWithEmail (_title, _filePath);
		}

		void Sign()
		{
			ShowSignModal ();
		}

		async void ShowSignModal()
		{
			var currentWindow = MonoMac.AppKit.NSApplication.SharedApplication.KeyWindow;
			if (currentWindow.ContentView == null)
				return;

			// The popup is built once and reused across sign attempts, keeping the colour it was
			// first given.
			if (_documentProposalSignPopupView == null) {
				_documentProposalSignPopupView = new DocumentProposalSignPopupView (_appColor);
			}
			_signViewModel = await _documentProposalSignPopupView.ShowAsync (currentWindow, null);

			// A null result means the popup was dismissed, so nothing reloads and the current
			// document stays.
			if (_signViewModel == null || currentWindow == null)
				return;

			// Commas and periods are stripped before the loader sees the model, so "12.34,56"
			// becomes "123456".
			if (_signViewModel.BankAccountSortCode != null) {
				_signViewModel.BankAccountSortCode = _signViewModel.BankAccountSortCode.Replace (",", string.Empty);
				_signViewModel.BankAccountSortCode = _signViewModel.BankAccountSortCode.Replace (".", string.Empty);
			}
			if (_signViewModel.BankAccountNumber != null) {
				_signViewModel.BankAccountNumber = _signViewModel.BankAccountNumber.Replace (",", string.Empty);
				_signViewModel.BankAccountNumber = _signViewModel.BankAccountNumber.Replace (".", string.Empty);
			}

			StartLoadingFile();
		}

		async void StartLoadingFile()
		{
			// The loader runs on a thread-pool task; Item1 is the file path and Item2 the error
			// text.
			SetUpAsLoading (true);

			string filePath = null;
			string errorText = null;

			Tuple<string, string> pair = null;
			if (_isSignMode) {
				pair = await Task.Run<Tuple<string,string>> (() => _loadFileWithSign (_signViewModel));
			} else {
				pair = await Task.Run<Tuple<string,string>> (_loadFile);
			}

			filePath = pair.Item1;
			errorText = pair.Item2;

			if (IsShowwing () == true) {
				Setup (filePath, errorText);
			}
		}

		void Print()
		{
			var filePath = _filePath;
			if (string.IsNullOrEmpty (filePath))
				return;
			
			// A non-PDF file is copied into the temp folder under the same base name with a .pdf
			// extension, replacing any earlier copy, and that copy is opened; for example,
			// report.html becomes report.pdf there.
			if (System.IO.Path.GetExtension (filePath) != ".pdf") {
				filePath = System.IO.Path.Combine (System.IO.Path.GetTempPath (), System.IO.Path.GetFileNameWithoutExtension (filePath) + ".pdf");
				NSError error;
				if (System.IO.File.Exists (filePath))
					System.IO.File.Delete (filePath);
				MonoMac.Foundation.NSFileManager.DefaultManager.Copy (_filePath, filePath, out error);
			}
			
			PlatformUtils.Open (filePath);
		}

		void Show(NSWindow window)
		{
			// Nothing is attached when the window has no content view; otherwise the view fills
			// the content view's bounds.
			if (window.ContentView == null)
				return;


			var parentView = window.ContentView;
			if (parentView == null)
				return;

			Frame = parentView.Bounds;
			parentView.AddSubview (this);
		}

		void Setup (string filePath, string errorText)
		{
			// SetUpAsLoading(false) clears _filePath and reveals the error field, so the path must
			// be stored after it and the error field hidden again on success.
			SetUpAsLoading (false);

			_filePath = filePath;

			// A null or empty error text means success: the path is loaded and the header buttons
			// are enabled. Otherwise the error text is shown and the buttons stay disabled.
			var doc = string.IsNullOrEmpty(errorText);
			DebugUtils.WriteLine ("DocumentModalView: {0} - {1}", _filePath, doc);
			if (doc == true) {
				this.WebView.MainFrameUrl = _filePath ?? string.Empty;
				this.TextFieldErrorMessage.Hidden = true;
			} else {
				this.TextFieldErrorMessage.StringValue = errorText ?? string.Empty;
				this.TextFieldErrorMessage.Hidden = false;
			}

			UpdateHeaderRightButtons(doc);
		}
		#endregion

		#region Dispose

		void ReleaseDesignerOutlets()
		{
			// Each outlet is disposed and set to null, so calling this a second time does nothing.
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
	}
}
