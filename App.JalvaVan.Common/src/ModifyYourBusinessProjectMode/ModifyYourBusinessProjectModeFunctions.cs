/*
 * Holds the pricing and mapping helpers for the Your Business part of a quote.
 * CalculateUpfrontPrice computes a base price once through CalculatePriceBase. The base combines
 * the trading entity and business type figures, the turnover and accounting modifiers, audit risk,
 * extras and minimum fees. CalculatePriceFinal then applies office-use discounts and the monthly
 * surcharge and splits the result over the investment months. The other methods convert between
 * extra items and the screen's set items, copy an item's settings onto its copies in other
 * categories, and save the quote page after setting its enabled and started flags. All state lives
 * on the quote page and items passed in; the class keeps none.
 */
using System.Linq;
using AF.Common;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Pages;

namespace App.JalvaVan.Common.ModifyYourBusinessProjectMode
{
    internal static class ModifyYourBusinessProjectModeFunctions
    {
        /// <summary>
        /// Returns the upfront price and gives the per-month price through monthlyPrice; with
        /// monthlyNotUpfront false both are the same upfront figure. Example: a base of 1200 with
        /// no office use, a 10% monthly charge rate and 12 months gives monthlyPrice 1200 × 1.1 /
        /// 12 = 110 and returns 1200. With allowDiscount false the office-use state is ignored,
        /// which is how the controller gets its running net total.
        /// </summary>
        internal static double CalculateUpfrontPrice(TUQuotePage tuQuotePage, string salaryId, bool monthlyNotUpfront,
            out double monthlyPrice, bool allowDiscount)
        {
            // The base is computed once and shared by both final calculations.
            var priceBase = CalculatePriceBase(tuQuotePage, salaryId, allowDiscount);

            monthlyPrice = CalculatePriceFinal(priceBase, tuQuotePage, monthlyNotUpfront, allowDiscount);

            // When paying monthly, the upfront figure is recomputed without the surcharge and
            // without the split; otherwise the first result already is the upfront price.
            return monthlyNotUpfront ? CalculatePriceFinal(priceBase, tuQuotePage, false, allowDiscount) : monthlyPrice;
        }

        internal static void Save(IApplication application, IApplicationInterface ai, TUQuotePage tuQuotePage,
            string clientPageUiTitle, bool enableYourBusiness, bool startYourBusiness)
        {
            // Set YourBusiness as started, if you have got this far through the controller
            if (enableYourBusiness)
            {
                tuQuotePage.YourBusinessEnabled = true;
            }
            if (startYourBusiness)
            {
                tuQuotePage.YourBusinessStarted = true;
            }

            // The page is written on every call, even when neither flag is set.
            Extensions.WriteQuotePageToDisk(tuQuotePage, application, ai, clientPageUiTitle);
        }

        internal static void UpdateRestrictedExtraItemFromExtraItem(OptionsExtraItem original, OptionsExtraItem master)
        {
            // A missing item or copy throws instead of being skipped.
            if (original == null || master == null)
            {
                throw new System.NullReferenceException();
            }

            // Only the item's definition is copied; the copy keeps its own selection, discount,
            // quantity and chosen rows.
            original.Name = master.Name;
            original.Description = master.Description;
            original.FixedPrice = master.FixedPrice;
            original.LookupTableItems = master.LookupTableItems;
            original.MonthlyPayrollTableItems = master.MonthlyPayrollTableItems;
            original.WeeklyPayrollTableItems = master.WeeklyPayrollTableItems;
            original.LimitedCompanyOnly = master.LimitedCompanyOnly;
            original.FixedSalaryReductionPercentage = master.FixedSalaryReductionPercentage;
            original.RelatedDocumentId = master.RelatedDocumentId;

            // Update SelectedTableItemIds if any of its entries no longer exist in the LookupTableItems or PayrollTableItems
            if (original.SelectedTableItemIds != null && !original.SelectedTableItemIds.All(i =>
            {
                // An id counts as valid when it is found in any of the three tables; a single id
                // found in none clears the whole stored selection.
                if (original.LookupTableItems.Any(l => l.Id == i)) return true;
                if (original.MonthlyPayrollTableItems.Any(l => l.Id == i))
                    return true;
                return original.WeeklyPayrollTableItems.Any(l => l.Id == i);
            }))
            {
                original.SelectedTableItemIds = null;
            }
        }

