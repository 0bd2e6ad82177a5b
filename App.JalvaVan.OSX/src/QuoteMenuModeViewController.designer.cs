// WARNING
//
// This file has been generated automatically by Xamarin Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.CodeDom.Compiler;

namespace App.JalvaVan.OSX
{
	partial class QuoteMenuModeViewController
	{
		[Outlet]
		Lib.OSX.AppCore.CACocoaButton AcceptedButton { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField AcceptedDescriptionTextField { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CAImageView AcceptedImageView { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CAClearEventView AcceptedPanelView { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CASwitchView AcceptedSwitchView { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField AcceptedTitleTextField { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton ButtonTotalDetail { get; set; }

		[Outlet]
		Lib.OSX.HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CAImageView ImageView { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CATableView TableView { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CAClearEventView TotalPanelLelfView { get; set; }

		[Outlet]
		Lib.OSX.TotalPricePanelView TotalPricePanelView { get; set; }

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

			if (ButtonTotalDetail != null) {
				ButtonTotalDetail.Dispose ();
				ButtonTotalDetail = null;
			}

			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (ImageView != null) {
				ImageView.Dispose ();
				ImageView = null;
			}

			if (TableView != null) {
				TableView.Dispose ();
				TableView = null;
			}

			if (TotalPanelLelfView != null) {
				TotalPanelLelfView.Dispose ();
				TotalPanelLelfView = null;
			}

			if (TotalPricePanelView != null) {
				TotalPricePanelView.Dispose ();
				TotalPricePanelView = null;
			}
		}
	}
}
