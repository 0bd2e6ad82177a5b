/*
 * Shows a generated proposal PDF and offers actions to sign it, email it as PDF or Word, and print
 * it from the header buttons. Begin sets the title and header and immediately starts a load with
 * an empty ProposalSignViewModel. Sign shows a popup and, when the user confirms, reloads with the
 * bank details and signature that were entered. StartLoad asks the controller for the report twice
 * on background tasks, first as PDF and then as Word. It stores the results in _pdfPath and
 * _wordPath, which the email and print actions check, so those actions do nothing while a load is
 * running or after it fails.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.PdfKit;
using Lib.Common.Modes;
using Lib.OSX;
using Lib.OSX.AppCore;
using Lib.OSX.PDF;
using System;

using Lib.Common.PDF;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.ProposalMode;

namespace App.JalvaVan.OSX
{
	[Register ("ProposalViewController")]
	public partial class ProposalViewController : CANibViewController, IProposalModeUserInterface
	{
		/// <summary>
		/// Both paths are reset at the start of every load and stay null until generation returns
		/// them.
		/// </summary>
		private string _pdfPath;
		private string _wordPath;

		/// <summary>
		/// Only the sign button uses this flag; the email, Word email and print buttons are always
		/// created without it.
		/// </summary>
		private bool _enabled;

		public ProposalViewController (IProposalModeController proposalModeController)
			: base (typeof (ProposalView))
		{
			Controller = proposalModeController;
		}

		public IProposalModeController Controller { get; private set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			PdfViewerView.AutoScales = true;
			PdfViewerView.BackgroundColor = NSColor.White;
		}

		private async void Sign ()
		{
						
			// The window is checked both before and after the awaited popup, because the view can
			// be removed while the popup is open.
			if (View.Window == null) {
				// no longer visible
				return;
			}

			var signPopupView = new ProposalSignPopupView ();
			var viewModel = await signPopupView.ShowAsync (View.Window);
			// A null result means the popup was dismissed without confirming.
			if (viewModel == null) {
				return;
			}
			
			if (View.Window == null) {
				// no longer visible
				return;
			}
			
			StartLoad (viewModel);
		}

		private void SendEmail ()
		{
			if (!string.IsNullOrWhiteSpace (_pdfPath)) {
				PlatformUtils.SendDocumentWithEmail (Title, _pdfPath);
			}
		}

		private void WordEmail ()
		{
			// The Word action depends on _wordPath, which is only set once the Word document has
			// been generated.
			if (!string.IsNullOrWhiteSpace (_wordPath)) {
				PlatformUtils.SendDocumentWithEmail (Title, _wordPath);
			}
		}

		private void Print ()
		{
			// Print hands the PDF to PlatformUtils.Open instead of printing it directly.
			if (!string.IsNullOrWhiteSpace (_pdfPath)) {
				PlatformUtils.Open (_pdfPath);
			}
		}

		private void ShowQuoteMenu ()
		{
			Controller.ShowQuoteMenu ();
		}

		private void ShowDashboard ()
		{
			Controller.ShowDashboard ();
		}

		public override void UpdateTitleView ()
		{
			base.UpdateTitleView ();
			HeaderView.LabelTitle.StringValue = Title ?? string.Empty;
		}

		public void Begin (string title, bool showDashboard, bool enabled)
		{	
			Title = title;

			// StartLoad below clears both paths again before generating.
			_pdfPath = null;
			_enabled = enabled;

			if (showDashboard) {
				HeaderView.LeftHeaderButtonViewModels = new[] {
				new HeaderButtonViewModel (ButtonTypeEnum.Menu, Lib.OSX.WeakSubscription.Weak.WeakAction (ShowDashboard)),
				new HeaderButtonViewModel (ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction (ShowQuoteMenu)),
				};

			} else {
				HeaderView.LeftHeaderButtonViewModels = new[] {
					new HeaderButtonViewModel (ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction (ShowQuoteMenu)),
				};
			}

			HeaderView.RightHeaderButtonViewModels = new[] {
				new HeaderButtonViewModel (ButtonTypeEnum.EditSign, Lib.OSX.WeakSubscription.Weak.WeakAction (Sign), _enabled),
				new HeaderButtonViewModel (ButtonTypeEnum.Email, Lib.OSX.WeakSubscription.Weak.WeakAction (SendEmail)),
				new HeaderButtonViewModel (ButtonTypeEnum.WordEmail, Lib.OSX.WeakSubscription.Weak.WeakAction (WordEmail)),
				new HeaderButtonViewModel (ButtonTypeEnum.Print, Lib.OSX.WeakSubscription.Weak.WeakAction (Print))

			};

			// The first load has no bank details or signature.
			StartLoad (new ProposalSignViewModel ());
		}

		private void SetAsLoading (bool loading)
		{
			if (loading) {
					
				// Leaving the loading state does not unhide the message or the viewer; StartLoad
				// shows one of them after the load finishes.
				TextFieldMessage.Hidden = true;
				PdfViewerView.Hidden = true;
				IndicatorLoading.Hidden = false;
				IndicatorLoading.StartAnimation (this);
			} else {
				IndicatorLoading.StopAnimation (this);
				IndicatorLoading.Hidden = true;
				
			}
		}


		public IPDFTool CreatePDFTool ()
		{
			return new PDFTool ();
		}

		private async void StartLoad (ProposalSignViewModel viewModel)
		{	
			SetAsLoading (true);
			_pdfPath = null;
			_wordPath = null;
			string error = null;
			try {
				// Commas and periods are stripped, so a sort code of "12.34.56" becomes "123456".
				if (viewModel.BankAccountSortCode != null) {
					viewModel.BankAccountSortCode = viewModel.BankAccountSortCode.Replace (",", string.Empty);
					viewModel.BankAccountSortCode = viewModel.BankAccountSortCode.Replace (".", string.Empty);	
				}

				if (viewModel.BankAccountNumber != null) {
					viewModel.BankAccountNumber = viewModel.BankAccountNumber.Replace (",", string.Empty);
					viewModel.BankAccountNumber = viewModel.BankAccountNumber.Replace (".", string.Empty);

				}
								
				// The final argument selects the output: false produces the PDF path and true
				// produces the Word path, and the two calls run one after the other.
				_pdfPath = await System.Threading.Tasks.Task.Run (() => Controller.GetReportWithBankDetails (out error, 
					viewModel.BankName, 
					viewModel.BankAddress, 
					viewModel.BankAccountName, 
					viewModel.BankAccountSortCode, 
					viewModel.BankAccountNumber, 
					viewModel.ImageSignature, false));

                _wordPath = await System.Threading.Tasks.Task.Run(() => Controller.GetReportWithBankDetails(out error,
                   viewModel.BankName,
                   viewModel.BankAddress,
                   viewModel.BankAccountName,
                   viewModel.BankAccountSortCode,
                   viewModel.BankAccountNumber,
                   viewModel.ImageSignature, true));
			} catch (Exception) {
				// Any exception from either call replaces the error text with a resource message;
				// _pdfPath may already be set if only the Word call failed.
				error = Resources.Strings.TITLE_PDF_GENERATE_ERROR;
			}

			SetAsLoading (false); 
				
			// The view may have left its window during the awaits, and if so its controls are not
			// updated.
			if (View.Window == null) {
				return;
			}
				
			// Only a missing PDF path shows the error; a missing Word path leaves WordEmail doing
			// nothing.
			if (string.IsNullOrWhiteSpace (_pdfPath)) {
				TextFieldMessage.Hidden = false;
				TextFieldMessage.StringValue = error;
				return; 
			} else {
				PdfViewerView.Hidden = false;
                PdfViewerView.Document = new PdfDocument(NSUrl.FromFilename(_pdfPath));
                
			}


		}
		
	}
}
