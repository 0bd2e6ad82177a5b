/*
 * Holds quote settings: payment flags, template document ids, mortgage reference and tax discount
 * figures. It also holds a tree of extra groups, where each group has categories and each category
 * holds extra items. The query methods flatten that tree into item arrays. They pick groups by
 * their Default and RestrictCategories flags and by whether the group's feature code restrictions
 * match the codes passed in. The Modify methods find an item by id anywhere in the tree, ignoring
 * flags and feature codes, and change one field on that item in place. Later queries return the
 * same item objects, so they see the change.
 */
using App.JalvaVan.Common.Externals;
using System;
using System.Linq;

namespace App.JalvaVan.Common.Internals
{
    class QuoteOptions
    {
        public bool MonthlyNotUpfrontPaymentMethod { get; set; }
        public int InvestmentMonths { get; set; }
        public int MonthlyPaymentChargeRatePercentage { get; set; }
        public bool DisplayCalculateButton { get; set; }
        public bool DisplayPayMethodOptions { get; set; }
        public bool DirectDebitNotStandingOrder { get; set; }
        public int SpecialProjectFPATemplateDocumentId { get; set; }
        public int DirectDebitTemplateDocumentId { get; set; }
        public int StandingOrderTemplateDocumentId { get; set; }
        public int PrintPriceListsTemplateDocumentId { get; set; }
        public int PrintWorkingsTemplateDocumentId { get; set; }
        public OptionsTradingEntity[] TradingEntities { get; set; }
        public OptionsBusinessType[] BusinessTypes { get; set; }
        public OptionsAuditRiskType[] AuditRiskTypes { get; set; }
        public OptionsTurnoverRange[] TurnoverRanges { get; set; }
        public OptionsAccountingSystem[] AccountingSystems { get; set; }
        public OptionsServiceLevelCollection[] ServiceLevelCollections { get; set; }
        public OptionsExtraGroup[] ExtraGroups { get; set; }
        public int MortgageReferenceFPATemplateDocumentId { get; set; }
        public double MortgageReferencePriceAsPercentageOfLoan { get; set; }
        public double MortgageReferenceMinimumFee { get; set; }
        public double MortgageReferenceMaximumFee { get; set; }
        public double MortgageReferenceStandardServiceDiscount { get; set; }
        public double MortgageReferenceLtvAdjustmentThreshold { get; set; }
        public double MortgageReferenceLtvAdjustment { get; set; }
        public int YourTaxFPATemplateDocumentId { get; set; }
        public int YourTaxDiscountPercentage { get; set; }
        public DateTime YourTaxDiscountBringInDate { get; set; }
        public int YourTaxDiscountPercentageOfFeePaidUpfront { get; set; }

        /// <summary>
        /// Returns the first group flagged Default, in array order. First throws
        /// InvalidOperationException when no group has the flag. The Cast changes nothing, because
        /// the elements are already OptionsExtraGroup.
        /// </summary>
        public OptionsExtraGroup GetActiveExtraGroup()
        {
            return ExtraGroups
                .Where(e => e.Default)
                .Cast<OptionsExtraGroup>()
                .First();
        }
        /// <summary>
        /// Collects items from groups that are neither Default nor RestrictCategories. A group's
        /// feature code restrictions must also be null, empty, or share at least one code with
        /// relevantQuotePageFeatureCodes. For example, a group restricted to codes 3 and 7 is kept
        /// for input {7} and dropped for input {1}. Categories with null Items are skipped.
        /// </summary>
        public OptionsExtraItem[] GetInactiveExtraGroupItems(int[] relevantQuotePageFeatureCodes)
        {
            return ExtraGroups
                .Where(e => !e.Default && !e.RestrictCategories &&
                    (e.FeatureCodeRestrictions == null || !e.FeatureCodeRestrictions.Any() ||
                    e.FeatureCodeRestrictions.Any(c => relevantQuotePageFeatureCodes.Contains(c))))
                .SelectMany(g => g.Categories)
                .Where(c => c.Items != null)
                .SelectMany(c => c.Items)
                .ToArray();
        }
        /// <summary>
        /// Uses the same feature code filter as GetInactiveExtraGroupItems, but the Default group
        /// is included too. The result is the active and inactive unrestricted items together.
        /// </summary>
        public OptionsExtraItem[] GetAllExtraItems(int[] relevantQuotePageFeatureCodes)
        {
            return ExtraGroups
                .Where(e => !e.RestrictCategories &&
                    (e.FeatureCodeRestrictions == null || !e.FeatureCodeRestrictions.Any() ||
                    e.FeatureCodeRestrictions.Any(c => relevantQuotePageFeatureCodes.Contains(c))))
                .SelectMany(g => g.Categories)
                .Where(c => c.Items != null)
                .SelectMany(c => c.Items)
                .ToArray();
        }
        /// <summary>
        /// Takes the opposite RestrictCategories choice from GetAllExtraItems: only groups with
        /// that flag set, under the same feature code filter.
        /// </summary>
        public OptionsExtraItem[] GetAllRestrictedExtraItems(int[] relevantQuotePageFeatureCodes)
        {
            return ExtraGroups
                .Where(e => e.RestrictCategories &&
                    (e.FeatureCodeRestrictions == null || !e.FeatureCodeRestrictions.Any() ||
                    e.FeatureCodeRestrictions.Any(c => relevantQuotePageFeatureCodes.Contains(c))))
                .SelectMany(g => g.Categories)
                .Where(c => c.Items != null)
                .SelectMany(c => c.Items)
                .ToArray();
        }

