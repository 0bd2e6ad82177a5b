using Lib.OSX;
using Lib.OSX.AppCore;

using MonoMac.AppKit;
using MonoMac.Foundation;

namespace App.JalvaVan.OSX
{
	public partial class ModifyMortgageReferenceModeViewController : CANibViewController
	{
		[Outlet]
		MonoMac.AppKit.NSButtonCell ButtonRadioMonthly { get; set; }

		[Outlet]
		MonoMac.AppKit.NSButtonCell ButtonRadioUpFront { get; set; }
		
		[Outlet]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		MonoMac.AppKit.NSMatrix MatrixRadioPaymentMethod { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CASwitchView SwitchViewEnableFastTrack { get; set; }

		[Outlet]
		NSTextField TextFieldCurrencySymbol1 { get; set; }

		[Outlet]
		NSTextField TextFieldCurrencySymbol2 { get; set; }

		[Outlet]
		NSTextField TextFieldDescription { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TextFieldInvestmentLine { get; set; }

		[Outlet]
		NSTextField TextFieldLoadAmount { get; set; }

		[Outlet]
		NSTextField TextFieldLoanTextValue { get; set; }

		[Outlet]
		NSTextField TextFieldTagLine { get; set; }

		[Outlet]
		NSTextField TextFieldTotalPrice { get; set; }

		[Outlet]
		NSTextField TextFieldValueAmount { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (ButtonRadioMonthly != null) {
				ButtonRadioMonthly.Dispose ();
				ButtonRadioMonthly = null;
			}

			if (ButtonRadioUpFront != null) {
				ButtonRadioUpFront.Dispose ();
				ButtonRadioUpFront = null;
			}
			
			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (MatrixRadioPaymentMethod != null) {
				MatrixRadioPaymentMethod.Dispose ();
				MatrixRadioPaymentMethod = null;
			}

			if (SwitchViewEnableFastTrack != null) {
				SwitchViewEnableFastTrack.Dispose ();
				SwitchViewEnableFastTrack = null;
			}

			if (TextFieldCurrencySymbol1 != null) {
				TextFieldCurrencySymbol1.Dispose ();
				TextFieldCurrencySymbol1 = null;
			}

			if (TextFieldCurrencySymbol2 != null) {
				TextFieldCurrencySymbol2.Dispose ();
				TextFieldCurrencySymbol2 = null;
			}
			
			if (TextFieldDescription != null) {
				TextFieldDescription.Dispose ();
				TextFieldDescription = null;
			}

			if (TextFieldInvestmentLine != null) {
				TextFieldInvestmentLine.Dispose ();
				TextFieldInvestmentLine = null;
			}

			if (TextFieldLoadAmount != null) {
				TextFieldLoadAmount.Dispose ();
				TextFieldLoadAmount = null;
			}

			if (TextFieldLoanTextValue != null) {
				TextFieldLoanTextValue.Dispose ();
				TextFieldLoanTextValue = null;
			}

			if (TextFieldTagLine != null) {
				TextFieldTagLine.Dispose ();
				TextFieldTagLine = null;
			}

			if (TextFieldTotalPrice != null) {
				TextFieldTotalPrice.Dispose ();
				TextFieldTotalPrice = null;
			}

			if (TextFieldValueAmount != null) {
				TextFieldValueAmount.Dispose ();
				TextFieldValueAmount = null;
			}
		}
	}
}
