using MonoMac.Foundation;

namespace App.RP.OSX
{
	partial class ShowCustomSolutionModeViewController
	{
		[Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnAlphaRouteHInt { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnBestNetResultHint { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnBestTaxResultHint { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnDividendRouteHint { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnHintCustomSolution { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnHintEditDistributeAmounts { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnInterestRouteHint { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton BtnPotentialTaxSavingHint { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CAButton ButtonBestNetResult { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CAButton ButtonBestTaxResult { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton ButtonBonusRouteHint { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CACocoaButton ButtonRareOfPersonalTaxHint { get; set; }

		[Outlet]
		Lib.OSX.HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelAdditionalPersonalNIC { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelAdditionalPersonalTax { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelBonusRoute { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelCorTax { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelCurencySymbol2 { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelCurrencySymbol1 { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelDividend { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelEffectiveRateOnExtractionInclFees { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelEffectRateOfPersonalTax { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelEmployersNic { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelExistingProfitChargeableToCorTax { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelLessAlchemyDirectTrade { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelLessBonus { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelLessDirectorSalary { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelLessEmplyerNicWas { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelLessInterestOnLoanAccounts { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelNetAmountRecieved { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelPotentialTaxSaving { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelProfitBeforeDirectorSalary { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelProgress { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelResisedProfitChareableToCorTax { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelRetainedProfit { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelThirdPartyFees { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelThirdPartyPersonalFees { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField LabelTotalAmountToDistribute { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CASwitchView SwitchViewAlchemyDirect { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CASwitchView SwitchViewDividendRoute { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CASwitchView SwitchViewInterestRoute { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTableView TableViewBestResult { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TextFieldAlchemyDirect { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TextFieldDividendRoute { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TextFieldInterestRoute { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (BtnAlphaRouteHInt != null) {
				BtnAlphaRouteHInt.Dispose ();
				BtnAlphaRouteHInt = null;
			}

			if (BtnBestNetResultHint != null) {
				BtnBestNetResultHint.Dispose ();
				BtnBestNetResultHint = null;
			}

			if (BtnBestTaxResultHint != null) {
				BtnBestTaxResultHint.Dispose ();
				BtnBestTaxResultHint = null;
			}

			if (BtnDividendRouteHint != null) {
				BtnDividendRouteHint.Dispose ();
				BtnDividendRouteHint = null;
			}

			if (BtnHintCustomSolution != null) {
				BtnHintCustomSolution.Dispose ();
				BtnHintCustomSolution = null;
			}

			if (BtnHintEditDistributeAmounts != null) {
				BtnHintEditDistributeAmounts.Dispose ();
				BtnHintEditDistributeAmounts = null;
			}

			if (BtnInterestRouteHint != null) {
				BtnInterestRouteHint.Dispose ();
				BtnInterestRouteHint = null;
			}

			if (BtnPotentialTaxSavingHint != null) {
				BtnPotentialTaxSavingHint.Dispose ();
				BtnPotentialTaxSavingHint = null;
			}

			if (ButtonBestNetResult != null) {
				ButtonBestNetResult.Dispose ();
				ButtonBestNetResult = null;
			}

			if (ButtonBestTaxResult != null) {
				ButtonBestTaxResult.Dispose ();
				ButtonBestTaxResult = null;
			}

			if (ButtonBonusRouteHint != null) {
				ButtonBonusRouteHint.Dispose ();
				ButtonBonusRouteHint = null;
			}

			if (ButtonRareOfPersonalTaxHint != null) {
				ButtonRareOfPersonalTaxHint.Dispose ();
				ButtonRareOfPersonalTaxHint = null;
			}

			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (LabelAdditionalPersonalNIC != null) {
				LabelAdditionalPersonalNIC.Dispose ();
				LabelAdditionalPersonalNIC = null;
			}

			if (LabelAdditionalPersonalTax != null) {
				LabelAdditionalPersonalTax.Dispose ();
				LabelAdditionalPersonalTax = null;
			}

			if (LabelBonusRoute != null) {
				LabelBonusRoute.Dispose ();
				LabelBonusRoute = null;
			}

			if (LabelCorTax != null) {
				LabelCorTax.Dispose ();
				LabelCorTax = null;
			}

			if (LabelCurencySymbol2 != null) {
				LabelCurencySymbol2.Dispose ();
				LabelCurencySymbol2 = null;
			}

			if (LabelCurrencySymbol1 != null) {
				LabelCurrencySymbol1.Dispose ();
				LabelCurrencySymbol1 = null;
			}

			if (LabelDividend != null) {
				LabelDividend.Dispose ();
				LabelDividend = null;
			}

			if (LabelEffectiveRateOnExtractionInclFees != null) {
				LabelEffectiveRateOnExtractionInclFees.Dispose ();
				LabelEffectiveRateOnExtractionInclFees = null;
			}

			if (LabelEffectRateOfPersonalTax != null) {
				LabelEffectRateOfPersonalTax.Dispose ();
				LabelEffectRateOfPersonalTax = null;
			}

			if (LabelEmployersNic != null) {
				LabelEmployersNic.Dispose ();
				LabelEmployersNic = null;
			}

			if (LabelExistingProfitChargeableToCorTax != null) {
				LabelExistingProfitChargeableToCorTax.Dispose ();
				LabelExistingProfitChargeableToCorTax = null;
			}

			if (LabelLessAlchemyDirectTrade != null) {
				LabelLessAlchemyDirectTrade.Dispose ();
				LabelLessAlchemyDirectTrade = null;
			}

			if (LabelLessBonus != null) {
				LabelLessBonus.Dispose ();
				LabelLessBonus = null;
			}

			if (LabelLessDirectorSalary != null) {
				LabelLessDirectorSalary.Dispose ();
				LabelLessDirectorSalary = null;
			}

			if (LabelLessEmplyerNicWas != null) {
				LabelLessEmplyerNicWas.Dispose ();
				LabelLessEmplyerNicWas = null;
			}

			if (LabelLessInterestOnLoanAccounts != null) {
				LabelLessInterestOnLoanAccounts.Dispose ();
				LabelLessInterestOnLoanAccounts = null;
			}

			if (LabelNetAmountRecieved != null) {
				LabelNetAmountRecieved.Dispose ();
				LabelNetAmountRecieved = null;
			}

			if (LabelPotentialTaxSaving != null) {
				LabelPotentialTaxSaving.Dispose ();
				LabelPotentialTaxSaving = null;
			}

			if (LabelProfitBeforeDirectorSalary != null) {
				LabelProfitBeforeDirectorSalary.Dispose ();
				LabelProfitBeforeDirectorSalary = null;
			}

			if (LabelProgress != null) {
				LabelProgress.Dispose ();
				LabelProgress = null;
			}

			if (LabelResisedProfitChareableToCorTax != null) {
				LabelResisedProfitChareableToCorTax.Dispose ();
				LabelResisedProfitChareableToCorTax = null;
			}

			if (LabelRetainedProfit != null) {
				LabelRetainedProfit.Dispose ();
				LabelRetainedProfit = null;
			}

			if (LabelThirdPartyFees != null) {
				LabelThirdPartyFees.Dispose ();
				LabelThirdPartyFees = null;
			}

			if (LabelThirdPartyPersonalFees != null) {
				LabelThirdPartyPersonalFees.Dispose ();
				LabelThirdPartyPersonalFees = null;
			}

			if (LabelTotalAmountToDistribute != null) {
				LabelTotalAmountToDistribute.Dispose ();
				LabelTotalAmountToDistribute = null;
			}

			if (SwitchViewAlchemyDirect != null) {
				SwitchViewAlchemyDirect.Dispose ();
				SwitchViewAlchemyDirect = null;
			}

			if (SwitchViewDividendRoute != null) {
				SwitchViewDividendRoute.Dispose ();
				SwitchViewDividendRoute = null;
			}

			if (SwitchViewInterestRoute != null) {
				SwitchViewInterestRoute.Dispose ();
				SwitchViewInterestRoute = null;
			}

			if (TableViewBestResult != null) {
				TableViewBestResult.Dispose ();
				TableViewBestResult = null;
			}

			if (TextFieldAlchemyDirect != null) {
				TextFieldAlchemyDirect.Dispose ();
				TextFieldAlchemyDirect = null;
			}

			if (TextFieldDividendRoute != null) {
				TextFieldDividendRoute.Dispose ();
				TextFieldDividendRoute = null;
			}

			if (TextFieldInterestRoute != null) {
				TextFieldInterestRoute.Dispose ();
				TextFieldInterestRoute = null;
			}
		}
	}
}
