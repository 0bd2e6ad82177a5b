/*
 * Runs an editing screen for one tax project on a quote page. Execute either creates a new project
 * or snapshots the existing one and marks it started. It then builds a YourTax view model from
 * service levels, filtered extra categories and a description, and passes it to UI.Begin along
 * with three provider callbacks. TotalProvider, ModifyReturn and ModifyComplete all copy the
 * edited view model back into the shared _yourTaxInternal through UpdateYourTaxInternal.
 * ModifyComplete then adds or updates the project in the quote page's other projects, saves the
 * page only if something changed, and calls the completion action.
 */
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;
using App.JalvaVan.Common.ModifyYourBusinessProjectMode;
using App.JalvaVan.Common.Pages;
using AF.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.JalvaVan.Common.ModifyYourTaxMode
{
	internal class ModifyYourTaxModeController : ModeController<IModifyYourTaxModeUserInterface>, IModifyYourTaxModeController
	{
		private YourTaxInternal _yourTaxInternal;
		/// <summary>
		/// Snapshot of the project's state before this edit, taken in Execute; it stays null when
		/// Execute created the project.
		/// </summary>
		private YourTaxInternal _originalYourTax;
		private string _uiTitle;
		private TUQuotePage _tuQuotePage;
		private CountryInfoPage _countryInfoPage;
		private bool _salesTaxRegistered;
		private bool _showDashboard;
		private Action _complete;

		public ModifyYourTaxModeController(IApplication application, IApplicationInterface aI, YourTaxInternal yourTaxInternal, string uiTitle, TUQuotePage tuQuotePage, CountryInfoPage countryInfoPage, bool salesTaxRegistered, bool showDashboard, Action complete)
			: base(application, aI)
		{
			this._yourTaxInternal = yourTaxInternal;
			this._uiTitle = uiTitle;
			this._tuQuotePage = tuQuotePage;
			this._countryInfoPage = countryInfoPage;
			this._salesTaxRegistered = salesTaxRegistered;
			this._showDashboard = showDashboard;
			this._complete = complete;
		}

		public override void Execute()
		{
			if (this._yourTaxInternal == null)
			{
				bool canRemove = !this._tuQuotePage.YourBusinessEnabled || this._tuQuotePage.YourBusinessEnabled && this._tuQuotePage.QuoteOptions.MonthlyNotUpfrontPaymentMethod;
				// A new project is created here, so there is no snapshot to compare against later.
				this._yourTaxInternal = (YourTaxInternal)App.JalvaVan.Common.Application.CreateOtherProject(OtherProject.ProjectType.YourTaxInternal, _tuQuotePage, true);
			}
			else
			{
				// The copy is taken before Selected and Started are set below, so ModifyComplete
				// compares against the state from before the screen opened.
				this._originalYourTax = new YourTaxInternal(this._yourTaxInternal.Id, this._yourTaxInternal.Description, (OtherProject.ProjectType)this._yourTaxInternal.Type, this._yourTaxInternal.ServiceLevels, this._yourTaxInternal.ExtraCategories, this._yourTaxInternal.SelectedServiceLevelId, this._yourTaxInternal.MonthlyNotUpFront, this._yourTaxInternal.Selected, this._yourTaxInternal.Started);
				// Opening a project that has not been started selects it and marks it started.
				if (!this._yourTaxInternal.Started)
				{
					this._yourTaxInternal.Selected = true;
					this._yourTaxInternal.Started = true;
				}
			}

			double months = this._tuQuotePage.QuoteOptions.InvestmentMonths;
			// For example, 12 months gives "Your investment will be over 12 months", and 1 gives
			// "... 1 month".
			string investmentLine = "Your investment will be over " + months + " month" + (months != 1 ? "s" : "");
			// Each service level becomes a tick item, selected when its id equals the stored level
			// id; all are disabled once the quote is accepted.
			var serviceLevels = this._yourTaxInternal.ServiceLevels.Select(l => new BooleanSetItem(l.Id, l.Name, null, 0, 0, l.Id == this._yourTaxInternal.SelectedServiceLevelId, this._tuQuotePage.IsQuoteAccepted ? SetItem.SetItemFormat.Disabled : SetItem.SetItemFormat.Enabled, this.AI.GetCachedDocumentFile(l.RelatedDocumentId), false)).ToArray();
			// Limited-company-only items are dropped unless the trading entity is a limited
			// company. An item is enabled only while the quote is not accepted and either its
			// category restricts bundling, or a level is selected and that level allows item
			// selection or the item is not bundled into it.
			var yourTaxSets = this._yourTaxInternal.ExtraCategories.Select(c => new Set(c.Id, c.Title, true, c.Items.Where(i => !i.LimitedCompanyOnly || this._tuQuotePage.YourBusinessGetTradingEntity(false).IsLimitedCompany).Select(i => ModifyYourBusinessProjectModeFunctions.CreateSetItemFromExtraItem(this.AI, i, !this._tuQuotePage.IsQuoteAccepted && (c.RestrictBundling || (serviceLevels.Any(l => l.Selected) && (this._yourTaxInternal.ServiceLevels.Single(l => l.Id == this._yourTaxInternal.SelectedServiceLevelId).AllowItemSelection || i.BundledInServiceLevelIds == null || !i.BundledInServiceLevelIds.Contains(serviceLevels.First(l => l.Selected).Id)))) ? SetItem.SetItemFormat.Enabled : SetItem.SetItemFormat.Disabled, false, false)).ToArray())).ToArray();
			var description = new TextSetItem("Description", this._yourTaxInternal.Description) { Format = this._tuQuotePage.IsQuoteAccepted ? SetItem.SetItemFormat.Disabled : SetItem.SetItemFormat.Enabled };
			var yourTax = new YourTax(this._yourTaxInternal.Id, description, yourTaxSets, this._yourTaxInternal.MonthlyNotUpFront, serviceLevels);

			// The sales tax suffix is shown only when registered; the last three arguments are the
			// callbacks the UI uses to refresh the total, tag line and investment line.
			this.UI.Begin("Your Tax - " + this._uiTitle + " - " + this._tuQuotePage.UIQuoteDate, _salesTaxRegistered ? _countryInfoPage.SalesTaxSuffix : string.Empty, this._countryInfoPage.CurrencySymbol, investmentLine, this._showDashboard, yourTax, !this._tuQuotePage.IsQuoteAccepted, TotalProvider, TagLineVisibleProvider, InvestmentLineProvider);
		}

		/// <summary>
		/// Returns the same object that UpdateYourTaxInternal may have changed, such as selection
		/// flags and item formats.
		/// </summary>
		public YourTax ModifyReturn(YourTax yourTax)
		{
			this.UpdateYourTaxInternal(yourTax);
			return yourTax;
		}

		public void ModifyComplete(YourTax yourTax)
		{
			bool quotePageChanged = false;
			
			this.UpdateYourTaxInternal(yourTax);

			var otherProjects = this._tuQuotePage.GetOtherProjects().ToList();
			// If the quote page has no tax project with this id, a new entry is built from the
			// edited project and appended.
			if (!this._tuQuotePage.GetYourTaxes().Any(o => o.Id == this._yourTaxInternal.Id))
			{
				otherProjects.Add(new YourTaxInternal(this._yourTaxInternal.Id, this._yourTaxInternal.Description, OtherProject.ProjectType.YourTaxInternal, this._yourTaxInternal.ServiceLevels.Select(l => new OptionsServiceLevel(l.Id, l.Name, l.BundledDiscountPercentage, l.RelatedDocumentId, l.AllowItemSelection, l.ZeroBaseFigure)).ToArray(), this._yourTaxInternal.ExtraCategories.Select(c => new OptionsExtraCategory(c.Id, c.Title, c.Items, c.RestrictBundling)).ToArray(), this._yourTaxInternal.SelectedServiceLevelId, this._yourTaxInternal.MonthlyNotUpFront, this._yourTaxInternal.Selected, this._yourTaxInternal.Started)); 
				quotePageChanged = true;
			}
			else
			{
				foreach (var otherProject in otherProjects.Where(o => o.Id == this._yourTaxInternal.Id))
				{
					// The stored entry gets the edited fields when it no longer equals the
					// snapshot taken in Execute.
					if (!((YourTaxInternal)otherProject).Equals(this._originalYourTax))
					{
						otherProject.Description = this._yourTaxInternal.Description;
						((YourTaxInternal)otherProject).ExtraCategories = this._yourTaxInternal.ExtraCategories;
						((YourTaxInternal)otherProject).ServiceLevels = this._yourTaxInternal.ServiceLevels;
						((YourTaxInternal)otherProject).SelectedServiceLevelId = this._yourTaxInternal.SelectedServiceLevelId;
						otherProject.MonthlyNotUpFront = this._yourTaxInternal.MonthlyNotUpFront;
						otherProject.Started = this._yourTaxInternal.Started;
						otherProject.Selected = this._yourTaxInternal.Selected;
						quotePageChanged = true;
					}
				}
			}

			// The page is saved to disk only when an entry was added or updated.
			if (quotePageChanged)
			{
				this._tuQuotePage.SetOtherProjects(otherProjects.ToArray());
				this._tuQuotePage.WriteQuotePageToDisk(this.Application, this.AI, this._uiTitle);
			}

			// The completion action runs whether or not anything changed.
			this._complete();
		}

		public void ShowDashboard()
		{
			// The dashboard is only reachable when the screen was opened with it; the first listed
			// application is activated.
			if (this._showDashboard)
				AI.ActivateApplication(AI.Applications[0]);
		}

		/// <summary>
		/// Syncs the model first so the total matches the current screen. With no level chosen the
		/// total is 0. When paying monthly, a price of 1200 over 12 months gives 100.
		/// </summary>
		private double TotalProvider(YourTax yourTax)
		{
			double price = 0;
			this.UpdateYourTaxInternal(yourTax);
			if (!String.IsNullOrEmpty(this._yourTaxInternal.SelectedServiceLevelId))
			{
				double itemPrice = this._yourTaxInternal.Price(this._tuQuotePage.QuoteOptions);
				price = this._yourTaxInternal.MonthlyNotUpFront ? itemPrice / this._tuQuotePage.QuoteOptions.InvestmentMonths : itemPrice;
			}
			return price;
		}

		private bool TagLineVisibleProvider(YourTax yourTax)
		{
			return yourTax.MonthlyNotUpFront;
		}

		private string InvestmentLineProvider(YourTax yourTax)
		{
			return App.JalvaVan.Common.Application.GetInvestmentLine(this._salesTaxRegistered, yourTax.MonthlyNotUpFront);
		}

		private void UpdateYourTaxInternal(YourTax yourTax)
		{
			this._yourTaxInternal.Description = yourTax.Description.Text;
			this._yourTaxInternal.MonthlyNotUpFront = yourTax.MonthlyNotUpFront;

			// Kept so that a change of level can be detected below.
			var originalSelectedServiceLevelId = this._yourTaxInternal.SelectedServiceLevelId;
			var selectedServiceLevelCount = yourTax.ServiceLevels.Count(s => s.Selected);
			// The UI ticks the new level without clearing the old one. With A stored and B ticked,
			// the count is 2, so the level that is not the stored one, B, wins. With none ticked,
			// the stored id stays.
			if (selectedServiceLevelCount == 1)
				this._yourTaxInternal.SelectedServiceLevelId = yourTax.ServiceLevels.Single(s => s.Selected).Id;
			else if (selectedServiceLevelCount > 1)
				this._yourTaxInternal.SelectedServiceLevelId = yourTax.ServiceLevels.First(s => s.Selected && s.Id != this._yourTaxInternal.SelectedServiceLevelId).Id;
			// Resyncs the ticks so that only the stored level shows as selected, or none if no
			// level is stored.
			foreach (var serviceLevel in yourTax.ServiceLevels)
				serviceLevel.Selected = !String.IsNullOrEmpty(this._yourTaxInternal.SelectedServiceLevelId) && serviceLevel.Id == this._yourTaxInternal.SelectedServiceLevelId;

			// Only a change of level re-evaluates items in categories that do not restrict
			// bundling.
			if (!String.IsNullOrEmpty(this._yourTaxInternal.SelectedServiceLevelId) && this._yourTaxInternal.SelectedServiceLevelId != originalSelectedServiceLevelId)
			{
				bool allowItemSelection = this._yourTaxInternal.ServiceLevels.Single(l => l.Id == this._yourTaxInternal.SelectedServiceLevelId).AllowItemSelection;
				var setItems = new List<SetItem>();
				foreach (SetItem setItem in yourTax.YourTaxSets.Where(s => this._yourTaxInternal.ExtraCategories.Where(c => !c.RestrictBundling).Select(c => c.Id).Contains(s.Id)).SelectMany(s => s.Items))
				{
					// With no earlier level, Execute disabled these items, so they are enabled
					// here.
					if (String.IsNullOrEmpty(originalSelectedServiceLevelId))
						setItem.Format = SetItem.SetItemFormat.Enabled;

					// Single throws unless exactly one extra item has this id.
					var bundledInServiceLevelIds = this._yourTaxInternal.ExtraCategories.SelectMany(c => c.Items).Single(i => i.Id == setItem.Id).BundledInServiceLevelIds;
					if (bundledInServiceLevelIds != null)
					{
						// An item bundled into the new level is ticked and locked unless the level
						// allows item selection. Items that still need a value, such as a zero
						// number or an unset option, are collected.
						if (bundledInServiceLevelIds.Contains(this._yourTaxInternal.SelectedServiceLevelId))
						{
							setItem.Selected = true;
							setItem.Format = allowItemSelection ? SetItem.SetItemFormat.Enabled : SetItem.SetItemFormat.Disabled;
							if (!(setItem is BooleanSetItem || (setItem is NumberSetItem && ((NumberSetItem)setItem).Value != 0) || (setItem is OptionSetItem && ((OptionSetItem)setItem).SelectedId != null && ((OptionSetItem)setItem).SelectedId.Length > 0)))
							{
								setItems.Add(setItem);
							}
						}
						else if (bundledInServiceLevelIds.Contains(originalSelectedServiceLevelId))
						{
							// An item bundled only into the old level is unticked and unlocked.
							setItem.Selected = false;
							setItem.Format = SetItem.SetItemFormat.Enabled;
						}
					}
				}

				// Asks the UI to choose a value for each collected item.
				setItems = setItems.Select(i => this.UI.GetSetItemChoice(i)).ToList();
			}

			// Gets the extra item with id from the external set item with the same id (i.e. updates the extra item from the external set item)
			foreach (var extraItem in this._yourTaxInternal.ExtraCategories.SelectMany(c => c.Items).Where(i => !i.LimitedCompanyOnly || this._tuQuotePage.YourBusinessGetTradingEntity(false).IsLimitedCompany))
			{
				// Uses the same limited-company filter as Execute, so each remaining extra item
				// has a matching set item; Single throws otherwise.
				ModifyYourBusinessProjectModeFunctions.UpdateExtraItemFromSetItem(yourTax.YourTaxSets.SelectMany(s => s.Items).Single(i => i.Id == extraItem.Id), extraItem);
			}
		}
	}
}