        /// <summary>
        /// Description, discount and selection are copied for every item type. Only price multiple
        /// and table items carry a further value, and a set item of the wrong kind fails its cast.
        /// </summary>
        internal static void UpdateExtraItemFromSetItem(SetItem setItem, OptionsExtraItem extraItem)
        {
            extraItem.Description = setItem.Description;
            extraItem.DiscountPercentage = setItem.Discount;
            extraItem.Selected = setItem.Selected;

            switch (extraItem.GetExtraItemType())
            {
                case OptionsExtraItem.ItemTypes.PriceMultiple:
                    extraItem.PriceMultiple = ((NumberSetItem) setItem).Value;
                    break;
                case OptionsExtraItem.ItemTypes.LookupTable:
                case OptionsExtraItem.ItemTypes.PayrollTable:
                    extraItem.SelectedTableItemIds = ((OptionSetItem) setItem).SelectedId;
                    break;
            }
        }

        /// <summary>
        /// With overrideFormat set, a disabled item that is not selected is enabled again, so only
        /// a selected locked item stays disabled; the controller passes its editable flag here.
        /// </summary>
        internal static SetItem CreateSetItemFromExtraItem(IApplicationInterface aI, OptionsExtraItem extraItem,
            SetItem.SetItemFormat format, bool fromInactiveGroup, bool overrideFormat)
        {
            SetItem newSetItem = null;

            // Don't override format if it is showStatus
            if (overrideFormat && format == SetItem.SetItemFormat.Disabled && !extraItem.Selected)
                format = SetItem.SetItemFormat.Enabled;

            // Each item type maps to one kind of set item: a fixed price becomes a yes/no item, a
            // price multiple becomes a number bounded by the lookup table's minimum and maximum,
            // and lookup and payroll tables become option lists.
            if (extraItem.GetExtraItemType() == OptionsExtraItem.ItemTypes.FixedPrice)
            {
                newSetItem = new BooleanSetItem(extraItem.Id, extraItem.Name, extraItem.Description, extraItem.DiscountPercentage,
                    extraItem.ActualPrice(), extraItem.Selected, format,
                    aI.GetCachedDocumentFile(extraItem.RelatedDocumentId), fromInactiveGroup);
            }
            else if (extraItem.GetExtraItemType() == OptionsExtraItem.ItemTypes.PriceMultiple)
            {
                newSetItem = new NumberSetItem(extraItem.Id, extraItem.Name, extraItem.Description, extraItem.DiscountPercentage,
                    extraItem.ActualPrice(), extraItem.Selected, true, format, extraItem.GetMinimumLookupTableValue(),
                    extraItem.GetMaximumLookupTableValue(), extraItem.PriceMultiple,
                    aI.GetCachedDocumentFile(extraItem.RelatedDocumentId), fromInactiveGroup);
            }
            else if (extraItem.GetExtraItemType() == OptionsExtraItem.ItemTypes.LookupTable)
            {
                newSetItem = new OptionSetItem(extraItem.Id, extraItem.Name, extraItem.Description, extraItem.DiscountPercentage,
                    extraItem.ActualPrice(), extraItem.Selected, true, format,
                    aI.GetCachedDocumentFile(extraItem.RelatedDocumentId), fromInactiveGroup,
                    CreateOptionSetItemOptions(OptionsExtraItem.ItemTypes.LookupTable, extraItem));
            }
            else if (extraItem.GetExtraItemType() == OptionsExtraItem.ItemTypes.PayrollTable)
            {
                newSetItem = new OptionSetItem(extraItem.Id, extraItem.Name, extraItem.Description, extraItem.DiscountPercentage,
                    extraItem.ActualPrice(), extraItem.Selected, true, format,
                    aI.GetCachedDocumentFile(extraItem.RelatedDocumentId), fromInactiveGroup,
                    CreateOptionSetItemOptions(OptionsExtraItem.ItemTypes.PayrollTable, extraItem));
            }
            else
            {
                // Any other item type throws NotSupportedException.
                throw new System.NotSupportedException();
            }

            return newSetItem;
        }

