using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX;
using Lib.OSX.AppCore;

namespace App.RP.OSX
{
	partial class ShowIllustrationModeViewController
	{
		[Outlet]
		CACocoaButton AcceptedButton { get; set; }

		[Outlet]
		NSTextField AcceptedDescriptionTextField { get; set; }

		[Outlet]
		CAImageView AcceptedImageView { get; set; }

		[Outlet]
		CAClearEventView AcceptedPanelView { get; set; }

		[Outlet]
		CASwitchView AcceptedSwitchView { get; set; }

		[Outlet]
		NSTextField AcceptedTitleTextField { get; set; }

		[Outlet]
		CACocoaButton BtnProposalIndicator { get; set; }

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
		CAImageView ImageViewProposal { get; set; }

		[Outlet]
		NSView MainView { get; set; }

		[Outlet]
		TotalPricePanelView PricePanelView { get; set; }

		[Outlet]
		CAClearEventView ProposalPanelView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (AcceptedButton != null) {
				AcceptedButton.Dispose ();
				AcceptedButton = null;
			}

			if (AcceptedDescriptionTextField != null) {
				AcceptedDescriptionTextField.Dispose ();
				AcceptedDescriptionTextField = null;
			}

			if (AcceptedImageView != null) {
				AcceptedImageView.Dispose ();
				AcceptedImageView = null;
			}

			if (AcceptedPanelView != null) {
				AcceptedPanelView.Dispose ();
				AcceptedPanelView = null;
			}

			if (AcceptedSwitchView != null) {
				AcceptedSwitchView.Dispose ();
				AcceptedSwitchView = null;
			}

			if (AcceptedTitleTextField != null) {
				AcceptedTitleTextField.Dispose ();
				AcceptedTitleTextField = null;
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

			if (ImageViewProposal != null) {
				ImageViewProposal.Dispose ();
				ImageViewProposal = null;
			}

			if (MainView != null) {
				MainView.Dispose ();
				MainView = null;
			}

			if (PricePanelView != null) {
				PricePanelView.Dispose ();
				PricePanelView = null;
			}

			if (ProposalPanelView != null) {
				ProposalPanelView.Dispose ();
				ProposalPanelView = null;
			}

			if (BtnProposalIndicator != null) {
				BtnProposalIndicator.Dispose ();
				BtnProposalIndicator = null;
			}
		}
	}
}
