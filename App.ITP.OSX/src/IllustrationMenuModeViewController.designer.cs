using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX;
using Lib.OSX.AppCore;

namespace App.ITP.OSX
{
	partial class IllustrationMenuModeViewController
	{
		[Outlet]
		CAClearEventView AcceptedPanelView { get; set; }

		[Outlet]
		CACocoaButton BtnIllustrationArrow { get; set; }

		[Outlet]
		CACocoaButton btnRightArrow { get; set; }

		[Outlet]
		CAButton BtnShortReport { get; set; }

		[Outlet]
		CAButton BtnTimeLine { get; set; }

		[Outlet]
		MenuCellView Cell1 { get; set; }

		[Outlet]
		MenuCellView Cell2 { get; set; }

		[Outlet]
		MenuCellView Cell3 { get; set; }

		[Outlet]
		MenuCellView Cell4 { get; set; }

		[Outlet]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		CAImageView ImageViewIllustrationAccept { get; set; }

		[Outlet]
		CAImageView ImageViewProposal { get; set; }

		[Outlet]
		CACocoaButton imgViewIllustrationRow { get; set; }

		[Outlet]
		CACocoaButton imgViewProposalRow { get; set; }

		[Outlet]
		NSTextField LbIllustrationAccept { get; set; }

		[Outlet]
		NSTextField LBIllustrationAcceptStt { get; set; }

		[Outlet]
		NSView MainView { get; set; }

		[Outlet]
		CAClearEventView PanelViewProposal { get; set; }

		[Outlet]
		TotalPricePanelView PricePanelView { get; set; }

		[Outlet]
		CASwitchView SwIllustration { get; set; }

		[Outlet]
		NSTextField TextFieldProposal { get; set; }

		[Outlet]
		NSView ViewWithGrayColor { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (AcceptedPanelView != null) {
				AcceptedPanelView.Dispose ();
				AcceptedPanelView = null;
			}

			if (BtnIllustrationArrow != null) {
				BtnIllustrationArrow.Dispose ();
				BtnIllustrationArrow = null;
			}

			if (btnRightArrow != null) {
				btnRightArrow.Dispose ();
				btnRightArrow = null;
			}

			if (BtnShortReport != null) {
				BtnShortReport.Dispose ();
				BtnShortReport = null;
			}

			if (BtnTimeLine != null) {
				BtnTimeLine.Dispose ();
				BtnTimeLine = null;
			}

			if (Cell1 != null) {
				Cell1.Dispose ();
				Cell1 = null;
			}

			if (Cell2 != null) {
				Cell2.Dispose ();
				Cell2 = null;
			}

			if (Cell3 != null) {
				Cell3.Dispose ();
				Cell3 = null;
			}

			if (Cell4 != null) {
				Cell4.Dispose ();
				Cell4 = null;
			}

			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (ImageViewIllustrationAccept != null) {
				ImageViewIllustrationAccept.Dispose ();
				ImageViewIllustrationAccept = null;
			}

			if (ImageViewProposal != null) {
				ImageViewProposal.Dispose ();
				ImageViewProposal = null;
			}

			if (imgViewIllustrationRow != null) {
				imgViewIllustrationRow.Dispose ();
				imgViewIllustrationRow = null;
			}

			if (imgViewProposalRow != null) {
				imgViewProposalRow.Dispose ();
				imgViewProposalRow = null;
			}

			if (LbIllustrationAccept != null) {
				LbIllustrationAccept.Dispose ();
				LbIllustrationAccept = null;
			}

			if (LBIllustrationAcceptStt != null) {
				LBIllustrationAcceptStt.Dispose ();
				LBIllustrationAcceptStt = null;
			}

			if (MainView != null) {
				MainView.Dispose ();
				MainView = null;
			}

			if (PanelViewProposal != null) {
				PanelViewProposal.Dispose ();
				PanelViewProposal = null;
			}

			if (SwIllustration != null) {
				SwIllustration.Dispose ();
				SwIllustration = null;
			}

			if (TextFieldProposal != null) {
				TextFieldProposal.Dispose ();
				TextFieldProposal = null;
			}

			if (ViewWithGrayColor != null) {
				ViewWithGrayColor.Dispose ();
				ViewWithGrayColor = null;
			}

			if (PricePanelView != null) {
				PricePanelView.Dispose ();
				PricePanelView = null;
			}
		}
	}
}