        internal static OptionSetItemOption[] CreateOptionSetItemOptions(OptionsExtraItem.ItemTypes type,
            OptionsExtraItem item)
        {
            OptionSetItemOption[] yourSetOptionItems = null;
            switch (type)
            {
                case OptionsExtraItem.ItemTypes.LookupTable:
                    {
                        // Each lookup row is labelled with its lower and upper figures, and the
                        // row whose id is the last stored id starts selected.
                        yourSetOptionItems = item.LookupTableItems.Select(l => new OptionSetItemOption(l.Id, l.LowerFigure + " - " + l.UpperFigure,
                            item.SelectedTableItemIds != null && l.Id == item.SelectedTableItemIds.LastOrDefault(), null)).ToArray();
                        break;
                    }
                case OptionsExtraItem.ItemTypes.PayrollTable:
                    {
                        // Payroll options form a three-level tree: Salary or Hourly, then Weekly
                        // or Monthly, then the bands of that table.
                        var weeklyOptions = item.WeeklyPayrollTableItems.Select(w => new OptionSetItemOption(w.Id, w.LowerFigure + " - " + w.UpperFigure, false, null)).ToArray();
                        var monthlyOptions = item.MonthlyPayrollTableItems.Select(w => new OptionSetItemOption(w.Id, w.LowerFigure + " - " + w.UpperFigure, false, null)).ToArray();
                        var wmOptions = new[] { new OptionSetItemOption(ModifyYourBusinessProjectModeController.GetWeeklyId(), "Weekly", false, weeklyOptions), new OptionSetItemOption(ModifyYourBusinessProjectModeController.GetMonthlyId(), "Monthly", false, monthlyOptions) };

                        // A second, separate set of option objects for the Hourly branch, so that
                        // marking a band selected under one branch does not mark it under the
                        // other.
                        var weeklyOptions2 = item.WeeklyPayrollTableItems.Select(w => new OptionSetItemOption(w.Id, w.LowerFigure + " - " + w.UpperFigure, false, null)).ToArray();
                        var monthlyOptions2 = item.MonthlyPayrollTableItems.Select(w => new OptionSetItemOption(w.Id, w.LowerFigure + " - " + w.UpperFigure, false, null)).ToArray();
                        var wmOptions2 = new[] { new OptionSetItemOption(ModifyYourBusinessProjectModeController.GetWeeklyId(), "Weekly", false, weeklyOptions2), new OptionSetItemOption(ModifyYourBusinessProjectModeController.GetMonthlyId(), "Monthly", false, monthlyOptions2) };

                        yourSetOptionItems = new[] { new OptionSetItemOption(ModifyYourBusinessProjectModeController.GetSalaryId(), "Salary", false, wmOptions), new OptionSetItemOption(ModifyYourBusinessProjectModeController.GetHourlyId(), "Hourly", false, wmOptions2) };

                        if (item.SelectedTableItemIds != null && item.SelectedTableItemIds.Length > 0)
                            yourSetOptionItems.Where(w => item.SelectedTableItemIds.Contains(w.Id)).SelectMany(w => w.Items).Where(f => item.SelectedTableItemIds.Contains(f.Id)).SelectMany(f => f.Items).First(x => item.SelectedTableItemIds.Contains(x.Id)).Selected = true;
                        break;
                    }
            }

            return yourSetOptionItems;
        }

