using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;
using App.JalvaVan.Common.ModifyOptionsMode;
using App.JalvaVan.Common.Pages;
using AF.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.JalvaVan.Common.ModifyYourBusinessProjectMode
{
	/// <summary>
	/// Mode controller for the Your Business part of a quote. It shows the quote as a
	/// YourBusinessProject (quote basics, service levels, one set per category of the default extra
	/// group, a summary of the chosen extras and the price panels), and its update provider maps
	/// each edit back onto the quote page, reprices it and writes it when something changed.
	/// </summary>
	internal class ModifyYourBusinessProjectModeController : ModeController<IModifyYourBusinessProjectModeUserInterface>, IModifyYourBusinessProjectModeController
	{
		public enum ChangeModeResult { QuoteMenu, ShowExtras }

		/// <summary>
		/// Payroll selections are stored as a path of ids: salary or hourly, then weekly or
		/// monthly, then the payroll band. These ids are stored in quote pages, so they must never
		/// change.
		/// </summary>
		private const string _salaryId = "e83efb08-5b1b-4c1d-9f80-e854dc77a9ac";
		private const string _hourlyId = "fbf4833f-8f5b-483a-98ce-ccc0bf0bf738";
		private const string _weeklyId = "804da9c7-4db3-4469-90e7-b85b341985f7";
		private const string _monthlyId = "74855ca8-9ede-464c-8056-839edb5080ea";

		private const string _noCachedDocumentMessage = "This document is not currently cached";

		private ClientPage _clientPage;
		private TUQuotePage _tuQuotePage;
		private CountryInfoPage _countryInfoPage;
		private CompanySettingsPage _companySettingsPage;
		private bool _salesTaxRegistered;
		private int[] _relevantQuotePageFeatureCodes;
		private bool _showDashboard;
		private Action<ChangeModeResult> _complete;
		private DateTime _shownYearEnd;
		/// <summary>
		/// The screen calls the update provider from pool threads, so updates run one at a time.
		/// </summary>
		private readonly object _updateLock = new object();

		public ModifyYourBusinessProjectModeController(IApplication application, IApplicationInterface aI, ClientPage clientPage, TUQuotePage tuQuotePage, CountryInfoPage countryInfoPage, CompanySettingsPage companySettingsPage, bool salesTaxRegistered, int[] relevantQuotePageFeatureCodes, bool showDashboard, Action<ChangeModeResult> complete)
			: base(application, aI)
		{
			this._clientPage = clientPage;
			this._tuQuotePage = tuQuotePage;
			this._countryInfoPage = countryInfoPage;
			this._companySettingsPage = companySettingsPage;
			this._salesTaxRegistered = salesTaxRegistered;
			this._relevantQuotePageFeatureCodes = relevantQuotePageFeatureCodes;
			this._showDashboard = showDashboard;
			this._complete = complete;
		}

		public static string GetSalaryId()
		{
			return _salaryId;
		}

		public static string GetHourlyId()
		{
			return _hourlyId;
		}

		public static string GetWeeklyId()
		{
			return _weeklyId;
		}

		public static string GetMonthlyId()
		{
			return _monthlyId;
		}

		/// <summary>
		/// Stores the Your Business price for the quote menu and the totals: the upfront price, or
		/// for monthly payment the monthly price times the investment months, so that dividing by
		/// the months gives the monthly price back. It is 0 until the quote basics are complete.
		/// </summary>
		internal static void UpdateYourBusinessTotal(TUQuotePage tuQuotePage)
		{
			double total = 0;
			if (tuQuotePage.YourBusinessCheckFirstSectionComplete())
			{
				bool monthlyNotUpfront = tuQuotePage.QuoteOptions.MonthlyNotUpfrontPaymentMethod;
				double monthlyPrice;
				double upfrontPrice = ModifyYourBusinessProjectModeFunctions.CalculateUpfrontPrice(tuQuotePage, GetSalaryId(), monthlyNotUpfront, out monthlyPrice, true);
				total = monthlyNotUpfront ? monthlyPrice * tuQuotePage.QuoteOptions.InvestmentMonths : upfrontPrice;
			}
			if (total != tuQuotePage.YourBusinessTotal)
				tuQuotePage.YourBusinessTotal = total;
		}

		public override void Execute()
		{
			// With no year end on the quote the screen offers today, which is stored once the user
			// changes it.
			this._shownYearEnd = this._tuQuotePage.YourBusinessYearEnd == DateTime.MinValue ? DateTime.Today : this._tuQuotePage.YourBusinessYearEnd;

			this.UI.Begin(this._salesTaxRegistered ? this._countryInfoPage.SalesTaxSuffix : string.Empty, this._countryInfoPage.CurrencySymbol, this._showDashboard, this.BuildProject(), this.Editable, this.UpdateProvider);
		}

		public void ShowQuoteMenu()
		{
			this._complete(ChangeModeResult.QuoteMenu);
		}

		public void ShowExtras()
		{
			this._complete(ChangeModeResult.ShowExtras);
		}

		public void ShowDashboard()
		{
			if (this._showDashboard)
				AI.ActivateApplication(AI.Applications[0]);
		}

		/// <summary>
		/// A quote can be edited only while it is not accepted and not restricted.
		/// </summary>
		private bool Editable
		{
			get { return !this._tuQuotePage.IsQuoteAccepted && this._tuQuotePage.QuoteUnRestricted(this._relevantQuotePageFeatureCodes); }
		}

		#region Build

		private YourBusinessProject BuildProject()
		{
			var quoteOptions = this._tuQuotePage.QuoteOptions;
			bool editable = this.Editable;
			var format = editable ? SetItem.SetItemFormat.Enabled : SetItem.SetItemFormat.Disabled;

			var description = new TextSetItem("Description", this._tuQuotePage.YourBusinessDescription) { Format = format };
			var yearEnd = new DateSetItem("Year End", this._shownYearEnd) { Format = format };

			var businessType = new OptionSetItem("BusinessType", "Business Type", null, 0, 0, true, false, format, null, false,
				quoteOptions.BusinessTypes.Select(b => new OptionSetItemOption(b.Id, b.Name, b.Id == this._tuQuotePage.YourBusinessBusinessTypeId)).ToArray());
			// The audit risk counts only when the trading entity or the business type requires an
			// audit, so it can be chosen only then.
			var auditRiskType = new OptionSetItem("AuditRiskType", "Audit Risk Type", null, 0, 0, true, false, editable && this._tuQuotePage.YourBusinessIsAuditRiskRequired() ? SetItem.SetItemFormat.Enabled : SetItem.SetItemFormat.Disabled, null, false,
				quoteOptions.AuditRiskTypes.Select(a => new OptionSetItemOption(a.Id, a.Name, a.Id == this._tuQuotePage.YourBusinessAuditRiskTypeId)).ToArray());
			// Accounting descriptions are chosen under their accounting system.
			var accountingSystem = new OptionSetItem("AccountingSystem", "Accounting System", null, 0, 0, true, false, format, this._tuQuotePage.YourBusinessGetAccountingSystemRelatedDocumentPath(AI), false,
				quoteOptions.AccountingSystems.Select(s => new OptionSetItemOption(s.Id, s.Name, false,
					(s.AccountingDescriptions ?? new OptionsAccountingDescription[0]).Select(d => new OptionSetItemOption(d.Id, d.Name, d.Id == this._tuQuotePage.YourBusinessAccountingDescriptionId)).ToArray())).ToArray());
			var turnoverRange = new OptionSetItem("TurnoverRange", "Turnover Range", null, 0, 0, true, false, format, null, false,
				quoteOptions.TurnoverRanges.Select(t => new OptionSetItemOption(t.Id, t.LowerLimit + " - " + t.UpperLimit, t.Id == this._tuQuotePage.YourBusinessTurnoverRangeId)).ToArray());

			var serviceLevels = this.GetServiceLevels()
				.Select(l => new BooleanSetItem(l.Id, l.Name, null, 0, 0, l.Id == this._tuQuotePage.YourBusinessServiceLevelId, format, AI.GetCachedDocumentFile(l.RelatedDocumentId), false))
				.ToArray();

			var activeGroup = quoteOptions.ExtraGroups.Any(g => g.Default) ? quoteOptions.GetActiveExtraGroup() : null;
			var sets = this.BuildSets(activeGroup, editable);

			bool monthlyNotUpfront = quoteOptions.MonthlyNotUpfrontPaymentMethod;
			double price = 0;
			double officeUseTotal = 0;
			if (this._tuQuotePage.YourBusinessCheckFirstSectionComplete())
			{
				double monthlyPrice;
				double upfrontPrice = ModifyYourBusinessProjectModeFunctions.CalculateUpfrontPrice(this._tuQuotePage, GetSalaryId(), monthlyNotUpfront, out monthlyPrice, true);
				price = monthlyNotUpfront ? monthlyPrice : upfrontPrice;
				// The running net total is the upfront price before the office-use adjustment.
				double unused;
				officeUseTotal = ModifyYourBusinessProjectModeFunctions.CalculateUpfrontPrice(this._tuQuotePage, GetSalaryId(), false, out unused, false);
			}
			double months = quoteOptions.InvestmentMonths;
			string tagLine = monthlyNotUpfront ? "Your investment will be over " + months + " month" + (months != 1 ? "s" : "") : string.Empty;

			return new YourBusinessProject(
				"Your Business - " + this._clientPage.UITitle + " - " + this._tuQuotePage.UIQuoteDate,
				_noCachedDocumentMessage,
				description,
				this._tuQuotePage.TradingEntity,
				yearEnd,
				this._clientPage.UKSIC,
				businessType,
				auditRiskType,
				accountingSystem,
				turnoverRange,
				serviceLevels,
				activeGroup != null ? activeGroup.Title : string.Empty,
				sets,
				this.BuildSummaryItems(sets, editable),
				price,
				App.JalvaVan.Common.Application.GetInvestmentLine(this._salesTaxRegistered, monthlyNotUpfront),
				tagLine,
				monthlyNotUpfront,
				(YourBusinessProject.OfficeUseStates)this._tuQuotePage.YourBusinessOfficeUseState,
				this._tuQuotePage.YourBusinessOfficeUseRunningSum,
				this._tuQuotePage.YourBusinessOfficeUseValue,
				officeUseTotal,
				this._tuQuotePage.YourBusinessOfficeUseDiscountShownProposal,
				quoteOptions.DisplayCalculateButton,
				quoteOptions.DisplayPayMethodOptions,
				this._companySettingsPage != null && this._companySettingsPage.SummarySwipeEnabled);
		}

		/// <summary>
		/// The levels of the selected Your Business collection that the user's feature codes allow.
		/// </summary>
		private OptionsServiceLevel[] GetServiceLevels()
		{
			var collection = this._tuQuotePage.QuoteOptions.ServiceLevelCollections.FirstOrDefault(c => c.Selected && !c.RestrictServiceLevels &&
				(c.FeatureCodeRestrictions == null || !c.FeatureCodeRestrictions.Any() || c.FeatureCodeRestrictions.Any(r => this._relevantQuotePageFeatureCodes.Contains(r))));
			return collection != null && collection.ServiceLevels != null ? collection.ServiceLevels : new OptionsServiceLevel[0];
		}

		private OptionsServiceLevel GetSelectedServiceLevel()
		{
			return this.GetServiceLevels().FirstOrDefault(l => l.Id == this._tuQuotePage.YourBusinessServiceLevelId);
		}

		/// <summary>
		/// One set per category of the default group. Items of other offered groups that are
		/// shown in a category join it at their stored order, marked as coming from an inactive
		/// group. Limited-company items appear only for a limited company.
		/// </summary>
		private Set[] BuildSets(OptionsExtraGroup activeGroup, bool editable)
		{
			if (activeGroup == null || activeGroup.Categories == null)
				return new Set[0];

			var selectedServiceLevel = this.GetSelectedServiceLevel();
			bool limitedCompany = this._tuQuotePage.YourBusinessGetTradingEntity(false).IsLimitedCompany;
			var inactiveItems = this._tuQuotePage.QuoteOptions.GetInactiveExtraGroupItems(this._relevantQuotePageFeatureCodes);
			var ownItems = activeGroup.Categories.Where(c => c.Items != null).SelectMany(c => c.Items).ToList();

			var sets = new List<Set>();
			foreach (var category in activeGroup.Categories)
			{
				var items = (category.Items ?? new OptionsExtraItem[0]).ToList();
				var shownItems = inactiveItems.Where(i => i.ShownInExtraCategories != null && i.ShownInExtraCategories.Any(o => o.ExtraCategoryId == category.Id) && !items.Any(x => x.Id == i.Id)).ToList();
				shownItems.Sort(new OptionsExtraItemOrderComparer(category.Id));
				foreach (var shownItem in shownItems)
				{
					int order = shownItem.ShownInExtraCategories.First(o => o.ExtraCategoryId == category.Id).Order;
					if (order < 0 || order >= items.Count)
						items.Add(shownItem);
					else
						items.Insert(order, shownItem);
				}

				var setItems = items
					.Where(i => !i.LimitedCompanyOnly || limitedCompany)
					.Select(i => ModifyYourBusinessProjectModeFunctions.CreateSetItemFromExtraItem(AI, i, this.GetItemFormat(i, selectedServiceLevel, editable),
						activeGroup.Categories.All(c => c.Items != null) ? !activeGroup.ContainsExtraItemById(i.Id) : ownItems.All(o => o.Id != i.Id), editable))
					.ToArray();
				sets.Add(new Set(category.Id, category.Title, setItems.Length > 0, setItems));
			}
			return sets.ToArray();
		}

		/// <summary>
		/// An item bundled in the chosen service level is locked unless that level allows item
		/// selection. Nothing can be edited on an accepted or restricted quote.
		/// </summary>
		private SetItem.SetItemFormat GetItemFormat(OptionsExtraItem item, OptionsServiceLevel selectedServiceLevel, bool editable)
		{
			if (!editable)
				return SetItem.SetItemFormat.Disabled;
			if (selectedServiceLevel != null && !selectedServiceLevel.AllowItemSelection && item.BundledInServiceLevelIds != null && item.BundledInServiceLevelIds.Contains(selectedServiceLevel.Id))
				return SetItem.SetItemFormat.Disabled;
			return SetItem.SetItemFormat.Enabled;
		}

		/// <summary>
		/// Every chosen Your Business extra, shown or not, so that one chosen in a group that is no
		/// longer the default can still be cleared.
		/// </summary>
		private SummaryItem[] BuildSummaryItems(Set[] sets, bool editable)
		{
			bool limitedCompany = this._tuQuotePage.YourBusinessGetTradingEntity(false).IsLimitedCompany;
			var setItems = sets.SelectMany(s => s.Items).ToList();
			return this._tuQuotePage.QuoteOptions.ExtraGroups
				.Where(g => !g.RestrictCategories && g.Categories != null)
				.SelectMany(g => g.Categories)
				.Where(c => c.Items != null)
				.SelectMany(c => c.Items)
				.Where(i => i.Selected && (!i.LimitedCompanyOnly || limitedCompany))
				.Distinct(i => i.Id)
				.Select(i =>
				{
					var setItem = setItems.FirstOrDefault(s => s.Id == i.Id);
					return new SummaryItem(i.Id, i.Name, true, editable && (setItem == null || setItem.Format == SetItem.SetItemFormat.Enabled));
				})
				.ToArray();
		}

		#endregion

		#region Update

		/// <summary>
		/// Maps the edited project onto the quote page and returns the project rebuilt from it. The
		/// page is repriced and written only when a value changed; the first change also starts and
		/// enables Your Business.
		/// </summary>
		private YourBusinessProject UpdateProvider(YourBusinessProject project)
		{
			lock (this._updateLock)
			{
				if (!this.Editable || project == null)
					return this.BuildProject();

				var quoteOptions = this._tuQuotePage.QuoteOptions;
				bool changed = false;
				bool quoteOptionsChanged = false;

				// Quote basics
				string description = project.Description != null ? project.Description.Text ?? string.Empty : this._tuQuotePage.YourBusinessDescription;
				if (description != this._tuQuotePage.YourBusinessDescription)
				{
					this._tuQuotePage.YourBusinessDescription = description;
					changed = true;
				}
				if (project.YearEnd != null && project.YearEnd.Date != this._shownYearEnd)
				{
					this._tuQuotePage.YourBusinessYearEnd = project.YearEnd.Date;
					this._shownYearEnd = project.YearEnd.Date;
					changed = true;
				}
				string businessTypeId = GetSelectedOptionId(project.BusinessType, quoteOptions.BusinessTypes.Select(b => b.Id));
				if (businessTypeId != null && businessTypeId != this._tuQuotePage.YourBusinessBusinessTypeId)
				{
					this._tuQuotePage.YourBusinessBusinessTypeId = businessTypeId;
					changed = true;
				}
				string auditRiskTypeId = GetSelectedOptionId(project.AuditRiskType, quoteOptions.AuditRiskTypes.Select(a => a.Id));
				if (auditRiskTypeId != null && auditRiskTypeId != this._tuQuotePage.YourBusinessAuditRiskTypeId)
				{
					this._tuQuotePage.YourBusinessAuditRiskTypeId = auditRiskTypeId;
					changed = true;
				}
				string accountingDescriptionId = GetSelectedOptionId(project.AccountingSystem, quoteOptions.AccountingSystems.Where(s => s.AccountingDescriptions != null).SelectMany(s => s.AccountingDescriptions).Select(d => d.Id));
				if (accountingDescriptionId != null && accountingDescriptionId != this._tuQuotePage.YourBusinessAccountingDescriptionId)
				{
					this._tuQuotePage.YourBusinessAccountingDescriptionId = accountingDescriptionId;
					changed = true;
				}
				string turnoverRangeId = GetSelectedOptionId(project.TurnoverRange, quoteOptions.TurnoverRanges.Select(t => t.Id));
				if (turnoverRangeId != null && turnoverRangeId != this._tuQuotePage.YourBusinessTurnoverRangeId)
				{
					this._tuQuotePage.YourBusinessTurnoverRangeId = turnoverRangeId;
					changed = true;
				}

				var setItems = project.Sets != null ? project.Sets.SelectMany(s => s.Items).ToList() : new List<SetItem>();

				// Service level: no tick keeps the current level, and of two ticks the one just
				// made wins. A new level selects the items bundled in it and clears those bundled
				// only in the old one.
				string originalServiceLevelId = this._tuQuotePage.YourBusinessServiceLevelId;
				var selectedServiceLevels = project.ServiceLevels != null ? project.ServiceLevels.Where(s => s.Selected).ToList() : new List<BooleanSetItem>();
				string serviceLevelId = originalServiceLevelId;
				if (selectedServiceLevels.Count == 1)
					serviceLevelId = selectedServiceLevels[0].Id;
				else if (selectedServiceLevels.Count > 1)
					serviceLevelId = selectedServiceLevels.First(s => s.Id != originalServiceLevelId).Id;
				if (!string.IsNullOrEmpty(serviceLevelId) && serviceLevelId != originalServiceLevelId)
				{
					this._tuQuotePage.YourBusinessServiceLevelId = serviceLevelId;
					changed = true;
					foreach (var setItem in setItems)
					{
						var extraItem = FindExtraItem(quoteOptions, setItem.Id);
						if (extraItem == null || extraItem.BundledInServiceLevelIds == null)
							continue;
						if (extraItem.BundledInServiceLevelIds.Contains(serviceLevelId))
							setItem.Selected = true;
						else if (!string.IsNullOrEmpty(originalServiceLevelId) && extraItem.BundledInServiceLevelIds.Contains(originalServiceLevelId))
							setItem.Selected = false;
					}
				}

				// The summary and the sets can both change an item; the later change wins.
				if (project.SummaryItems != null)
				{
					foreach (var summaryItem in project.SummaryItems)
					{
						var setItem = setItems.FirstOrDefault(i => i.Id == summaryItem.Id);
						if (setItem != null)
						{
							if (summaryItem.SelectedDateTime > setItem.SelectedDateTime && setItem.Selected != summaryItem.Selected)
								setItem.Selected = summaryItem.Selected;
						}
						else
						{
							var extraItem = FindExtraItem(quoteOptions, summaryItem.Id);
							if (extraItem != null && extraItem.Selected != summaryItem.Selected)
							{
								quoteOptions.ModifyExtraItemSelected(summaryItem.Id, summaryItem.Selected);
								quoteOptionsChanged = true;
							}
						}
					}
				}

				// Extras: an item chosen without its value (a zero quantity or no table row) asks
				// the user for it, and one still without a table row stays unselected.
				if (project.Sets != null)
				{
					foreach (var set in project.Sets)
					{
						foreach (var setItem in set.Items)
						{
							var extraItem = FindExtraItem(quoteOptions, setItem.Id);
							if (extraItem == null)
								continue;
							if (setItem.Selected && !extraItem.Selected && !HasChoice(setItem) && this.UI != null)
								this.UI.GetSetItemChoice(setItem);

							string before = ExtraItemChoice(extraItem);
							quoteOptions.ModifyExtraItemDescription(setItem.Id, setItem.Description);
							quoteOptions.ModifyExtraItemDiscount(setItem.Id, setItem.Discount);
							if (setItem is NumberSetItem)
							{
								int value;
								quoteOptions.ModifyExtraItemSelected(setItem.Id, set.CheckNumber(setItem.Id, out value));
								if (setItem.Selected)
									quoteOptions.ModifyExtraItemPriceMultiple(setItem.Id, value);
							}
							else if (setItem is OptionSetItem)
							{
								string[] path;
								bool chosen = set.CheckOption(setItem.Id, out path);
								quoteOptions.ModifyExtraItemSelectedTableItemIds(setItem.Id, path);
								quoteOptions.ModifyExtraItemSelected(setItem.Id, chosen && setItem.Selected);
							}
							else
							{
								quoteOptions.ModifyExtraItemSelected(setItem.Id, set.CheckBoolean(setItem.Id));
							}
							if (before != ExtraItemChoice(extraItem))
								quoteOptionsChanged = true;
							// The item's copies shown in other categories follow it.
							foreach (var copy in FindExtraItems(quoteOptions, setItem.Id).Where(i => i != extraItem))
								ModifyYourBusinessProjectModeFunctions.UpdateRestrictedExtraItemFromExtraItem(copy, extraItem);
						}
					}
				}

				// Payment method and office use
				if (project.MonthlyNotUpfrontPaymentMethod != quoteOptions.MonthlyNotUpfrontPaymentMethod)
				{
					quoteOptions.MonthlyNotUpfrontPaymentMethod = project.MonthlyNotUpfrontPaymentMethod;
					quoteOptionsChanged = true;
				}
				if ((int)project.OfficeUseState != this._tuQuotePage.YourBusinessOfficeUseState)
				{
					this._tuQuotePage.YourBusinessOfficeUseState = (int)project.OfficeUseState;
					changed = true;
				}
				if (project.OfficeUseRunningSum != this._tuQuotePage.YourBusinessOfficeUseRunningSum)
				{
					this._tuQuotePage.YourBusinessOfficeUseRunningSum = project.OfficeUseRunningSum;
					changed = true;
				}
				if (project.OfficeUseValue != this._tuQuotePage.YourBusinessOfficeUseValue)
				{
					this._tuQuotePage.YourBusinessOfficeUseValue = project.OfficeUseValue;
					changed = true;
				}
				if (project.OfficeUseDiscountShownProposal != this._tuQuotePage.YourBusinessOfficeUseDiscountShownProposal)
				{
					this._tuQuotePage.YourBusinessOfficeUseDiscountShownProposal = project.OfficeUseDiscountShownProposal;
					changed = true;
				}

				if (quoteOptionsChanged)
				{
					// The options were changed in place, so they are assigned back to be saved.
					this._tuQuotePage.QuoteOptions = quoteOptions;
					changed = true;
				}
				if (changed)
				{
					UpdateYourBusinessTotal(this._tuQuotePage);
					ModifyYourBusinessProjectModeFunctions.Save(Application, AI, this._tuQuotePage, this._clientPage.UITitle, !this._tuQuotePage.YourBusinessStarted, true);
				}

				return this.BuildProject();
			}
		}

		/// <summary>
		/// The last id of the chosen path when it names one of the given ids, else null, which
		/// leaves the stored choice as it is.
		/// </summary>
		private static string GetSelectedOptionId(OptionSetItem item, IEnumerable<string> ids)
		{
			if (item == null || item.Options == null)
				return null;
			string id = item.SelectedId.LastOrDefault();
			return id != null && ids.Contains(id) ? id : null;
		}

		private static OptionsExtraItem FindExtraItem(QuoteOptions quoteOptions, string extraItemId)
		{
			return FindExtraItems(quoteOptions, extraItemId).FirstOrDefault();
		}

		private static IEnumerable<OptionsExtraItem> FindExtraItems(QuoteOptions quoteOptions, string extraItemId)
		{
			return quoteOptions.ExtraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).Where(c => c.Items != null).SelectMany(c => c.Items).Where(i => i.Id == extraItemId);
		}

		/// <summary>
		/// A ticked item carries its value when it is a yes/no item, a quantity other than zero or
		/// an option with a chosen row.
		/// </summary>
		private static bool HasChoice(SetItem setItem)
		{
			var numberSetItem = setItem as NumberSetItem;
			if (numberSetItem != null)
				return numberSetItem.Value != 0;
			var optionSetItem = setItem as OptionSetItem;
			if (optionSetItem != null)
				return optionSetItem.SelectedId.Length > 0;
			return true;
		}

		private static string ExtraItemChoice(OptionsExtraItem extraItem)
		{
			return string.Join("|", extraItem.Selected, extraItem.Description, extraItem.DiscountPercentage, extraItem.PriceMultiple, string.Join(",", extraItem.SelectedTableItemIds ?? new string[0]));
		}

		#endregion
	}
}
