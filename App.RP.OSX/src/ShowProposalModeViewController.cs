/*
 * Shows a proposal screen with a header, a table of optional extras and a Generate button, and is
 * driven by a controller through IShowProposalModeUserInterface. Begin stores the title,
 * editability, extras and an update callback, then fills the table from the extras. Generate first
 * sends the extras through the callback and redraws them. It then opens a signing modal whose
 * callback asks the controller for a report built with the bank details and signature entered
 * there.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using System;
using System.Drawing;
using Lib.OSX.AppCore;
using App.RP.Common.ShowProposalMode;
using Lib.Common.Modes;
using Lib.Common.PDF;
using Lib.OSX;
using static App.RP.OSX.Resources;
using Lib.OSX.PDF;
using Lib.Common.OptionsTool;

namespace App.RP.OSX
{
	[Register("ShowProposalModeViewController")]
	public class ShowProposalModeViewController : CANibViewController, IShowProposalModeUserInterface
	{
		IShowProposalModeController _controller;
		/// <summary>
		/// Receives the current extras and returns the array that replaces them.
		/// </summary>
		Func<LHSMenuGroup[], LHSMenuGroup[]> _updateProvider;
		/// <summary>
		/// Null until the block queued by Begin has run.
		/// </summary>
		LHSMenuGroup[] _extraItems;
		CellFieldsTableViewSource _tableSource;
		/// <summary>
		/// Passed to the signing modal when Generate is pressed.
		/// </summary>
		bool _editable;

		public ShowProposalModeViewController (IShowProposalModeController controller) : base(typeof(ShowProposalModeView), null)
		{
			_controller = controller;
		}

		#region ANibContentView

		/// <summary>
		/// The table source is created here, so ReloadOptionalExtras depends on AwakeFromNib having
		/// run first.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[] {
				new HeaderButtonViewModel(ButtonTypeEnum.GoHome, ShowDashboard, true),
				new HeaderButtonViewModel(ButtonTypeEnum.GoBack, GoBack, true),
			};

			BtnGenerate.BackgroundColor = Colors.APP_TINT;
			BtnGenerate.CornerRadius = 10;
			BtnGenerate.Clicked += HandleBtnGenerateClicked;
			BtnGenerate.Font = NSFont.BoldSystemFontOfSize (20);
			BtnGenerate.TitleColor = NSColor.White;
			BtnGenerate.Title = "Generate";

			// The source is kept in a field so it stays referenced while the table uses it.
			_tableSource = new CellFieldsTableViewSource ();
			TableView.Source = _tableSource;
		}

		#endregion

		#region ANibViewController

		public override void UpdateTitleView ()
		{
			// The base is not called, and Title is passed straight through with no null check.
			HeaderView.Title = Title;
		}

		#endregion

		private void GoBack()
		{
			_controller.ShowIllustration ();
		}

		private void ShowDashboard()
		{
			_controller.ShowDashboard ();
		}

		#region Outlets

		[Outlet]
		BBButton BtnGenerate { get; set; }

		[Outlet]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		NSTableView TableView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (TableView != null) {
				TableView.Dispose ();
				TableView = null;
			}

			if (BtnGenerate != null) {
				BtnGenerate.Dispose ();
				BtnGenerate = null;
			}
		}

		#endregion

		#region IShowProposalModeUserInterface

		/// <summary>
		/// Queued asynchronously, so the title and extras appear only after the main loop runs the
		/// block.
		/// </summary>
		public void Begin(string title, bool editable, LHSMenuGroup[] extraItems, Func<LHSMenuGroup[], LHSMenuGroup[]> updateProvider)
		{
			BeginInvokeOnMainThread (() => {
				Title = title;
				_editable = editable;
				_extraItems = extraItems;
				_updateProvider = updateProvider;
				ReloadOptionalExtras();
			});
		}

		#endregion

		#region IShowProposalModeUserInterface

		public IPDFTool CreatePDFTool()
		{
			return new PDFTool ();
		}

		#endregion

		#region Private

		/// <summary>
		/// Rebuilds every field from the current extras each time and then reloads the whole table,
		/// instead of updating single rows.
		/// </summary>
		private void ReloadOptionalExtras()
		{
			_tableSource.Fields = FieldsFactory.GenerateOptionalExtraFields (_extraItems, Colors.APP_TINT);
			TableView.ReloadData ();
		}

		#endregion

		/// <summary>
		/// The optional extras are first passed through the update provider and redrawn, then the
		/// signing modal opens. Its callback builds the report from the bank details and signature
		/// entered there.
		/// </summary>
		private void HandleBtnGenerateClicked(object sender, NSEvent e)
		{
			// The returned array replaces the cached extras, and the table is redrawn from it
			// before the modal opens.
			_extraItems = _updateProvider (_extraItems);
			ReloadOptionalExtras ();
			DocumentModalView.NewInstance.ShowWithBankMode (Colors.APP_TINT, Title, signViewModel => {
				string fileName;
				// The controller builds the report from the bank fields and signature image taken
				// from the modal's view model, and fills fileName through the out parameter.
				string data = _controller.GetReportWithBankDetails(out fileName, signViewModel.BankName, signViewModel.BankAddress, signViewModel.BankAccountName, signViewModel.BankAccountSortCode, signViewModel.BankAccountNumber, signViewModel.ImageSignature);
				return new Tuple<string, string>(data, fileName);
			}, _editable);
		}
	}
}