        /// <summary>
        /// Base price before office discounts and the monthly surcharge. It is 0 when the first
        /// section is incomplete, or when office use state FinalFigure applies with discounts
        /// allowed, since CalculatePriceFinal then uses the office value directly.
        /// </summary>
        private static double CalculatePriceBase(TUQuotePage tuQuotePage, string salaryId, bool allowDiscount)
        {
            var price = 0D;
            if (tuQuotePage.YourBusinessCheckFirstSectionComplete() &&
                (tuQuotePage.YourBusinessOfficeUseState != (int)YourBusinessProject.OfficeUseStates.FinalFigure || !allowDiscount))
            {
                // The trading entity is fetched according to whether the chosen service level has
                // a zero base figure.
                var tradingEntity = tuQuotePage.YourBusinessGetTradingEntity(tuQuotePage.YourBusinessGetServiceLevel().ZeroBaseFigure);
                var businessType =
                    tuQuotePage.QuoteOptions.BusinessTypes.Where(b => b.Id == tuQuotePage.YourBusinessBusinessTypeId)
                        .First();

                // With a zero base figure the entity, business type, turnover and accounting
                // figures are skipped; audit risk, extras and minimum fees still apply.
                if (!tuQuotePage.YourBusinessGetServiceLevel().ZeroBaseFigure)
                {
                    // Example: an entity figure of 300 plus a business type figure of 200 gives
                    // 500, and a negative sum becomes 0. A turnover modifier of 20 then makes 600,
                    // and an accounting modifier of 10 makes 540.
                    var basePrice = tradingEntity.BaseFigure;
                    basePrice += businessType.BaseFigure;
                    if (basePrice < 0)
                    {
                        basePrice = 0D;
                    }
                    price += basePrice;
                    price *=
                        (double)
                            (100 +
                             tuQuotePage.QuoteOptions.TurnoverRanges.Where(
                                 t => t.Id == tuQuotePage.YourBusinessTurnoverRangeId).First().PriceModifier)/100;

                    if (!tuQuotePage.YourBusinessIsAccountingSystemOverridden())
                    {
                        price *=
                            (double)
                                (100 -
                                 tuQuotePage.QuoteOptions.AccountingSystems.SelectMany(a => a.AccountingDescriptions)
                                     .Where(d => d.Id == tuQuotePage.YourBusinessAccountingDescriptionId)
                                     .First()
                                     .PriceModifier)/100;
                    }
                    else
                    {
                        // When the accounting system is overridden, the largest reduction among
                        // the accounting descriptions tied to selected extras applies instead of
                        // the chosen description's.
                        var qualityRatingIds = tuQuotePage.YourBusinessGetSelectedExtraItemQualityRatingModifierAccountingDescriptionIds();
                        price *=
                            (double)
                                (100 -
                                 tuQuotePage.QuoteOptions.AccountingSystems.SelectMany(a => a.AccountingDescriptions)
                                     .Where(d => qualityRatingIds.Contains(d.Id))
                                     .Max(d => d.PriceModifier))/100;
                    }
                }

                // Audit risk is added as a flat value rather than a percentage.
                if (tuQuotePage.YourBusinessIsAuditRiskRequired())
                {
                    price +=
                        tuQuotePage.QuoteOptions.AuditRiskTypes.Where(
                            a => a.Id == tuQuotePage.YourBusinessAuditRiskTypeId).First().Value;
                }

                price += tuQuotePage.YourBusinessExtraItemsTotal(salaryId);

                if (price < 0)
                {
                    price = 0;
                }
                // The minimum fees are applied after the clamp at zero, so the base is never below
                // either minimum.
                price = System.Math.Max(price, tradingEntity.MinimumFee);
                price = System.Math.Max(price, businessType.MinimumFee);
            }
            return price;
        }

        private static double CalculatePriceFinal(double calculatePriceBaseResult, TUQuotePage tuQuotePage,
            bool monthlyNotUpfront, bool allowDiscount)
        {
            var price = calculatePriceBaseResult;
            if (tuQuotePage.YourBusinessCheckFirstSectionComplete())
            {
                // FinalFigure takes effect only when discounts are allowed; otherwise the normal
                // path runs.
                if (tuQuotePage.YourBusinessOfficeUseState != (int)YourBusinessProject.OfficeUseStates.FinalFigure || !allowDiscount)
                {
                    if (tuQuotePage.YourBusinessOfficeUseState == (int)YourBusinessProject.OfficeUseStates.FixedDiscount && allowDiscount)
                    {
                        // FixedDiscount subtracts a fixed amount, which can take the price below zero.
                        price -= tuQuotePage.YourBusinessOfficeUseValue;
                    }
                    else if (tuQuotePage.YourBusinessOfficeUseState == (int)YourBusinessProject.OfficeUseStates.Discount && allowDiscount)
                    {
                        // Discount subtracts a percentage, e.g. 1000 with 15 gives 850.
                        price *= (double) (100 - tuQuotePage.YourBusinessOfficeUseValue)/100;
                    }
                    // The monthly surcharge applies after any office discount. Example: 850 with a
                    // 10% rate gives 935.
                    if (monthlyNotUpfront)
                    {
                        price *= (double) (100 + tuQuotePage.QuoteOptions.MonthlyPaymentChargeRatePercentage)/100;
                    }
                }
                else
                {
                    // FinalFigure with discounts allowed replaces the price with the office value,
                    // still spread over months below.
                    price = tuQuotePage.YourBusinessOfficeUseValue;
                }
                // Both branches are split over the investment months when paying monthly.
                if (monthlyNotUpfront)
                {
                    price /= tuQuotePage.QuoteOptions.InvestmentMonths;
                }
            }
            return price;
        }
    }
}
