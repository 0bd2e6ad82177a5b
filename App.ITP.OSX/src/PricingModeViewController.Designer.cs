using System.CodeDom.Compiler;

namespace App.ITP.OSX
{
	partial class PricingModeViewController
	{
		[global::MonoMac.Foundation.Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnAddSolicitorHint { get; set; }

		[global::MonoMac.Foundation.Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnDocument1 { get; set; }

		[global::MonoMac.Foundation.Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnDocument2 { get; set; }

		[global::MonoMac.Foundation.Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnDocument3 { get; set; }

		[global::MonoMac.Foundation.Outlet]
		App.ITP.OSX.CAToggleButton BtnGoodWillService { get; set; }

		[global::MonoMac.Foundation.Outlet]
		App.ITP.OSX.CAToggleButton BtnOtherOption { get; set; }

		[global::MonoMac.Foundation.Outlet]
		Lib.OSX.HeaderButtonsView HeaderView { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbFirstLine { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbFirstTitle { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbGoodwillFirstLine { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbGoodwillSecondLine { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbGoodwillThirdLine { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbSecondLine { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbSecondTitle { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbSolicitor { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbStar1 { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbStar2 { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSTextField LbStar3 { get; set; }

		[global::MonoMac.Foundation.Outlet]
		App.ITP.OSX.PricingModeView pricingModeView { get; set; }

		[global::MonoMac.Foundation.Outlet]
		MonoMac.AppKit.NSLayoutConstraint scrollContentWidth { get; set; }

		[global::MonoMac.Foundation.Outlet]
		Lib.OSX.AppCore.CASwitchView sw3Star { get; set; }

		[global::MonoMac.Foundation.Outlet]
		Lib.OSX.AppCore.CASwitchView sw4Star { get; set; }

		[global::MonoMac.Foundation.Outlet]
		Lib.OSX.AppCore.CASwitchView sw5Star { get; set; }

		[global::MonoMac.Foundation.Outlet]
		Lib.OSX.AppCore.CASwitchView swSolicitor { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (pricingModeView != null) {
				pricingModeView.Dispose ();
				pricingModeView = null;
			}
			if (BtnAddSolicitorHint != null) {
				BtnAddSolicitorHint.Dispose ();
				BtnAddSolicitorHint = null;
			}
			if (BtnDocument1 != null) {
				BtnDocument1.Dispose ();
				BtnDocument1 = null;
			}
			if (BtnDocument2 != null) {
				BtnDocument2.Dispose ();
				BtnDocument2 = null;
			}
			if (BtnDocument3 != null) {
				BtnDocument3.Dispose ();
				BtnDocument3 = null;
			}
			if (BtnGoodWillService != null) {
				BtnGoodWillService.Dispose ();
				BtnGoodWillService = null;
			}
			if (BtnOtherOption != null) {
				BtnOtherOption.Dispose ();
				BtnOtherOption = null;
			}
			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}
			if (LbFirstLine != null) {
				LbFirstLine.Dispose ();
				LbFirstLine = null;
			}
			if (LbFirstTitle != null) {
				LbFirstTitle.Dispose ();
				LbFirstTitle = null;
			}
			if (LbGoodwillFirstLine != null) {
				LbGoodwillFirstLine.Dispose ();
				LbGoodwillFirstLine = null;
			}
			if (LbGoodwillSecondLine != null) {
				LbGoodwillSecondLine.Dispose ();
				LbGoodwillSecondLine = null;
			}
			if (LbGoodwillThirdLine != null) {
				LbGoodwillThirdLine.Dispose ();
				LbGoodwillThirdLine = null;
			}
			if (LbSecondLine != null) {
				LbSecondLine.Dispose ();
				LbSecondLine = null;
			}
			if (LbSecondTitle != null) {
				LbSecondTitle.Dispose ();
				LbSecondTitle = null;
			}
			if (LbSolicitor != null) {
				LbSolicitor.Dispose ();
				LbSolicitor = null;
			}
			if (LbStar1 != null) {
				LbStar1.Dispose ();
				LbStar1 = null;
			}
			if (LbStar2 != null) {
				LbStar2.Dispose ();
				LbStar2 = null;
			}
			if (LbStar3 != null) {
				LbStar3.Dispose ();
				LbStar3 = null;
			}
			if (scrollContentWidth != null) {
				scrollContentWidth.Dispose ();
				scrollContentWidth = null;
			}
			if (sw3Star != null) {
				sw3Star.Dispose ();
				sw3Star = null;
			}
			if (sw4Star != null) {
				sw4Star.Dispose ();
				sw4Star = null;
			}
			if (sw5Star != null) {
				sw5Star.Dispose ();
				sw5Star = null;
			}
			if (swSolicitor != null) {
				swSolicitor.Dispose ();
				swSolicitor = null;
			}
		}
	}
}
