/*
 * Shows a document preview overlay over a window and wires its header buttons to caller-supplied
 * callbacks. Begin attaches the view to the window's content view, builds the subviews, stores the
 * callbacks and shows an empty document through ShowFile. ShowFile loads a PDF from a local path
 * and rebuilds the right header buttons from stored permission flags. ShowBusyIndicator rebuilds
 * the same buttons, disabling all of them while busy. The buttons lead to DoDownload, the revert
 * callback and DoUpload, and the back button leads to DoHide. Begin must run before ShowFile,
 * ShowBusyIndicator or ShowScreenError, because their subviews only exist after it.
 */
using System;
using Lib.Common.DocPicker;
using MonoMac.AppKit;
using MonoMac.Foundation;
using IO = System.IO;

namespace Lib.OSX
{
	public class DocPickerTool: NSView, IDocPickerTool
	{
		NSWindow _window;
		NSColor _tintColor;
		
		HeaderButtonsView _headerView;
		MonoMac.PdfKit.PdfView _pdfViewerView;

		Action<string> _uploadProvider;
		Action _revertProvider;
		Func<string> _downloadProvider;
		Action _closeProvider;

		string _title;
		bool _isWordFile;
		string _url;

		NSView _wrapView;
		NSLabel _lbTextError;
		LoadingHubView _loadingHubView;

		/// <summary>
		/// Only stores the window and tint; no subviews exist until Begin calls ShowInParentView.
		/// </summary>
		public DocPickerTool (NSWindow window, NSColor tintColor):base()
		{
			this._window = window;
			this._tintColor = tintColor;
		}
			

		/// <summary>
		/// Builds a dimmed backdrop, a wrap view inset 47/47/25/25 by ConstraintFactory.Padding, a
		/// 62-point header pinned to the wrap view's top, the PDF view filling the space below it,
		/// and a centred error label drawn over both.
		/// </summary>
		void SetupView()
		{
			this.WantsLayer = true;
			// The layer exists only because WantsLayer was set first; white 0 with alpha 0.2 is a
			// translucent black over the window content.
			this.Layer.BackgroundColor = NSColor.FromWhite (0,0.2f).CGColor;

			_wrapView = new NSView () { TranslatesAutoresizingMaskIntoConstraints = false };
			this.AddSubview (_wrapView);
			this.AddConstraints (ConstraintFactory.Padding (this._wrapView, this, 47, 47, 25, 25));

			this._headerView = new HeaderButtonsView () 
			{ 
				TranslatesAutoresizingMaskIntoConstraints = false,
				BackgroundColor = this._tintColor 
			};
			_wrapView.AddSubview (_headerView);
			this._headerView.AddConstraint (ConstraintFactory.StaticHeight (_headerView, 62));
			_wrapView.AddConstraints (new NSLayoutConstraint[] {
				ConstraintFactory.PaddingTop (this._headerView, this._wrapView, 0),
				ConstraintFactory.PaddingLeft (this._headerView, this._wrapView, 0),
				ConstraintFactory.PaddingRight (this._headerView, this._wrapView, 0),
			});

			this._pdfViewerView = new MonoMac.PdfKit.PdfView () { TranslatesAutoresizingMaskIntoConstraints = false };
			_pdfViewerView.DisplayMode = MonoMac.PdfKit.PdfDisplayMode.SinglePageContinuous;
			_pdfViewerView.DisplaysPageBreaks = true;
			_pdfViewerView.AutoScales = true;
			_pdfViewerView.BackgroundColor = NSColor.White;
			_wrapView.AddSubview (_pdfViewerView);

			this._lbTextError = new NSLabel () { TranslatesAutoresizingMaskIntoConstraints = false, Font = NSFont.BoldSystemFontOfSize(26), TextColor = NSColor.Black, Alignment = NSTextAlignment.Center};
			_wrapView.AddSubview(_lbTextError);
			this._lbTextError.AddConstraint (ConstraintFactory.StaticHeight (_lbTextError, 31));

			_wrapView.AddConstraints (new NSLayoutConstraint[] {
				ConstraintFactory.PaddingBottom (this._pdfViewerView, this._wrapView, 0),
				ConstraintFactory.PaddingLeft (this._pdfViewerView, this._wrapView, 0),
				ConstraintFactory.PaddingRight (this._pdfViewerView, this._wrapView, 0),

				NSLayoutConstraint.Create(
					_pdfViewerView,NSLayoutAttribute.Top,NSLayoutRelation.Equal,
					_headerView, NSLayoutAttribute.Bottom, 1, 0),


				ConstraintFactory.CenterX (this._lbTextError, _wrapView),
				ConstraintFactory.CenterY (this._lbTextError, _wrapView),
				ConstraintFactory.PaddingLeft(this._lbTextError, _wrapView, 10),
				ConstraintFactory.PaddingRight(this._lbTextError, _wrapView, 10),
			});

			// The back button is the only left button and closes the tool through DoHide.
			this._headerView.LeftHeaderButtonViewModels = new [] { new HeaderButtonViewModel (ButtonTypeEnum.Back, DoHide, true),  };

			this._lbTextError.Hidden = true;
		}

