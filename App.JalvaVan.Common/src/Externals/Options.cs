/*
 * Holds the settings that drive a quote: general payment settings, bank details, per-product fee
 * settings, and nested collections of service levels, trading entities, extras and accounting
 * systems. Its internal helpers flatten the nested collections into lists, skipping any inner
 * array that is null, and some keep only the restricted or the unrestricted groups by their flag.
 * The sales tax suffix and percentage can be set only through the internal constructor; the public
 * one leaves them null and 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.JalvaVan.Common.Externals
{
    public class Options
    {
        /// <summary>
        /// Read-only after construction and exposed through GetSalesTaxSuffix and
        /// GetSalesTaxPercentage.
        /// </summary>
        private readonly string _salesTaxSuffix;
        private readonly double _salesTaxPercentage;
        public string UpdateError { get; internal set; }
        public string GetSalesTaxSuffix
        {
            get
            {
                return _salesTaxSuffix;
            }
        }
        public double GetSalesTaxPercentage
        {
            get
            {
                return _salesTaxPercentage;
            }
        }
        public int GeneralInvestmentPeriodMonths { get; set; }
        public bool GeneralDisplayCalculateButton { get; set; }
        public int GeneralMonthlyPaymentChargeRate { get; set; }
        public bool GeneralDisplayPayMethodOption { get; set; }
        public bool GeneralPaymentTypeStandingOrderNotDirectDebit { get; set; }
        public int GeneralSpecialProjectFPATemplateDocumentId { get; set; }
        public int GeneralDirectDebitTemplateDocumentId { get; set; }
        public int GeneralStandingOrderTemplateDocumentId { get; set; }
        public OptionsServiceLevelCollection[] ServiceLevelsCollections { get; set; }
        public OptionsTradingEntity[] TradingEntities { get; set; }
        public OptionsBusinessType[] BusinessTypes { get; set; }
        public OptionsTurnoverRange[] TurnoverRanges { get; set; }
        public OptionsAuditRiskType[] AuditRiskTypes { get; set; }
        public OptionsAccountingSystem[] AccountingSystems { get; set; }
        public OptionsExtraGroup[] ExtraGroups { get; set; }
        public bool GeneralSalesTaxRegistered { get; set; }
        public bool GeneralAllowRightSwipe { get; set; }

        //Bank Details
        public string GeneralBankName { get; set; }
        public string GeneralBankAddress { get; set; }
        public string GeneralBankAccountName { get; set; }
        public string GeneralBankSortCode { get; set; }
        public string GeneralBankAccountNumber { get; set; }

        //Your Tax
        public int YourTaxFPATemplateDocumentId { get; set; }
        public int YourTaxDiscountPercentage { get; set; }
        public DateTime YourTaxDiscountBringInDate { get; set; }
        public int YourTaxDiscountPercentageOfFeePaidUpfront { get; set; }

        //Mortgage Reference
        public int MortgageReferenceFPATemplateDocumentId { get; set; }
        public double MortgageReferencePriceAsPercentageOfLoan { get; set; }
        public double MortgageReferenceMinimumFee { get; set; }
        public double MortgageReferenceMaximumFee { get; set; }
        public double MortgageReferenceStandardServiceDiscount { get; set; }
        public double MortgageReferenceLtvAdjustmentThreshold { get; set; }
        public double MortgageReferenceLtvAdjustment { get; set; }

        public Options()
        {
        }

        /// <summary>
        /// Visible only inside the assembly; they stay false and 0 until assigned.
        /// </summary>
        internal bool MonthlyNotUpfrontPaymentMethod { get; set; }
        internal int PrintPriceListsTemplateDocumentId { get; set; }
        internal int PrintWorkingsTemplateDocumentId { get; set; }

        /// <summary>
        /// Sets only the sales tax values. Every collection property stays null until assigned, and
        /// the helper methods below need their outer arrays assigned before use.
        /// </summary>
        internal Options(string salesTaxSuffix, double salesTaxPercentage)
        {
            _salesTaxSuffix = salesTaxSuffix;
            _salesTaxPercentage = salesTaxPercentage;
        }

        /// <summary>
        /// Flattens each collection's service levels into their ids, in collection order.
        /// ServiceLevelsCollections itself must not be null, since LINQ's Where throws on a null
        /// source.
        /// </summary>
        internal List<string> GetAllServiceLevelIds()
        {
            return ServiceLevelsCollections.Where(c => c.ServiceLevels != null).SelectMany(c => c.ServiceLevels).Select(s => s.Id).ToList();
        }

        /// <summary>
        /// Walks from groups to categories to items, skipping null Categories or Items arrays at
        /// each level. The order follows groups, then categories, then items.
        /// </summary>
        internal List<OptionsExtraItem> GetAllExtraItems()
        {
            return ExtraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).Where(g => g.Items != null).SelectMany(c => c.Items).ToList();
        }

        /// <summary>
        /// The restricted and unrestricted helpers split the groups by RestrictCategories, so their
        /// two results together hold the same items as GetAllExtraItems.
        /// </summary>
        internal List<OptionsExtraItem> GetAllRestrictedExtraItems()
        {
            return ExtraGroups.Where(g => g.RestrictCategories && g.Categories != null).SelectMany(g => g.Categories).Where(g => g.Items != null).SelectMany(c => c.Items).ToList();
        }

        internal List<OptionsExtraItem> GetAllUnRestrictedExtraItems()
        {
            return ExtraGroups.Where(g => !g.RestrictCategories && g.Categories != null).SelectMany(g => g.Categories).Where(g => g.Items != null).SelectMany(c => c.Items).ToList();
        }

        /// <summary>
        /// Keeps items that are selected and not listed in ShownInExtraCategories under the id of
        /// the category being scanned; an item with no such list counts whenever it is selected. If
        /// one item object sits in several categories, it is added once for each category where it
        /// passes.
        /// </summary>
        internal List<OptionsExtraItem> GetAllSelectedExtraItems()
        {
            var selectedExtraItems = new List<OptionsExtraItem>();
            foreach (var category in ExtraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories))
            {
                if (category.Items == null) continue;
                var orderedExtraItems = category.Items.Where(i => i.Selected && (i.ShownInExtraCategories == null || i.ShownInExtraCategories != null && !i.ShownInExtraCategories.Any(o => o.ExtraCategoryId == category.Id))).ToArray();
                if (orderedExtraItems.Length > 0)
                    selectedExtraItems.AddRange(orderedExtraItems);
            }

            return selectedExtraItems;
        }

        internal List<string> GetAllExtraCategoryIds()
        {
            return ExtraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).Select(c => c.Id).ToList();
        }

        /// <summary>
        /// Flattens the descriptions of all accounting systems; AccountingSystems must be assigned.
        /// </summary>
        internal List<OptionsAccountingDescription> GetAllAccountingDescriptions()
        {
            return AccountingSystems.Where(s => s.AccountingDescriptions != null).SelectMany(s => s.AccountingDescriptions).ToList();
        }

        internal List<OptionsExtraCategory> GetAllExtraCategories()
        {
            return ExtraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).ToList();
        }

        internal List<OptionsExtraCategory> GetAllRestrictedExtraCategories()
        {
            return ExtraGroups.Where(g => g.RestrictCategories && g.Categories != null).SelectMany(g => g.Categories).ToList();
        }

        internal List<OptionsServiceLevel> GetAllServiceLevels()
        {
            return ServiceLevelsCollections.Where(c => c.ServiceLevels != null).SelectMany(c => c.ServiceLevels).ToList();
        }

        /// <summary>
        /// Splits collections by RestrictServiceLevels, in the same way the restricted and
        /// unrestricted extra-item helpers split groups.
        /// </summary>
        internal List<OptionsServiceLevel> GetAllRestrictedServiceLevels()
        {
            return
                ServiceLevelsCollections.Where(c => c.RestrictServiceLevels && c.ServiceLevels != null)
                    .SelectMany(c => c.ServiceLevels)
                    .ToList();
        }

        internal List<OptionsServiceLevel> GetAllUnRestrictedServiceLevels()
        {
            return
                ServiceLevelsCollections.Where(c => !c.RestrictServiceLevels && c.ServiceLevels != null)
                    .SelectMany(c => c.ServiceLevels)
                    .ToList();
        }

        /// <summary>
        /// Returns the first collection whose service levels include the id. First throws
        /// InvalidOperationException when no collection holds the id, so callers must pass an id
        /// that exists.
        /// </summary>
        internal OptionsServiceLevelCollection GetServiceLevelCollectionFromServiceLevelId(string serviceLevelId)
        {
            return
                ServiceLevelsCollections.Where(
                    c =>
                        c.ServiceLevels != null &&
                        c.ServiceLevels.Any(l => l.Id == serviceLevelId)).First();
        }
    }
}
