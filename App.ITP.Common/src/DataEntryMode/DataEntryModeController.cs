/*
 * Drives a data-entry screen for a project of partners. Execute opens the UI with a copy of the
 * stored project and hands it UpdateProvider, which the UI calls with each edited project.
 * UpdateProvider applies business rules and validation. On success it stores the project, converts
 * it back onto the illustration page and writes that page; on failure it rebuilds the stored
 * project from the page and keeps the error. The Show methods check the stored project before
 * leaving, then either run the navigation at once or return an error and possibly a decision
 * callback that takes the user's answer.
 */
using System;
using System.Linq;
using System.Threading;
using AF.Common;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using Lib.Common.Pages;
// ReSharper disable ConvertClosureToMethodGroup

namespace App.ITP.Common.DataEntryMode {
	// ReSharper disable once ClassNeverInstantiated.Global, InconsistentNaming
	internal class DataEntryModeController : ModeController<IDataEntryModeUserInterface>, IDataEntryModeController {
		readonly ClientPage _clientPage;
		readonly CountryInfoPage _countryInfoPage;
		readonly ITPIllustrationPage _illustrationPage;
		readonly Action<ChangeModeResult> _complete;
		/// <summary>
		/// One slot, taken with a zero timeout, so an update arriving while another holds it skips
		/// the business-rule block but still runs the checks after it.
		/// </summary>
		readonly Semaphore _updateSemaphore = new Semaphore(1,1);
		/// <summary>
		/// Holds the last accepted project, or one rebuilt from the page with an error; the UI only
		/// ever receives copies of it.
		/// </summary>
		Project _project;

		public enum ChangeModeResult {
			Menu,
			Results,
			Summary
		}

		public DataEntryModeController(IApplication application, IApplicationInterface aI, ClientPage clientPage, CountryInfoPage countryInfo, ITPIllustrationPage illustrationPage, Action<ChangeModeResult> complete) : base(application, aI) {
			_clientPage = clientPage;
			_countryInfoPage = countryInfo;
			_illustrationPage = illustrationPage;
			// The last argument makes the project editable unless the page is read-only.
			_project = new Project(_countryInfoPage.CurrencySymbol, _illustrationPage.Project, _clientPage.TradingEntity, !_illustrationPage.ReadOnly);
			_complete = complete;
		}

		public override void Execute() {
			// When read-only this is always false; otherwise it is true for any trading entity
			// other than "Sole Trader".
			var scrollable = _illustrationPage.ReadOnly ? !_illustrationPage.ReadOnly : _clientPage.TradingEntity != "Sole Trader";
			var fullScreenHeader = $"Data Entry - {_clientPage.UITitle} - {_illustrationPage.UIIllustrationDate}";
			var tableHeader = _clientPage.TradingEntity != "Sole Trader" ? "Partners" : "Sole Trader";
			UI.Begin(_countryInfoPage.CurrencySymbol, fullScreenHeader, tableHeader, "{0} Information", scrollable, !_illustrationPage.ReadOnly, scrollable, _project.Copy(), UpdateProvider);
		}
		public void ShowMenu(out string errorString, out Action<bool> decision) {
			VerifyProjectBeforeReturn(out errorString, out decision, () => _complete(ChangeModeResult.Menu));
		}
		public void ShowDashboard(out string errorString, out Action<bool> decision) {
			// Leaves for the first listed application instead of completing this mode.
			VerifyProjectBeforeReturn(out errorString, out decision, () => AI.ActivateApplication(AI.Applications[0]));
		}
		public void ShowResults(out string errorString, out Action<bool> decision) {
			VerifyProjectBeforeReturn(out errorString, out decision, () => _complete(ChangeModeResult.Results));
		}
		public void ShowSummary(out string errorString, out Action<bool> decision) {
			VerifyProjectBeforeReturn(out errorString, out decision, () => _complete(ChangeModeResult.Summary));
		}

