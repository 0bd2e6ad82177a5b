/*
 * Runs the data entry screen for a quote and checks what was entered before it lets the user
 * leave. Execute hands the UI a copy of the quote page's entry data along with UpdateProvider,
 * which the UI calls back to save each change. Every save replaces the page's entry data and
 * writes the page at once. The Show* navigation methods first run CheckValidDataEntryAndRoutes on
 * the saved data, and they only move on when no warning was raised. The hint getters and
 * AlphaIndexTradesAvailable give the UI read-only help while it is open.
 */
using Lib.Common;

using AF.Common;

using System;
using Lib.Common.Modes;
using Lib.Common.Pages;
using App.RP.Common.Pages;
using App.RP.Common.Externals;
using App.RP.Common.RemunerationCalculations;
using App.RP.Common.ShowIllustrationMode;

namespace App.RP.Common.ModifyEntryDataMode
{
	internal class ModifyEntryDataModeController : ModeController<IModifyEntryDataModeUserInterface>, IModifyEntryDataModeController
	{
		private CountryInfoPage      _countryInfoPage;
		/// <summary>
		/// Invoked either with PanelSelected and a panel to open, or with ReturnToIllustration and
		/// a null panel.
		/// </summary>
		private Action<IIllustrationChangeModeResult, IllustrationMenuPanel> _complete;
		private IllustrationPage _rpQuotePage;
		/// <summary>
		/// Sets the partnership flag and the report title, and makes UpdateProvider keep exactly
		/// one director.
		/// </summary>
		private bool _isSoleTrader;

		private const string _hintTitle = "Data entry assistance...";

		public ModifyEntryDataModeController(IApplication application, IApplicationInterface aI, CountryInfoPage countryInfoPage, IllustrationPage rpQuotePage, bool isSoleTrader, Action<IIllustrationChangeModeResult, IllustrationMenuPanel> complete) : base (application, aI)
		{
			_countryInfoPage = countryInfoPage;
			_rpQuotePage = rpQuotePage;
			_isSoleTrader = isSoleTrader;
			_complete = complete;
		}
		
		public override void Execute()
		{
			// The UI edits a copy, so the page only changes when UpdateProvider stores what it
			// returns.
			var dataEntry = new DataEntry(_rpQuotePage.DataEntry);
		    bool isPartnership = !_isSoleTrader;
            string reportTitle = _isSoleTrader ? "Sole Trader" : "Partners";
			UI.Begin("Data Entry", _rpQuotePage.QuoteNotAccepted, _countryInfoPage.CurrencySymbol, isPartnership, reportTitle, dataEntry, UpdateProvider);
		}
		
		/// <summary>
		/// Called by the UI with the edited entry; it normalises the directors, stores a copy on
		/// the page, writes the page, and hands back the caller's own object.
		/// </summary>
		private DataEntry UpdateProvider(DataEntry dataEntry)
		{
			// Zero directors, or a sole trader with any count but one, is replaced by a copy of
			// the saved entry's first director; so a sole trader who entered 3 directors is reset
			// to the one saved before, and this needs the saved entry to hold at least one
			// director.
			if (dataEntry.Directors.Length == 0 || (_isSoleTrader && dataEntry.Directors.Length != 1))
			{
				dataEntry.Directors = new[] {new Director(_rpQuotePage.DataEntry.Directors[0])};
			}
			// A copy is stored, so later changes to the returned object do not reach the page.
			_rpQuotePage.DataEntry = new DataEntry(dataEntry);

			// Writing on every update means the validation, which reads the page, sees the latest
			// saved values.
			AI.PageWrite(Application, _rpQuotePage.Path, _rpQuotePage, _rpQuotePage.Summary);
			
			return dataEntry;
		}

		/// <summary>
		/// Checks that the directors shares equal 100%
		/// Checks that the amount to distribute does not exceed the profits
		/// </summary>
		private bool CheckValidDataEntryAndRoutes()
		{
			string warningMessage = string.Empty;
			
			// Checks the entry saved through UpdateProvider, not the UI's working copy, and adds
			// each failed check to one combined message.
			double directorsShares = CalTotalDirectorPercent(_rpQuotePage.DataEntry);
			// Compared after rounding, so floating-point error alone does not reject a valid split.
			// Shares such as 33.3 three times total 99.9 and are rejected.
			if (Math.Round(directorsShares, 6) != 100)
			{
				warningMessage = string.Format("The directors you have entered are currently sharing {0}%. This should be 100%. Please correct. ", directorsShares);
			}

			// Profit that is positive but under 40,000 is warned about.
			// The distribution check below compares against the entered profit.
			if (_rpQuotePage.DataEntry.ProfitChargeableToCorporateTax < 40000d && _rpQuotePage.DataEntry.ProfitChargeableToCorporateTax > 0d)
			{
				warningMessage += "Profits under £40,000. Should this business be set up as a sole trader or partnership rather than a limited company? ";
			}
            
			// Check that the amount to distribute does not exceed the profits
			if (_rpQuotePage.DataEntry.AmountToDistribute > _rpQuotePage.DataEntry.ProfitChargeableToCorporateTax)
			{
				warningMessage += "You can't distribute more than the profits.";
			}
			
			// With routes of 30,000, 15,000 and 10,000 (55,000) and 50,000 to distribute, all
			// three routes are reset to new items and saved; this adds no warning, so the method
			// can still return true.
			if(_rpQuotePage.DividendRoute.Value + _rpQuotePage.InterestRoute.Value + _rpQuotePage.HedgeFundRoute.Value > _rpQuotePage.DataEntry.AmountToDistribute)
			{
				_rpQuotePage.DividendRoute = new NumberBooleanItem();
				_rpQuotePage.InterestRoute = new NumberBooleanItem();
				_rpQuotePage.HedgeFundRoute = new NumberBooleanItem();
				
				AI.PageWrite(Application, _rpQuotePage.Path, _rpQuotePage, _rpQuotePage.Summary);
			}
			
			// Show warning
			if (string.IsNullOrEmpty(warningMessage))
			{
				return true;
			}
			else
			{
			    UI.ShowWarningMessage(warningMessage);
                return false;
			}
		}