        /// <summary>
        /// Searches every group for an item with this id, whatever the group's flags or feature
        /// codes. An unknown id changes nothing. If ids repeat, only the first match in group
        /// order, then category order, is updated.
        /// </summary>
        public void ModifyExtraItemSelected(string extraItemId, bool selected)
        {
            // The Any check keeps First from throwing an InvalidOperationException when the id is
            // absent.
            if (ExtraGroups
                .SelectMany(g => g.Categories)
                .Where(c => c.Items != null)
                .SelectMany(c => c.Items)
                .Where(i => i.Id == extraItemId)
                .Any())
            {
                ExtraGroups
                    .SelectMany(g => g.Categories)
                    .Where(c => c.Items != null)
                    .SelectMany(c => c.Items)
                    .Where(i => i.Id == extraItemId)
                    .First().Selected = selected;
            }
        }
        /// <summary>
        /// Same lookup as ModifyExtraItemSelected; it replaces the item's Description.
        /// </summary>
        public void ModifyExtraItemDescription(string extraItemId, string description)
        {
            if (ExtraGroups
                .SelectMany(g => g.Categories)
                .Where(c => c.Items != null)
                .SelectMany(c => c.Items)
                .Where(i => i.Id == extraItemId)
                .Any())
            {
                ExtraGroups
                    .SelectMany(g => g.Categories)
                    .Where(c => c.Items != null)
                    .SelectMany(c => c.Items)
                    .Where(i => i.Id == extraItemId)
                    .First().Description = description;
            }
        }
        /// <summary>
        /// Same lookup; the value is stored as DiscountPercentage without any range check.
        /// </summary>
        public void ModifyExtraItemDiscount(string extraItemId, int discount)
        {
            if (ExtraGroups
                .SelectMany(g => g.Categories)
                .Where(c => c.Items != null)
                .SelectMany(c => c.Items)
                .Where(i => i.Id == extraItemId)
                .Any())
            {
                ExtraGroups
                    .SelectMany(g => g.Categories)
                    .Where(c => c.Items != null)
                    .SelectMany(c => c.Items)
                    .Where(i => i.Id == extraItemId)
                    .First().DiscountPercentage = discount;
            }
        }
        /// <summary>
        /// Same lookup; it sets PriceMultiple on the first matching item.
        /// </summary>
        public void ModifyExtraItemPriceMultiple(string extraItemId, int priceMultiple)
        {
            if (ExtraGroups
                .SelectMany(g => g.Categories)
                .Where(c => c.Items != null)
                .SelectMany(c => c.Items)
                .Where(i => i.Id == extraItemId)
                .Any())
            {
                ExtraGroups
                    .SelectMany(g => g.Categories)
                    .Where(c => c.Items != null)
                    .SelectMany(c => c.Items)
                    .Where(i => i.Id == extraItemId)
                    .First().PriceMultiple = priceMultiple;
            }
        }
        /// <summary>
        /// Same lookup; it stores the caller's array reference itself, so later changes to that
        /// array show through the item.
        /// </summary>
        public void ModifyExtraItemSelectedTableItemIds(string extraItemId, string[] selectedTableItemIds)
        {
            if (ExtraGroups
                .SelectMany(g => g.Categories)
                .Where(c => c.Items != null)
                .SelectMany(c => c.Items)
                .Where(i => i.Id == extraItemId)
                .Any())
            {
                ExtraGroups
                    .SelectMany(g => g.Categories)
                    .Where(c => c.Items != null)
                    .SelectMany(c => c.Items)
                    .Where(i => i.Id == extraItemId)
                    .First().SelectedTableItemIds = selectedTableItemIds;
            }
        }
    }
}
