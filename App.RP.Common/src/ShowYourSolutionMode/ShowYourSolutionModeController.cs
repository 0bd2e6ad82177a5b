/*
 * Drives the solutions list. Execute gets the solution formulas from the calculator, drops the
 * interest and hedge-fund entries when the calculator's checks remove them, shows the rest, and
 * then explains each removal in a popup. The hint getters forward to HintManager.Shared. The Show
 * methods either pass a panel choice back through the completion callback or switch the active
 * application.
 */
using System;
using AF.Common;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations;
using Lib.Common;
using Lib.Common.Pages;

namespace App.RP.Common.ShowYourSolutionMode
{
	class ShowYourSolutionModeController : CalculateTaxModeController<IShowYourSolutionModeUserInterface>, IShowYourSolutionModeController
	{
        readonly CountryInfoPage _countryInfoPage;
        Action<IIllustrationChangeModeResult, ShowIllustrationMode.IllustrationMenuPanel> _complete;

		const string _hintTitle = "Your Solutions assistance...";

        public ShowYourSolutionModeController(IApplication application, IApplicationInterface aI, CountryInfoPage countryInfoPage, RPGlobalInfoPage globalInfoPage,  IllustrationPage rpQuotePage, Action<IIllustrationChangeModeResult, ShowIllustrationMode.IllustrationMenuPanel> complete) : base (application, aI, globalInfoPage, rpQuotePage) {
			_countryInfoPage = countryInfoPage;
			_complete = complete;
		}

		#region IHintController implementation

		public Lib.Common.Hint GetDividendHint() 
		{
			return HintManager.Shared.GetDividendHint ();
		}

		/// <summary>
		/// Forwards to the Your Solutions variant of the effective-rate hint.
		/// </summary>
		public Lib.Common.Hint GetEffectiveRatePersonalTaxHint()
        {
			return HintManager.Shared.GetEffectiveRatePersonalTaxYourSolutionsHint ();
		}

		public Lib.Common.Hint GetPotentialTaxSavingYourSolutionsHint() 
		{
			return HintManager.Shared.GetPotentialTaxSavingYourSolutionsHint ();
		}

		public Lib.Common.Hint GetBonusHint() 
		{
			return HintManager.Shared.GetBonusHint ();
		}

		public Lib.Common.Hint GetInterestHint() 
		{
			return HintManager.Shared.GetInterestHint ();
		}

		public Lib.Common.Hint GetAlphaIndexTradesHint() 
		{
			return HintManager.Shared.GetAlphaIndexTradesHint ();
		}

		public Lib.Common.Hint GetYourSolutionsHint() {
			return HintManager.Shared.GetYourSolutionsHint ();
		}

		#endregion

		#region IShowYourSolutionModeController implementation

		/// <summary>
		/// Returns control to the illustration flow with the Prices panel selected;
		/// ShowCustomSolution does the same for the custom solution panel.
		/// </summary>
		public void ShowPricing () {
			_complete (IIllustrationChangeModeResult.PanelSelected, new ShowIllustrationMode.IllustrationMenuPanel () { 
				PanelType = ShowIllustrationMode.IllustrationMenuPanelType.Prices
			});
		}

		public void ShowCustomSolution () {
			_complete (IIllustrationChangeModeResult.PanelSelected, new ShowIllustrationMode.IllustrationMenuPanel () { 
				PanelType = ShowIllustrationMode.IllustrationMenuPanelType.CustomSolution
			});
		}

		public void ShowIllustration () {
			_complete (IIllustrationChangeModeResult.ReturnToIllustration, null);
		}

		public void ShowDashboard () {
			AI.ActivateApplication (AI.Applications [0]);
		}

		#endregion

		public override void Execute () 
		{
			// A copy is taken: the engine keeps the list it returns as its shared cache, which pricing
			// and the reports read by position, so removals below must not reach it.
			var results = new System.Collections.Generic.List<Externals.Solution> (Calculator.YourSolutionsFormulas (RPQuotePage));
			// The entry at position 4 supplies the fees and trade figures for the hedge-fund
			// check, so the list must hold at least five entries.
			var thirdPartySolution = results [4];

			var removalCheckMessage = "";
			var removalCheckMessageHedgeFund = "";
			var isRemoved = Calculator.CheckRemoveInterest(RPQuotePage, out removalCheckMessage);
			var isRemovedHedgeFund = Calculator.CheckRemoveHedgeFund (RPQuotePage, thirdPartySolution.ThirdPartyPersonalFees,
				thirdPartySolution.LessHedgeFundTrade, out removalCheckMessageHedgeFund);
			// Position 4 is removed before position 3. Removing 3 first would shift the later
			// entry down, and RemoveAt(4) would then hit a different entry.
			if (isRemovedHedgeFund)
				results.RemoveAt (4);
			if (isRemoved)
				results.RemoveAt (3);
			UI.Begin ("Available Solutions", _countryInfoPage.CurrencySymbol, results, Calculator.SupportsHedgeFund());
			// When both entries were removed, the hedge-fund alert opens from the interest alert's
			// callback, so the two appear one after the other.
			if (isRemoved | isRemovedHedgeFund) {
				var title = "Strategies removed...";
				if (isRemoved) {
					UI.ShowAlertPopup (title, removalCheckMessage, () =>{
						if (isRemovedHedgeFund) {
							UI.ShowAlertPopup (title, removalCheckMessageHedgeFund, () => {
							});
						}
					});
				} else if (isRemovedHedgeFund) {
					// When only the hedge-fund entry was removed, its alert is skipped if the
					// check gave no message.
					if (!string.IsNullOrEmpty (removalCheckMessageHedgeFund))
						UI.ShowAlertPopup (title, removalCheckMessageHedgeFund, () => {
					});
				}
			}
		}
    }
}