		/// <summary>
		/// An empty director list sums to 0, which then fails the 100% check.
		/// </summary>
		private double CalTotalDirectorPercent(DataEntry dataEntry)
		{
			double totalDirectorPercent = 0;
			foreach (var director in dataEntry.Directors)
			{
				totalDirectorPercent += director.PercentageOfShares;
			}

			return totalDirectorPercent;
		}
		
		public bool AlphaIndexTradesAvailable()
		{
			var rpGlobalInfoPage = AI.PageRead<RPGlobalInfoPage>(Application, RPGlobalInfoPage.GetPagePath());
			var idx = _rpQuotePage.QuoteOptions.DefaultTaxYearIndex;
			// An index past the end of EngineNames uses the first engine instead.
			var engineName = (rpGlobalInfoPage.EngineNames.Length > idx) ? rpGlobalInfoPage.EngineNames[idx] : rpGlobalInfoPage.EngineNames[0];
			IRemunerationCalculations calculator = RemunerationFactory.SharedRemunerationCalculations(engineName);
			return calculator.SupportsHedgeFund();
		}

		/// <summary>
		/// Every hint getter below just returns the matching hint from the shared HintManager.
		/// </summary>
		public Hint GetProfitsChargeableToCorporationTaxHint()
		{
			return HintManager.Shared.GetProfitsChargeableToCorporationTaxHint();
		}

		public Hint GetAmountToDistributeHint()
		{
			return HintManager.Shared.GetAmountToDistributeHint();
		}

		public Hint GetGrossDistributionsHint()
		{
			return HintManager.Shared.GetGrossDistributionsHint();
		}

		public Hint GetBalanceOnDirectorsLoanAccountHint()
		{
			return HintManager.Shared.GetBalanceOnDirectorsLoanAccountHint();
		}

		public Hint GetNumberAsAssociatedCompaniesHint()
		{
			return HintManager.Shared.GetNumberAsAssociatedCompaniesHint();
		}

		public Hint GetPercentageOfSharesHint()
		{
			return HintManager.Shared.GetPercentageOfSharesHint();
		}

		public Hint GetSalaryAlreadyPaidHint()
		{
			return HintManager.Shared.GetSalaryAlreadyPaidHint();
		}

		public Hint GetOtherTaxableIncomeHint()
		{
			return HintManager.Shared.GetOtherTaxableIncomeHint();
		}

		public Hint GetBusinessNameHint()
		{
			return HintManager.Shared.GetBusinessNameHint();
		}

		public Hint GetAlphaIndexTradesHint()
		{
			return HintManager.Shared.GetAlphaIndexTradesFinanceHint();
		}

		public Hint GetNumberOfOwnerManagersHint()
		{
			return HintManager.Shared.GetNumberOfOwnerManagersHint();
		}
		
		public void ShowCustomSolution()
		{
			// Each Show* method only leaves the screen once validation passes, and a failure has
			// already shown its warning.
			if (CheckValidDataEntryAndRoutes())
				_complete(IIllustrationChangeModeResult.PanelSelected, new IllustrationMenuPanel {PanelType = IllustrationMenuPanelType.CustomSolution});
		}
		
		public void ShowYourSolution()
		{
			if (CheckValidDataEntryAndRoutes())
				_complete(IIllustrationChangeModeResult.PanelSelected, new IllustrationMenuPanel {PanelType = IllustrationMenuPanelType.YourSolution});
		}

		public void ShowIllustration()
		{
			if (CheckValidDataEntryAndRoutes())
				_complete(IIllustrationChangeModeResult.ReturnToIllustration, null);
		}
		
		public void ShowDashboard()
		{
            // Switches to the first registered application without calling _complete.
            if (CheckValidDataEntryAndRoutes())
    			AI.ActivateApplication(AI.Applications[0]);
		}
	}
}
