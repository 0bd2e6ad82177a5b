/*
 * Models an optional extra priced in one of four ways: a fixed price, a row picked from a lookup
 * table, a per-unit rate looked up by quantity, or a row from the monthly or weekly payroll
 * tables. ActualPrice picks the base price from the item type and the selected rows. FinalPrice
 * then applies the salary reduction, the item's own discount and any service-level bundle
 * discount. The type is stored as an int in ItemType and cast to the enum on read.
 */
using System;
using System.Linq;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsExtraItem
    {
        /// <summary>
        /// PayrollTables is an alias with the same value, 3, as PayrollTable, so both names reach
        /// one switch case.
        /// </summary>
        public enum ItemTypes
        {
            FixedPrice = 0,
            LookupTable = 1,
            PriceMultiple = 2,
            PayrollTable = 3,
            PayrollTables = PayrollTable
        }

        public ItemTypes ExtraItemType
        {
            get
            {
                return (ItemTypes)ItemType;
            }
            set
            {
                ItemType = (int)value;
            }
        }
        public string Id { get; internal set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string FPAText { get; set; }
        public double FixedPrice { get; set; }
        public LookupTableItem[] LookupTableItems { get; set; }
        public LookupTableItem[] MonthlyPayrollTableItems { get; set; }
        public LookupTableItem[] WeeklyPayrollTableItems { get; set; }
        public string QualityRatingModifierAccountingDescriptionId { get; set; }
        public string[] BundledInServiceLevelIds { get; set; }
        public bool LimitedCompanyOnly { get; set; }
        public int FixedSalaryReductionPercentage { get; set; }
        public int RelatedDocumentId { get; set; }
        public OptionsExtraItemOrder[] ShownInExtraCategories { get; set; }
        public string[] ShownInExtraCategoryIds { get; set; }
        public int ItemType { get; set; }
        public int PriceMultiple { get; set; }
        public bool Selected { get; set; }
        public bool Disabled { get; set; }
        public string[] SelectedTableItemIds { get; set; }
        public int DiscountPercentage { get; set; }

        public OptionsExtraItem()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Each construction draws a fresh GUID as Id. Selected, Disabled, SelectedTableItemIds and
        /// DiscountPercentage keep their defaults.
        /// </summary>
        private OptionsExtraItem(ItemTypes itemType, string name, string description, string fpaText, double fixedPrice, LookupTableItem[] lookupTableItems, LookupTableItem[] monthlyPayrollTableItems, LookupTableItem[] weeklyPayrollTableItems, int priceMultiple, string qualityRatingModifierAccountingDescriptionId, string[] bundledInServiceLevelIds, bool limitedCompanyOnly, int fixedSalaryReductionPercentage, int relatedDocumentId, OptionsExtraItemOrder[] shownInExtraCategories)
        {
            Id = Guid.NewGuid().ToString();
            ItemType = (int)itemType;
            Name = name;
            Description = description;
            FPAText = fpaText;
            FixedPrice = fixedPrice;
            LookupTableItems = lookupTableItems;
            MonthlyPayrollTableItems = monthlyPayrollTableItems;
            WeeklyPayrollTableItems = weeklyPayrollTableItems;
            PriceMultiple = priceMultiple;
            QualityRatingModifierAccountingDescriptionId = qualityRatingModifierAccountingDescriptionId;
            BundledInServiceLevelIds = bundledInServiceLevelIds;
            LimitedCompanyOnly = limitedCompanyOnly;
            FixedSalaryReductionPercentage = fixedSalaryReductionPercentage;
            RelatedDocumentId = relatedDocumentId;
            ShownInExtraCategories = shownInExtraCategories;
        }

        /// <summary>
        /// Only Id, Selected and PriceMultiple are compared, so changes to the name, prices or
        /// selected table rows do not affect equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj) || GetType() != obj.GetType()) return false;
            var extraItem = (OptionsExtraItem)obj;
            return extraItem.Id == Id && extraItem.Selected == Selected && extraItem.PriceMultiple == PriceMultiple;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Runs the private constructor first, then replaces its generated GUID with the given id.
        /// </summary>
        internal OptionsExtraItem(string id, ItemTypes itemType, string name, string description, string fpaText, double fixedPrice, LookupTableItem[] lookupTableItems, LookupTableItem[] monthlyPayrollTableItems, LookupTableItem[] weeklyPayrollTableItems, int priceMultiple, string qualityRatingModifierAccountingDescriptionId, string[] bundledInServiceLevelIds, bool limitedCompanyOnly, int fixedSalaryReductionPercentage, int relatedDocumentId, OptionsExtraItemOrder[] shownInExtraCategories)
            : this(itemType, name, description, fpaText, fixedPrice, lookupTableItems, monthlyPayrollTableItems, weeklyPayrollTableItems, priceMultiple, qualityRatingModifierAccountingDescriptionId, bundledInServiceLevelIds, limitedCompanyOnly, fixedSalaryReductionPercentage, relatedDocumentId, shownInExtraCategories)
        {
            Id = id;
        }

        /// <summary>
        /// LookupTable and PayrollTable items need at least one selected row id, otherwise the
        /// price is 0. FixedPrice and PriceMultiple items are priced regardless, and an ItemType
        /// that matches no case also gives 0.
        /// </summary>
        internal double ActualPrice()
        {
            var actualPrice = 0d;
            if ((SelectedTableItemIds != null && SelectedTableItemIds.Count() > 0
                 || GetExtraItemType() == ItemTypes.FixedPrice)
                || GetExtraItemType() == ItemTypes.PriceMultiple)
            {
                switch (GetExtraItemType())
                {
                    case ItemTypes.FixedPrice:
                        actualPrice = FixedPrice;
                        break;
                    // Uses the last selected row id. First throws when no row in LookupTableItems
                    // has that id.
                    case ItemTypes.LookupTable:
                        actualPrice =
                            LookupTableItems.Where(i => i.Id == SelectedTableItemIds.Last()).First().Price;
                        break;
                    case ItemTypes.PriceMultiple:
                        // Finds the first row whose inclusive range contains the quantity and
                        // multiplies that row's unit price by the quantity. Example: quantity 12
                        // with rows 1–10 at 5 and 11–20 at 4 gives 4 × 12 = 48. A quantity that no
                        // row covers makes First throw.
                        actualPrice = PriceMultiple == 0 ? 0 : LookupTableItems.Where(i => i.LowerFigure <= PriceMultiple && i.UpperFigure >= PriceMultiple).First().Price * PriceMultiple;
                        break;
                    case ItemTypes.PayrollTable:
                        // Searches both payroll tables for the last selected row id; both tables
                        // must be non-null for Union to run.
                        actualPrice = MonthlyPayrollTableItems.Union(WeeklyPayrollTableItems).Where(i => i.Id == SelectedTableItemIds.Last()).First().Price;
                        break;
                }
            }
            return actualPrice;
        }

        /// <summary>
        /// Returns 0 for an unselected item; otherwise applies each reduction in turn as a
        /// multiplier. Example: a payroll item has base 200, its selected rows include salaryId,
        /// and its salary reduction is 25%, which gives 150. A 10% DiscountPercentage then gives
        /// 135, and a bundled service level with a 50% discount gives 67.5.
        /// </summary>
        internal double FinalPrice(string selectedServiceLevelId, int serviceLevelDiscountPercentage, string salaryId)
        {
            var finalPrice = 0d;
            if (Selected)
            {
                finalPrice = ActualPrice();
                if (!string.IsNullOrEmpty(salaryId) && GetExtraItemType() == ItemTypes.PayrollTable &&
                    SelectedTableItemIds != null && SelectedTableItemIds.Contains(salaryId))
                    finalPrice *= (100 - FixedSalaryReductionPercentage) / 100d;

                // Dividing by 100d keeps the fraction; integer division would turn (100 - 10) /
                // 100 into 0.
                finalPrice *= (100 - DiscountPercentage) / 100d;

                if (!string.IsNullOrEmpty(selectedServiceLevelId) && BundledInServiceLevelIds != null && BundledInServiceLevelIds.Contains(selectedServiceLevelId))
                    finalPrice *= (100 - serviceLevelDiscountPercentage) / 100d;
            }
            return finalPrice;
        }

        internal ItemTypes GetExtraItemType()
        {
            return (ItemTypes)ItemType;
        }

        /// <summary>
        /// Min and Max throw on an empty or null LookupTableItems, so both need at least one row.
        /// </summary>
        internal int GetMinimumLookupTableValue()
        {
            return LookupTableItems.Min(i => i.LowerFigure);
        }

        internal int GetMaximumLookupTableValue()
        {
            return LookupTableItems.Max(i => i.UpperFigure);
        }
    }

}
