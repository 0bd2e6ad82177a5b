/*
 * Runs the proposal screen, which lists optional extras in a table built from LHSMenuGroup arrays.
 * Begin stores the title, the items and an update provider on the main thread, then rebuilds the
 * table. SaveData passes the current items through the provider and keeps the result; it runs
 * before going back, before showing the dashboard and before generating. Generate opens a
 * DocumentModalView in bank mode, and its callback passes the bank details and the signature to
 * the controller's GenerateDocument.
 */
using System;

using Lib.OSX.AppCore;
using Lib.Common.PDF;
using App.ITP.Common.ProposalMode;
using MonoMac.Foundation;
using MonoMac.WebKit;
using MonoMac.AppKit;
using Lib.OSX;

namespace App.ITP.OSX
{
	[Register("ProposalModeViewController")]
	public class ProposalModeViewController : CANibViewController, IProposalModeUserInterface
	{
		private IProposalModeController _controller;

		/// <summary>
		/// Takes the current extras and returns the array that replaces _extraItems.
		/// </summary>
		private Func<Lib.Common.OptionsTool.LHSMenuGroup[],Lib.Common.OptionsTool.LHSMenuGroup[]> _updateProvider;
		private Lib.Common.OptionsTool.LHSMenuGroup[] _extraItems;
		private CellFieldsTableViewSource _tableSource;

		private bool _signButtonEnabled;

		public ProposalModeViewController(IProposalModeController controller)
			: base(typeof(ProposalModeView), (string)null)
		{
			_controller = controller;
		}

		#region Private methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			HeaderView.BackgroundColor = Resources.Colors.APP_TINT;

			HeaderView.LeftHeaderButtonViewModels = new Lib.OSX.HeaderButtonViewModel[]{
				new Lib.OSX.HeaderButtonViewModel(Lib.OSX.ButtonTypeEnum.DetailFlag, ShowDashboard, true),
				new Lib.OSX.HeaderButtonViewModel(Lib.OSX.ButtonTypeEnum.GoBack, GoBack, true)
			};

			BtnGenerate.WantsLayer = true;
			BtnGenerate.Title = "Generate";

			Lib.OSX.StyleHelper.StyleRoundedButton (BtnGenerate, Resources.Colors.APP_TINT.CGColor, Resources.Sizes.BUTTON_RADIUS, NSFont.BoldSystemFontOfSize (20f));
			// The handler is added once here, so repeated Begin calls do not add it again.
			BtnGenerate.Clicked += HandleBtnGenerateClicked;

			_tableSource = new CellFieldsTableViewSource ();
			TableView.Source = _tableSource;
			TableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
		}

		/// <summary>
		/// Copies the controller's Title into the header; Begin sets that Title.
		/// </summary>
		public override void UpdateTitleView ()
		{
			HeaderView.Title = Title;
		}

		private void GoBack()
		{
			// Items are saved before navigation so the provider sees the latest values.
			SaveData ();
			_controller.ShowMenu ();
		}

		private void ShowDashboard()
		{
			SaveData ();
			_controller.ShowDashboard ();
		}

		#endregion

		#region IProposalModeUserInterface implementation

		public IPDFTool CreatePDFTool()
		{
			return new Lib.OSX.PDF.PDFTool ();
		}

		public void Begin (string title, bool signButtonEnabled, Lib.Common.OptionsTool.LHSMenuGroup[] extraItems, Func<Lib.Common.OptionsTool.LHSMenuGroup[], Lib.Common.OptionsTool.LHSMenuGroup[]> updateProvider )
		{
			// The work is queued on the main thread and Begin returns without waiting, so the
			// table may not yet be rebuilt when the call returns.
			BeginInvokeOnMainThread (()=>{
				this.Title = title;
				_extraItems = extraItems;
				_updateProvider = updateProvider;
				_signButtonEnabled = signButtonEnabled;
				ReloadOptionalExtras();
			});
		}

		private void ReloadOptionalExtras()
		{
			// A new field list is generated from _extraItems on each call and replaces the
			// previous one before the table reloads.
			_tableSource.Fields = FieldsFactory.GenerateOptionalExtraFields (_extraItems, Resources.Colors.APP_TINT);
			TableView.ReloadData ();
		}

		void HandleBtnGenerateClicked (object sender, EventArgs e)
		{
			// Saving before the reload makes the table show the items as the provider returned
			// them.
			SaveData ();
			ReloadOptionalExtras ();

			// GetDocumentInfo is passed as the callback, so the modal supplies the sign view model
			// that holds the bank details.
			DocumentModalView.NewInstance.ShowWithBankMode(Resources.Colors.APP_TINT, Title, GetDocumentInfo, _signButtonEnabled);
		}
		private void SaveData()
		{
			// Needs Begin to have run first, because _updateProvider is only set there.
			_extraItems = _updateProvider (_extraItems);
		}


		private Tuple<string,string> GetDocumentInfo(DocumentProposalSignViewModel signViewModel)
		{
			// Set by the controller through out; path and error are
			// returned together.
			string error = null;
			var path = _controller.GenerateDocument (signViewModel.BankName, 
				signViewModel.BankAddress,
				signViewModel.BankAccountName,
				signViewModel.BankAccountSortCode,
				signViewModel.BankAccountNumber,
				signViewModel.ImageSignature,
				out error);

			return new Tuple<string, string> (path, error);
		}

		#endregion
		#region Designer stuff
		#pragma warning disable 169
		[Outlet]
		Lib.OSX.HeaderButtonsView HeaderView { get; set; }
		[Outlet]
		NSTableView TableView { get; set; }
		[Outlet]
		Lib.OSX.AppCore.CAButton BtnGenerate { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (BtnGenerate != null) {
				BtnGenerate.Dispose ();
				BtnGenerate = null;
			}
			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}
			if (TableView != null) {
				TableView.Dispose ();
				TableView = null;
			}
		}
		#endregion

	}
}