		#region IDocPickerTool implementation

		public void Begin (string title, bool isWordFile, bool loadingEnabled, bool uploadEnabled, bool revertEnabled, bool downloadEnabled, Action<string> uploadProvider, Action revertProvider, Func<string> downloadProvider, Action closeProvider)
		{
			DebugUtils.WriteLine ("isWordFile: " + isWordFile);
			// Must come first, because it creates the header and PDF view that the following lines
			// and ShowFile use.
			this.ShowInParentView ();

			this._title = title;
			this._isWordFile = isWordFile;
			this._headerView.Title = this._title;

			this._uploadProvider = uploadProvider;
			this._revertProvider = revertProvider;
			this._downloadProvider = downloadProvider;
			this._closeProvider = closeProvider;

			// An empty path gives a blank PdfDocument and installs the header buttons with the
			// initial flags; the arguments follow ShowFile's order of revert, upload, download.
			this.ShowFile (string.Empty, revertEnabled, uploadEnabled, downloadEnabled);
		}


		public void ShowFile (string url, bool canRevert, bool canUpload, bool canDownload)
		{
			this._lbTextError.Hidden = true;
			DebugUtils.WriteLine (url);

			// These flags are stored so ShowBusyIndicator can restore the buttons after a busy
			// period ends.
			this._canRevert = canRevert;
			this._canUpload = canUpload;
			this._canDownload = canDownload;

			// DoHide later deletes the file at this path.
			this._url = url;

			if (!string.IsNullOrEmpty (url)) {
				this._pdfViewerView.Document = new MonoMac.PdfKit.PdfDocument(NSUrl.FromFilename (url));
				// Scrolls to a y equal to the document view's bounds height, the edge farthest
				// from the origin.
				this._pdfViewerView.DocumentView.ScrollPoint (new System.Drawing.PointF (0, _pdfViewerView.DocumentView.Bounds.Height));
			} else {
				this._pdfViewerView.Document = new MonoMac.PdfKit.PdfDocument();
			}

			// Revert calls the caller's callback directly, while Download and Upload go through
			// the save and open panels first.
			this._headerView.RightHeaderButtonViewModels = new []
			{ 
				new HeaderButtonViewModel (ButtonTypeEnum.Download, DoDownload, this._canDownload), 
				new HeaderButtonViewModel (ButtonTypeEnum.Revert, this._revertProvider, this._canRevert), 
				new HeaderButtonViewModel (ButtonTypeEnum.Upload, DoUpload, this._canUpload), 
			};
		}

		bool _canRevert, _canUpload, _canDownload;