		Project UpdateProvider(Project project) {
			// Read-only pages ignore the incoming edits and do not mark the screen completed.
			if (_illustrationPage.ReadOnly)
				return _project.Copy();

			_illustrationPage.DataEntryScreenCompleted = true;
			if (_updateSemaphore.WaitOne(0)) {
				try {
				#region Validation and Business rules
			
				// An empty partner list returns the stored state without saving, and finally still
				// releases the semaphore.
				if (project.Partners.Length == 0) {
					return _project.Copy();
				}

				project.ErrorString = null;
				// A single partner gets a locked 100% profit share and zero first call, plus a
				// default name when blank.
				if (project.Partners.Length == 1) {
					var partner = project.Partners[0];
					if (partner.Profit == null)
						partner = project.Partners[0] = new Partner(_countryInfoPage.CurrencySymbol, new InternalPartner(), true);
					if (string.IsNullOrEmpty(partner.Name))
						partner.Name = _clientPage.TradingEntity == "Sole Trader" ? "Sole Trader" : "Partner 1";
					partner.FirstCall.Value = 0;
					partner.FirstCall.Enabled = false;
					partner.Profit.Value = 100;
					partner.Profit.Enabled = false;
				}
				var charSplit = new[] { ' ' };
				for (var i = 0; i < project.Partners.Length; i++) {
					Partner partner = project.Partners[i];
					// A partner with no Profit is replaced by a fresh default with a positional
					// name.
					if (partner.Profit == null) {
						project.Partners[i] = new Partner(_countryInfoPage.CurrencySymbol, new InternalPartner(), true);
						partner = project.Partners[i];
						partner.Name = $"Partner {i + 1}";
					}

					var splitName = partner.Name.Split(charSplit);
					// At index 2, "Partner 5" parses to 5, which differs from 2, so it becomes
					// "Partner 3".
					if (splitName.Length == 2 && splitName[0] == "Partner" && int.TryParse(splitName[1], out var result) && result != i)
						partner.Name = $"Partner {i + 1}";

					// Since && binds tighter than ||, the last term is only "profit strictly
					// between 0 and 100"; any positive amount, an owned car or spouse sharing
					// switched off also count as modified.
					partner.IsModified = partner.FirstCall.Value > 0 || partner.RequiredIncome.Value > 0 || partner.OtherIncome.Value > 0 || !partner.SharesToSpouse.Value || partner.SpouseOtherIncome.Value > 0 || partner.DividendToSpouse.Value > 0 || partner.PotentialCarBIK.Value > 0 || partner.EstimatedRunningCosts.Value > 0 || partner.EstimatedBusinessMileage.Value > 0 || partner.CarOwned.Value || partner.Profit.Value > 0 && partner.Profit.Value < 100;
					partner.SpouseOtherIncome.Enabled = partner.SharesToSpouse.Value;
					partner.DividendToSpouse.Enabled = partner.SharesToSpouse.Value;
					// Percentage and first call are editable only when there is more than one
					// partner.
					partner.Profit.Enabled = project.Partners.Length > 1;
					partner.FirstCall.Enabled = project.Partners.Length > 1;
				}
				// For example, turnover 100000, cost of sales 30000 and overheads 20000 give net
				// profit 50000.
				project.NetProfit.Value = project.Turnover.Value - (project.CostOfSales.Value + project.Overheads.Value);
				}
				finally {
					_updateSemaphore.Release();
				}
			}
			// Later failing checks overwrite earlier messages, so only the last is reported;
			// economic life is clamped to 20 rather than flagged.
			if (project.Partners.Any(partner => partner.Profit.Value > 100))
				project.ErrorString = "Individual partner percentages must not exceed 100%!";
			if (project.Partners.Any(partner => partner.DividendToSpouse.Value > 100))
				project.ErrorString = "Individual spouse percentages must not exceed 100%!";
			if (project.UsefulEconomicLife.Value > 20)
				project.UsefulEconomicLife.Value = 20;
			if (project.Partners.Any(partner => partner.FirstCall.Value > project.Turnover.Value))
				project.ErrorString = "A partner's First Call cannot be more than the Turnover!";
			#endregion
			if (string.IsNullOrEmpty(project.ErrorString)) {
				_project = project;
				// The page holds the internal form of the project, which is what the constructor
				// and the net-profit check read back.
				_illustrationPage.Project = Project.GetInternalProject(_project);
				_illustrationPage.SummaryInput.NeedToRecalculateYourRoute = true;
				AI.PageWrite(Application, _illustrationPage.Path ?? ITPIllustrationPage.NewPagePath(), _illustrationPage, _illustrationPage.GetSummary(_clientPage));
			}
			else {
				// Edits are discarded by rebuilding from the page's last saved project, keeping
				// only the message.
				_project = new Project(_countryInfoPage.CurrencySymbol, _illustrationPage.Project, _clientPage.TradingEntity, !_illustrationPage.ReadOnly) {ErrorString = project.ErrorString};
			}
			return _project.Copy();
		}

		/// <summary>
		/// Percentages are checked first; net profit is checked only if they sum to 100. The action
		/// runs at once only when both pass; a net-profit failure instead returns a callback that
		/// runs it on true.
		/// </summary>
		void VerifyProjectBeforeReturn(out string errorString, out Action<bool> decision, Action succesfulAction) {
			decision = null;
			errorString = CheckPartnerIncomePercentages();
			if (string.IsNullOrEmpty(errorString))
				CheckNetProfit(out errorString, out decision, succesfulAction);
			if (string.IsNullOrEmpty(errorString))
				succesfulAction();
		}
		string CheckPartnerIncomePercentages() {
			// Exact equality: 60 and 40 pass, while 60 and 39 fail.
			var number = _project.Partners.Sum(partner => partner.Profit.Value);
			return number == 100 ? string.Empty : "Partners percentages must add up to 100%!";
		}
		void CheckNetProfit(out string errorString, out Action<bool> responseAction, Action succesfulAction) {
			if (_illustrationPage.Project.PartnersTotalRequiredIncome > _project.NetProfit.Value) {
				responseAction = b => {if (b) succesfulAction();};
				errorString = "In the long-term you can't draw out more that your profits, so please ensure that the numbers you enter for required income are no more that your net profit.\nDo you wish to continue anyway?";
			}
			else {
				errorString = null;
				responseAction = null;
			}
		}
	}
}