		/// <summary>
		/// While busy, all three buttons are disabled; afterwards they return to the stored flags.
		/// For example, canUpload true becomes false during ShowBusyIndicator(true) and true again
		/// after ShowBusyIndicator(false).
		/// </summary>
		public void ShowBusyIndicator (bool enabled)
		{
			this._lbTextError.Hidden = true;
			if (enabled) {
				// The field is passed by ref so Show can assign the hub it displays; Hide later
				// receives that same instance.
				LoadingHubView.Show (ref this._loadingHubView, this._wrapView);
			} else {
				LoadingHubView.Hide (this._loadingHubView);
			}

			this._headerView.RightHeaderButtonViewModels = new []
			{ 
				new HeaderButtonViewModel (ButtonTypeEnum.Download, DoDownload, enabled ? false : this._canDownload), 
				new HeaderButtonViewModel (ButtonTypeEnum.Revert, this._revertProvider, enabled ? false : this._canRevert), 
				new HeaderButtonViewModel (ButtonTypeEnum.Upload, DoUpload, enabled ? false : this._canUpload), 
			};

		}

		public void ShowConfirm (string title, string message, Action completion)
		{
			AlertHelper.ShowAlertConfirm (title, message, completion, this._window);
		}

		public void RunOnUIThread (Action action)
		{
			ThreadHelper.EnsureInvokeOnMainThread (action);
		}

		public void ShowMessage (string message)
		{
			AlertHelper.ShowMessage (message, this._window);
		}

		public void ShowScreenError (string errorMessage)
		{
			this._lbTextError.StringValue = errorMessage;
			this._lbTextError.Hidden = false;
		}

		#endregion 

		/// <summary>
		/// Deletes the shown file, if there is one, before detaching. After Begin alone, _url is
		/// empty, so nothing is deleted.
		/// </summary>
		void DoHide()
		{
			if (!string.IsNullOrEmpty (this._url) && IO.File.Exists (this._url)) {
				IO.File.Delete (this._url);
			}
			this.RemoveFromSuperview ();
			this._closeProvider ();
		}

		/// <summary>
		/// Offers pdf files, or doc and docx for Word files. A modal result of 1 is the OK button,
		/// and the chosen file path is passed to the upload callback.
		/// </summary>
		void DoUpload()
		{
			var openPanel = NSOpenPanel.OpenPanel;
			openPanel.ReleasedWhenClosed = true;

			string[] fileTypes = new [] { "pdf" };
			if (this._isWordFile) {
				fileTypes = new [] { "doc", "docx" };
			}

			int result = openPanel.RunModal (fileTypes);
			if (result == 1) {
				string targetDirectory = openPanel.Filename;
				DebugUtils.WriteLine (targetDirectory);
				this._uploadProvider (targetDirectory);
			}

		}

		void DoDownload()
		{
			// An empty or null path from the callback means there is nothing to save, so no panel
			// opens.
			var sourceFilePath = this._downloadProvider ();
			if (!string.IsNullOrEmpty (sourceFilePath)) {
				var ext = IO.Path.GetExtension (sourceFilePath);
				using (IO.FileStream fs = IO.File.OpenRead(sourceFilePath))
				{
					byte[] head = new byte[30];
					fs.Read(head, 0, head.Length);
					// Replaces the path's extension with one derived from the file's first 30
					// bytes. A shorter file leaves the rest of the buffer zero.
					ext = Lib.OSX.Utils.MimeType.FileExtension(head);
				}
				// For example, a title "Quote" and an extension "pdf" suggest the name
				// "Quote.pdf".
				var saveFileName = string.Format ("{0}.{1}", this._title, ext);

				var savePanel = NSSavePanel.SavePanel;
				savePanel.ReleasedWhenClosed = true;
				savePanel.NameFieldStringValue = saveFileName;

				int result = savePanel.RunModal ();
				if (result == 1) {
					string targetDirectory = savePanel.Filename;

					// File.Copy without an overwrite flag throws if the destination exists, so the
					// file the user chose to replace is deleted first.
					if (IO.File.Exists (targetDirectory)) {
						IO.File.Delete (targetDirectory);
					}

					IO.File.Copy (sourceFilePath, targetDirectory);
				}
			}

		}

		/// <summary>
		/// The frame is set once from the content view's bounds before SetupView adds the subviews.
		/// </summary>
		void ShowInParentView()
		{
			var contentView = this._window.ContentView;
			contentView.AddSubview (this);
			this.Frame = contentView.Bounds;
			this.SetupView ();
		}

	}
}
