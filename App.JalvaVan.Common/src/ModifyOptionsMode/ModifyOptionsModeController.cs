/*
 * Lets a user edit quote pricing options, either for a whole division or for a single quote, and
 * stores them again when the user leaves. Execute turns the stored QuoteOptions and the company
 * settings into an Options baseline held in _original. It inserts shown copies of linked extra
 * items and hands a deep copy to the user interface, with Update as its change callback. Each
 * Update runs a table of rules over the edited copy: validation rules repair values in place, then
 * verify rules may reject the edit with a message, and on rejection the baseline is sent back. On
 * success the edit becomes the new baseline, and SaveOptionsAndReturn, the print methods and the
 * company actions rebuild QuoteOptions from it, merging back the service level collections and
 * extra groups hidden by feature codes. Execute must run before any other call, because it fills
 * _rules, _original, the hidden lists and the item map that the other methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AF.Common;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;
using App.JalvaVan.Common.ModifyOptionsMode;
using App.JalvaVan.Common.ModifyYourBusinessProjectMode;
using App.JalvaVan.Common.Pages;
using App.JalvaVan.Common.ProposalMode;
using Lib.Common;
using Lib.Common.DocPicker;
using Lib.Common.Modes;
using Lib.Common.Pages;
using Lib.Common.PDF;

namespace App.JalvaVan.Common.ModifyOptionsMode
{
    /// <summary>
    /// Which constructor was used decides the mode. Exactly one of _tuDivisionSettingsPage and
    /// _tuQuotePage is set, and the branches below test which one is null to choose the title, the
    /// rule phases and the save target.
    /// </summary>
    internal class ModifyOptionsModeController : ModeController<IModifyOptionsModeUserInterface>, IModifyOptionsModeController
    {
        /// <summary>
        /// Passed to _complete when the mode ends. ShowPrevious sends Return and each company
        /// action sends its own reload value; the save work before it is the same in every case.
        /// </summary>
        public enum ChangeModeResult { Return, ReloadDivisionToCompany, ReloadCompanyToDivision, ReloadCompanyToDefault }
        //
        private readonly CompanySettingsPage _companySettingsPage;
        /// <summary>
        /// Supplies the sales tax suffix and percentage for the Options baseline, and the currency
        /// symbol used when printing.
        /// </summary>
        private readonly CountryInfoPage _countryInfoPage;
        /// <summary>
        /// Set only by the first constructor. When it is non-null the mode edits division options:
        /// the title says Division, phase 2 rules are skipped, and saving writes this page on a
        /// background task.
        /// </summary>
        private readonly TUDivisionSettingsPage _tuDivisionSettingsPage;
        /// <summary>
        /// Set only by the second constructor. In quote mode it supplies the quote's selected ids
        /// for the phase 2 rules and the accepted state that hides Reset, and PrintWorkings and
        /// PrintProposal read from it.
        /// </summary>
        private readonly TUQuotePage _tuQuotePage;
        /// <summary>
        /// Read only by the print methods, for field values and for the proposal title.
        /// </summary>
        private readonly ClientPage _clientPage;
        /// <summary>
        /// Gates the three company actions and the write of company settings on save. When false,
        /// any change to a company field makes the edit fail in phase 1.
        /// </summary>
        private readonly bool _canEditCompanyOptions;
        /// <summary>
        /// Prefix for the two logon URLs given to the user interface; it is also passed to the
        /// price list field replacer.
        /// </summary>
        private readonly string _pelbeVelDomain;
        /// <summary>
        /// A service level collection or extra group that has feature code restrictions is editable
        /// only if at least one of its codes appears in this list.
        /// </summary>
        private readonly int[] _relevantQuotePageFeatureCodes;
        /// <summary>
        /// All four go to the user interface. _allowYourBusiness also switches off the phase 1
        /// checks on item counts, item types and service level counts inside restricted categories
        /// and collections, and it and _allowYourTax go to the price list replacer.
        /// </summary>
        private readonly bool _allowYourBusiness, _allowYourTax, _allowMRT, _allowSpecialProject;
        /// <summary>
        /// These go straight to the user interface; nothing else in this class reads them.
        /// </summary>
        private readonly int _allowPMI, _allowTotalAccountingSolutionServiceLevel, _allowTotalAccountingSolutionExtraGroup;
        /// <summary>
        /// _showDashboard gates ShowDashboard, and both flags are passed to the user interface.
        /// </summary>
        private readonly bool _showDashboard, _noSBInterfaceEnabled;
        /// <summary>
        /// Called once, at the end of SaveOptionsAndReturn, with the result and whether any
        /// document id changed during the last edit.
        /// </summary>
        private readonly Action<ChangeModeResult, bool> _complete;
        /// <summary>
        /// Filled by BuildRulesTable at the start of Execute. Update selects from it by RuleType
        /// but keeps the table order.
        /// </summary>
        private Rule[] _rules;
        /// <summary>
        /// The last accepted options. Rules compare each edited copy against it to find deletions
        /// and changes, and a deep copy of each edit that passes replaces it.
        /// </summary>
        private Options _original;
        /// <summary>
        /// The numeric order of these values is used by Update to choose which rules apply, so new
        /// types must keep Validation &lt; VerifyPhase1 &lt; VerifyPhase2.
        /// </summary>
        private enum RuleType { Validation, VerifyPhase1, VerifyPhase2 }
        /// <summary>
        /// Returns null when the options pass, and a message for the user when they do not.
        /// </summary>
        private delegate string RuleDelegate(Options modified);
        /// <summary>
        /// Pairs a rule method with its phase, so Update can filter the table by RuleType without
        /// changing the order in which rules run.
        /// </summary>
        private class Rule
        {
            public RuleType Type { get; private set; }
            public RuleDelegate Delegate { get; private set; }
            public Rule(RuleType type, RuleDelegate del) { Type = type; Delegate = del; }
        }
        //
        private const int _ruleMinimumNegativeValue = -2000000000, _ruleMaximumValue = 2000000000;
        //
        public ModifyOptionsModeController(IApplication application, IApplicationInterface aI, CompanySettingsPage companySettingsPage, CountryInfoPage countryInfoPage, TUDivisionSettingsPage tuDivisionSettingsPage, ClientPage clientPage, bool canEditCompanyOptions, string pelbeVelDomain, int[] relevantQuotePageFeatureCodes, bool allowYourBusiness, bool allowYourTax, bool allowMRT, bool allowSpecialProject, int allowPMI, int allowTotalAccountingSolutionServiceLevel, int allowTotalAccountingSolutionExtraGroup, bool showDashboard, bool noSBInterfaceEnabled, Action<ChangeModeResult, bool> complete)
            : base(application, aI)
        {
            _companySettingsPage = companySettingsPage;
            _countryInfoPage = countryInfoPage;
            _tuDivisionSettingsPage = tuDivisionSettingsPage;
            // A null quote page is what marks division mode for Execute, Update and
            // SaveOptionsAndReturn.
            _tuQuotePage = null;
            _clientPage = clientPage;
            _canEditCompanyOptions = canEditCompanyOptions;
            _pelbeVelDomain = pelbeVelDomain;
            _relevantQuotePageFeatureCodes = relevantQuotePageFeatureCodes;
            _allowYourBusiness = allowYourBusiness;
            _allowYourTax = allowYourTax;
            _allowMRT = allowMRT;
            _allowSpecialProject = allowSpecialProject;
            _allowPMI = allowPMI;
            _allowTotalAccountingSolutionServiceLevel = allowTotalAccountingSolutionServiceLevel;
            _allowTotalAccountingSolutionExtraGroup = allowTotalAccountingSolutionExtraGroup;
            _allowSpecialProject = allowSpecialProject;
            _showDashboard = showDashboard;
            _noSBInterfaceEnabled = noSBInterfaceEnabled;
            _complete = complete;
        }
        //
        public ModifyOptionsModeController(IApplication application, IApplicationInterface aI, CompanySettingsPage companySettingsPage, CountryInfoPage countryInfoPage, TUQuotePage tuQuotePage, ClientPage clientPage, bool canEditCompanyOptions, string pelbeVelDomain, int[] relevantQuotePageFeatureCodes, bool allowYourBusiness, bool allowYourTax, bool allowMRT, bool allowSpecialProject, int allowPMI, int allowTotalAccountingSolutionServiceLevel, int allowTotalAccountingSolutionExtraGroup, bool showDashboard, bool noSBInterfaceEnabled, Action<ChangeModeResult, bool> complete)
            : base(application, aI)
        {
            _companySettingsPage = companySettingsPage;
            _countryInfoPage = countryInfoPage;
            // The quote-mode constructor leaves the division page null, so Execute reads the quote
            // page's options and saving only sets them on that page in memory.
            _tuDivisionSettingsPage = null;
            _tuQuotePage = tuQuotePage;
            _clientPage = clientPage;
            _canEditCompanyOptions = canEditCompanyOptions;
            _pelbeVelDomain = pelbeVelDomain;
            _relevantQuotePageFeatureCodes = relevantQuotePageFeatureCodes;
            _allowYourBusiness = allowYourBusiness;
            _allowYourTax = allowYourTax;
            _allowMRT = allowMRT;
            _allowSpecialProject = allowSpecialProject;
            _allowPMI = allowPMI;
            _allowTotalAccountingSolutionServiceLevel = allowTotalAccountingSolutionServiceLevel;
            _allowTotalAccountingSolutionExtraGroup = allowTotalAccountingSolutionExtraGroup;
            _showDashboard = showDashboard;
            _noSBInterfaceEnabled = noSBInterfaceEnabled;
            _complete = complete;
        }
        //
        public override void Execute()
        {
            // Update reads _rules, and Update is handed to the user interface further down, so the
            // table has to exist first.
            BuildRulesTable();
            // Division mode reads the division page's options. Otherwise the quote page is used,
            // and it must then be non-null.
            QuoteOptions quoteOptions = _tuDivisionSettingsPage != null ? _tuDivisionSettingsPage.QuoteOptions : _tuQuotePage.QuoteOptions;
            //
            _original = new Options(_countryInfoPage.SalesTaxSuffix.Replace("+", ""), _countryInfoPage.SalesTaxPercentage);
            // The General, MortgageReference, YourTax and print template fields are copied one for
            // one here, and CreateQuoteOptionsFromOriginal copies them back the same way.
            _original.GeneralInvestmentPeriodMonths = quoteOptions.InvestmentMonths;
            _original.GeneralDisplayCalculateButton = quoteOptions.DisplayCalculateButton;
            _original.GeneralMonthlyPaymentChargeRate = quoteOptions.MonthlyPaymentChargeRatePercentage;
            _original.GeneralDisplayPayMethodOption = quoteOptions.DisplayPayMethodOptions;
            // The two types store this choice with opposite meanings, so it is inverted here and
            // inverted again in CreateQuoteOptionsFromOriginal. A round trip keeps the stored
            // value.
            _original.GeneralPaymentTypeStandingOrderNotDirectDebit = !quoteOptions.DirectDebitNotStandingOrder;
            _original.GeneralSpecialProjectFPATemplateDocumentId = quoteOptions.SpecialProjectFPATemplateDocumentId;
            _original.GeneralDirectDebitTemplateDocumentId = quoteOptions.DirectDebitTemplateDocumentId;
            _original.GeneralStandingOrderTemplateDocumentId = quoteOptions.StandingOrderTemplateDocumentId;
            // Only collections with no feature restriction, or one matching a relevant feature
            // code, are shown for editing. The rest are held in _leftOverServiceLevelCollections
            // and merged back on save, so hidden collections are not lost.
            _original.ServiceLevelsCollections = quoteOptions.ServiceLevelCollections.Where(c => c.FeatureCodeRestrictions == null || !c.FeatureCodeRestrictions.Any() || c.FeatureCodeRestrictions.Any(r => _relevantQuotePageFeatureCodes.Contains(r))).ToArray();
            // Trading entities, business types, turnover ranges, audit risks and accounting
            // systems are not filtered by feature code, so all of them are editable.
            _original.TradingEntities = quoteOptions.TradingEntities;
            _original.BusinessTypes = quoteOptions.BusinessTypes;
            _original.TurnoverRanges = quoteOptions.TurnoverRanges;
            _original.AuditRiskTypes = quoteOptions.AuditRiskTypes;
            _original.AccountingSystems = quoteOptions.AccountingSystems;
            // Extra groups are filtered by the same feature-code rule. _allExtraGroups keeps the
            // full list so unseen groups survive a save.
            OptionsExtraGroup[] extraGroups = quoteOptions.ExtraGroups.Where(g => g.FeatureCodeRestrictions == null || !g.FeatureCodeRestrictions.Any() || g.FeatureCodeRestrictions.Any(c => _relevantQuotePageFeatureCodes.Contains(c))).ToArray();
            // With update false, PreUpdateExtraGroups only records the item map and inserts the
            // shown copies, so the baseline already has the layout the user sees.
            _original.ExtraGroups = PreUpdateExtraGroups(extraGroups);
            // Company fields come from the company settings page rather than the quote options,
            // and SaveOptionsAndReturn writes them back to that page.
            _original.GeneralSalesTaxRegistered = _companySettingsPage.SalesTaxRegistered;
            _original.GeneralAllowRightSwipe = _companySettingsPage.SummarySwipeEnabled;
            _original.GeneralBankName = _companySettingsPage.BankName;
            _original.GeneralBankAddress = _companySettingsPage.BankAddress;
            _original.GeneralBankAccountName = _companySettingsPage.BankAccountName;
            _original.GeneralBankSortCode = _companySettingsPage.BankSortCode;
            _original.GeneralBankAccountNumber = _companySettingsPage.BankAccountNumber;
            _original.MortgageReferenceFPATemplateDocumentId = quoteOptions.MortgageReferenceFPATemplateDocumentId;
            _original.MortgageReferencePriceAsPercentageOfLoan = quoteOptions.MortgageReferencePriceAsPercentageOfLoan;
            _original.MortgageReferenceMinimumFee = quoteOptions.MortgageReferenceMinimumFee;
            _original.MortgageReferenceMaximumFee = quoteOptions.MortgageReferenceMaximumFee;
            _original.MortgageReferenceStandardServiceDiscount = quoteOptions.MortgageReferenceStandardServiceDiscount;
            _original.MortgageReferenceLtvAdjustmentThreshold = quoteOptions.MortgageReferenceLtvAdjustmentThreshold;
            _original.MortgageReferenceLtvAdjustment = quoteOptions.MortgageReferenceLtvAdjustment;
            _original.YourTaxFPATemplateDocumentId = quoteOptions.YourTaxFPATemplateDocumentId;
            _original.YourTaxDiscountPercentage = quoteOptions.YourTaxDiscountPercentage;
            // DateTime.MinValue is treated as "not set" and replaced with the current time.
            _original.YourTaxDiscountBringInDate = quoteOptions.YourTaxDiscountBringInDate == DateTime.MinValue ? DateTime.Now : quoteOptions.YourTaxDiscountBringInDate;
            _original.YourTaxDiscountPercentageOfFeePaidUpfront = quoteOptions.YourTaxDiscountPercentageOfFeePaidUpfront;
            _original.MonthlyNotUpfrontPaymentMethod = quoteOptions.MonthlyNotUpfrontPaymentMethod;
            _original.PrintPriceListsTemplateDocumentId = quoteOptions.PrintPriceListsTemplateDocumentId;
            _original.PrintWorkingsTemplateDocumentId = quoteOptions.PrintWorkingsTemplateDocumentId;
            // The exact complement of the collection filter above: collections whose restriction
            // list is non-empty and shares no code with the relevant codes.
            // CreateQuoteOptionsFromOriginal appends them again on save.
            _leftOverServiceLevelCollections = quoteOptions.ServiceLevelCollections.Where(c => c.FeatureCodeRestrictions != null && c.FeatureCodeRestrictions.Any() && !c.FeatureCodeRestrictions.Any(r => _relevantQuotePageFeatureCodes.Contains(r))).ToArray();
            // Holds every group, filtered or not, in stored order. CreateQuoteOptionsFromOriginal
            // overwrites the edited groups in this list by Id.
            _allExtraGroups = quoteOptions.ExtraGroups.ToList();
            // The user interface edits a deep copy while _original stays the baseline that the
            // rules compare against to find deletions and changes.
            Options clone = (Options)App.JalvaVan.Common.Application.DeepCopy(_original);
            //
            string mode1Url = _pelbeVelDomain + "/account/logon?token=" + AI.UserSessionToken + "&mode=1&documentid=";
            // The two URLs differ only in the mode value. Each carries the session token and ends
            // at documentid=, so a document id can be appended.
            string mode2Url = _pelbeVelDomain + "/account/logon?token=" + AI.UserSessionToken + "&mode=2&documentid=";
            // Reset is offered for division options, and for a quote only while it is not yet
            // accepted.
            bool showReset = _tuQuotePage == null || !_tuQuotePage.IsQuoteAccepted;
            //
            UI.Begin(
                "Options - " + (_tuDivisionSettingsPage == null ? "Quote" : "Division") + " Options",
                _tuQuotePage == null ? "Clients" : "Modules",
                _showDashboard,
                _noSBInterfaceEnabled,
                clone,
                showReset,
                _tuDivisionSettingsPage == null,
                _canEditCompanyOptions,
                mode1Url,
                mode2Url,
                _allowYourBusiness,
                _allowYourTax,
                _allowMRT,
                _allowSpecialProject,
                _allowPMI,
                _allowTotalAccountingSolutionServiceLevel,
                _allowTotalAccountingSolutionExtraGroup,
                modified => Update(modified),
                (title, documentId, isWordFile) => DocPickerProvider(title, documentId, isWordFile));
        }
        //
        private OptionsExtraGroup[] PreUpdateExtraGroups(OptionsExtraGroup[] extraGroups, bool update = false)
        {
            // In this method a "linked" item is an entry in a category's Items whose
            // ShownInExtraCategories names that same category. It is a shown copy of an item whose
            // home is another category.
            OptionsExtraCategory[] extraCategories = extraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).ToArray();
            // Update mode runs on edited options. It first records where the user left each shown
            // copy, then strips the copies, so the rebuild below starts from home items only.
            if (update)
            {
                // extraCategories spans the categories of every group, so shown copies are handled
                // in every category, whether or not it is anyone's home.
                foreach (OptionsExtraCategory category in extraCategories)
                {
                    if (category.Items != null)
                    {
                        // These are the shown copies in this category, meaning items that list
                        // this category's Id in their ShownInExtraCategories.
                        var mapExtraItems = category.Items.Where(i => i.ShownInExtraCategories != null && i.ShownInExtraCategories.Any(o => o.ExtraCategoryId == category.Id)).ToArray();
                        if (mapExtraItems != null && mapExtraItems.Any())
                        {
                            // Take the Order from the original item and apply to the linked item.
                            foreach (OptionsExtraItem linkedItem in mapExtraItems)
                            {
                                // The home category is the one holding the item without listing
                                // itself in the item's ShownInExtraCategories.
                                OptionsExtraCategory parentCategory = extraCategories.FirstOrDefault(c => c.Items != null && c.Items.Contains(linkedItem) && !linkedItem.ShownInExtraCategories.Any(s => s.ExtraCategoryId == c.Id));
                                // When no category holds the item as its home, its Order is not
                                // updated, but the copy is still removed below.
                                if (parentCategory != null)
                                {
                                    // The item is looked up by Id in the home category, so the new
                                    // Order is written on the home item's entry, which the rebuild
                                    // further down reads. Single throws unless the home holds
                                    // exactly one item with that Id.
                                    OptionsExtraItem originalItem = parentCategory.Items.Single(i => i.Id == linkedItem.Id);
                                    // itemOrder is null when the home item no longer lists this
                                    // category, and then no position is recorded.
                                    OptionsExtraItemOrder itemOrder = originalItem.ShownInExtraCategories.FirstOrDefault(o => o.ExtraCategoryId == category.Id);
                                    if (itemOrder != null)
                                    {
                                        // The shown copy's current index becomes the stored Order.
                                        // For example, if the copy sits third in the category, its
                                        // Order becomes 2.
                                        itemOrder.Order = Array.FindIndex(category.Items, t => t.Id == originalItem.Id);
                                    }
                                }
                            }
                            // Only shown copies are stripped. Items whose home is this category
                            // stay where they are and keep their order.
                            category.Items = category.Items.Where(i => i.ShownInExtraCategories == null || !i.ShownInExtraCategories.Any(c => c.ExtraCategoryId == category.Id)).ToArray();
                        }
                        // _mapExtraItems still holds the item-to-category pairs from the previous
                        // call here. An item whose Id was recorded under another category is
                        // removed from this one.
                        OptionsExtraItem[] unlinkedItems = category.Items.Where(i => _mapExtraItems.Any(m => m.Item1 == i.Id && m.Item2 != category.Id)).ToArray();
                        if (unlinkedItems != null && unlinkedItems.Any())
                        {
                            // Removal matches by Id, so every entry whose Id was recorded under
                            // another category is dropped from this one.
                            category.Items = category.Items.Where(i => !unlinkedItems.Any(u => u.Id == i.Id)).ToArray();
                        }
                    }
                }
            }
            // The map is built before shown copies are inserted, so it records each item only
            // against the categories it physically sits in.
            _mapExtraItems = extraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).Where(c => c.Items != null).SelectMany(c => c.Items, (parent, children) => new Tuple<string, string>(children.Id, parent.Id)).ToList();
            // Add the linked items to the extra groups in the order that they appear.
            OptionsExtraItem[] linkedExtraItems = extraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).Where(c => c.Items != null).SelectMany(c => c.Items).Where(i => i.ShownInExtraCategories != null && i.ShownInExtraCategories.Any()).ToArray();
            // The second pass goes over the same categories. Each one receives the home items that
            // name it, placed at their stored Order.
            foreach (OptionsExtraCategory category in extraCategories)
            {
                // Drawn from linkedExtraItems, which was collected before any insert in this pass,
                // so a copy added to one category is not picked up again for another.
                var extraItems = linkedExtraItems.Where(i => i.ShownInExtraCategories.Any(f => f.ExtraCategoryId == category.Id)).ToList();
                if (extraItems != null && extraItems.Count > 0)
                {
                    // A category with no items can still receive shown copies; its null Items
                    // becomes an empty array first.
                    if (category.Items == null) category.Items = new OptionsExtraItem[0];
                    if (extraItems != null && extraItems.Count > 0)
                    {
                        // Inserts go into a list so positions can shift, and the result is written
                        // back as an array at the end.
                        List<OptionsExtraItem> newList = category.Items.ToList();
                        // The sort puts the copies into ascending Order before insertion, so each
                        // Insert lands at its stored index after earlier inserts have shifted the
                        // list.
                        extraItems.Sort(new OptionsExtraItemOrderComparer(category.Id));
                        foreach (OptionsExtraItem extraItem in extraItems)
                        {
                            // Single throws if the item lists this category more than once, so
                            // each item may appear at most once per category.
                            OptionsExtraItemOrder orderCategory = extraItem.ShownInExtraCategories.Single(i => i.ExtraCategoryId == category.Id);
                            // An Order that is negative or past the end appends the item. For
                            // example, with items [A, B], Order 1 gives [A, X, B] and Order 5
                            // gives [A, B, X].
                            if (orderCategory.Order < 0 || orderCategory.Order >= newList.Count)
                            {
                                newList.Add(extraItem);
                            }
                            else
                            {
                                newList.Insert(orderCategory.Order, extraItem);
                            }
                        }
                        category.Items = newList.ToArray();
                        // Orders are rewritten to the actual resulting index, so an appended
                        // item's Order of 5 in the example becomes 2.
                        foreach (OptionsExtraItem extraItem in extraItems)
                        {
                            OptionsExtraItemOrder orderCategory = extraItem.ShownInExtraCategories.Single(i => i.ExtraCategoryId == category.Id);
                            orderCategory.Order = Array.FindIndex(category.Items, t => t.Id == extraItem.Id);
                        }
                    }
                }
            }
            // The same array that was passed in is returned, with its categories changed in place,
            // and callers assign it back.
            return extraGroups;
            
        }
        //
        public void CopyDivisionToCompany()
        {
            // Each of the three company-level actions does nothing unless company editing is
            // allowed.
            if (_canEditCompanyOptions) SaveOptionsAndReturn(ChangeModeResult.ReloadDivisionToCompany);
        }
        //
        public void CopyCompanyOptionsToDivision()
        {
            // The save is the same as in ShowPrevious; only the result handed to _complete
            // differs.
            if (_canEditCompanyOptions) SaveOptionsAndReturn(ChangeModeResult.ReloadCompanyToDivision);
        }
        //
        public void ResetCompanyOptionsToDefault()
        {
            // No reset happens in this class. The current options are saved, and
            // ReloadCompanyToDefault is handed to _complete.
            if (_canEditCompanyOptions) SaveOptionsAndReturn(ChangeModeResult.ReloadCompanyToDefault);
        }
        //
        public string PrintWorkings(out string error)
        {
            // error stays empty on success, so callers read the returned path and the error
            // together.
            error = string.Empty;
            // Built from _original, so the print shows the last accepted Update and not edits the
            // rules have not yet passed. Building it also strips shown copies from _original's own
            // categories.
            QuoteOptions quoteOptions = CreateQuoteOptionsFromOriginal();
            // An empty or null result means the template is not in the local cache, and then no
            // PDF is made.
            string workingsPriceListsHtml = AI.GetCachedDocumentFile(quoteOptions.PrintWorkingsTemplateDocumentId);
            TemplateDocument workingsPriceListsTemplateDocument = null;
            if (string.IsNullOrEmpty(workingsPriceListsHtml)) error = "This document is not currently cached : print workings template";
            else
            {
                // The print uses a copy of the quote page carrying the edited options, so the real
                // quote page is not changed by printing.
                TUQuotePage tQuotePage = new TUQuotePage(_tuQuotePage);
                // Only the options are replaced on the copy; everything else the replacer reads
                // comes from the quote page as it stands.
                tQuotePage.QuoteOptions = quoteOptions;
                // The template HTML and the field values from the replacer make up the single
                // document handed to the PDF tool.
                workingsPriceListsTemplateDocument = new TemplateDocument(workingsPriceListsHtml, ProposalModeControllerFieldReplacer.ReplacePrintWorkingsFields(AI, tQuotePage, _clientPage, _countryInfoPage.CurrencySymbol));
            }
            string filename = "Print Workings";
            // An empty path means no PDF was made; error then says why.
            return workingsPriceListsTemplateDocument != null ? UI.CreatePDFTool().CreateDocument(filename, new [] { workingsPriceListsTemplateDocument }, false) : string.Empty;
        }
        //
        public string PrintPriceLists(out string error)
        {
            error = string.Empty;
            // Same source as PrintWorkings: the options as last accepted, with hidden collections
            // and groups merged back in.
            QuoteOptions quoteOptions = CreateQuoteOptionsFromOriginal();
            string priceListsHtml = AI.GetCachedDocumentFile(quoteOptions.PrintPriceListsTemplateDocumentId);
            TemplateDocument priceListsTemplateDocument = null;
            // Unlike PrintWorkings, no quote page copy is built. The replacer works from the
            // options, the domain, the currency symbol, the feature codes and two allow flags.
            if (string.IsNullOrEmpty(priceListsHtml)) error = "This document is not currently cached : print price lists template";
            else priceListsTemplateDocument = new TemplateDocument(priceListsHtml, ProposalModeControllerFieldReplacer.ReplacePrintPriceListsFields(AI, quoteOptions, _pelbeVelDomain, _countryInfoPage.CurrencySymbol, _relevantQuotePageFeatureCodes, _allowYourBusiness, _allowYourTax));
            // The path is empty when the template was missing; otherwise it is the path the PDF
            // tool returns for the Price Lists document.
            return priceListsTemplateDocument != null ? UI.CreatePDFTool().CreateDocument("Price Lists", new[] {priceListsTemplateDocument}, false) : string.Empty;
        }
        //
        public string PrintProposal(out string error)
        {
            error = string.Empty;
            string path = string.Empty;
            // The generator works from the pages as they stand rather than from _original, and its
            // out parameter overwrites the empty error set above.
            List<TemplateDocument> templateDocuments = ProposalModeControllerGenerator.CreateProposalTemplates(AI, _clientPage, _tuQuotePage, out error, _countryInfoPage, _companySettingsPage, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null);
            // A PDF is attempted only when the generator reported no error and returned a list.
            if (String.IsNullOrEmpty(error) && templateDocuments != null)
            {
                try
                {
                    // The leading interpolation just inserts the literal "Proposal".
                    string title = $"{"Proposal"} - {_clientPage.UITitle} - {_tuQuotePage.UIQuoteDate}";
                    // An empty template list gives an empty path with no error message.
                    path = templateDocuments.Any() ? UI.CreatePDFTool().CreateDocument(title, templateDocuments.ToArray(), false) : string.Empty;
                }
                catch
                {
                    // Any exception while building the title or the PDF becomes this message, and
                    // the path stays empty.
                    error = "The proposal cannot be created due to an incorrect file format";
                }
            }
            return path;
        }
        //
        public void ShowPrevious()
        {
            // Leaving the mode always saves: whatever _original holds is written back before
            // _complete runs.
            SaveOptionsAndReturn(ChangeModeResult.Return);
        }
        //
        public void ShowDashboard()
        {
            // The dashboard is taken to be the first registered application.
            if (_showDashboard) AI.ActivateApplication(AI.Applications[0]);
        }
        //
        #region Yes/No And Basic Questions
        //
        public bool CheckEditExtraItem(OptionsExtraCategory category, OptionsExtraItem extraItem, out string title, out string message)
        {
            // The item is a shown copy here when its own link list names this category.
            if (extraItem.ShownInExtraCategories != null && extraItem.ShownInExtraCategories.Any(c => c.ExtraCategoryId == category.Id))
            {
                // A shown copy cannot be edited in place. The message names the group and category
                // where its home item lives.
                OptionsExtraCategory parentCategory = _original.GetAllExtraCategories().Single(c => c.Items != null && c.Items.Contains(extraItem) && !extraItem.ShownInExtraCategories.Any(s => s.ExtraCategoryId == c.Id));
                // Single throws unless exactly one baseline group contains the home category. The
                // lookup above likewise throws unless exactly one baseline category is the item's
                // home, so the item must also exist in _original.
                OptionsExtraGroup parentGroup = _original.ExtraGroups.Single(g => g.Categories != null && g.Categories.Contains(parentCategory));
                title = "Shown From Extra Group";
                message = $"To delete or edit this item go to {parentGroup.Title} - {parentCategory.Title}.";
                // Returning false tells the caller to block the edit and show the title and
                // message.
                return false;                
            }
            title = null;
            message = null;
            // Home items may be edited, and title and message are null in that case.
            return true;
        }
        //
        public bool CheckIsBundledExtraItem(OptionsExtraCategory category, OptionsExtraItem extraItem)
        {
            // True only when the item sits in this category as a shown copy, not as a home item.
            if (category.Items != null && category.Items.Contains(extraItem))
            {
                // An item that sits in Items but does not list this category is a home item, so
                // the result is false.
                if (extraItem.ShownInExtraCategories != null && extraItem.ShownInExtraCategories.Any(o => o.ExtraCategoryId == category.Id))
                {
                    return true;
                }
            }
            return false;
        }
        //
        #endregion
        //
        #region Supporting Methods
        //
        private void SaveOptionsAndReturn(ChangeModeResult changeModeResult)
        {
            // Do the data mapping here
            //
            QuoteOptions newQuoteOptions = CreateQuoteOptionsFromOriginal();
            // The company settings page is written only when company editing is allowed and at
            // least one company field differs from the accepted options.
            if (_canEditCompanyOptions && (_companySettingsPage.SalesTaxRegistered != _original.GeneralSalesTaxRegistered || _companySettingsPage.SummarySwipeEnabled != _original.GeneralAllowRightSwipe || _companySettingsPage.BankName != _original.GeneralBankName || _companySettingsPage.BankAddress != _original.GeneralBankAddress || _companySettingsPage.BankAccountName != _original.GeneralBankAccountName || _companySettingsPage.BankSortCode != _original.GeneralBankSortCode || _companySettingsPage.BankAccountNumber != _original.GeneralBankAccountNumber))
            {
                // The accepted baseline values are copied onto the page, so the write below stores
                // what last passed the rules.
                _companySettingsPage.SalesTaxRegistered = _original.GeneralSalesTaxRegistered;
                _companySettingsPage.SummarySwipeEnabled = _original.GeneralAllowRightSwipe;
                _companySettingsPage.BankName = _original.GeneralBankName;
                _companySettingsPage.BankAddress = _original.GeneralBankAddress;
                _companySettingsPage.BankAccountName = _original.GeneralBankAccountName;
                _companySettingsPage.BankSortCode = _original.GeneralBankSortCode;
                _companySettingsPage.BankAccountNumber = _original.GeneralBankAccountNumber;
                // Unlike the division write below, this write is called directly rather than on a
                // task.
                AI.PageWrite(Application, CompanySettingsPage.GetPagePath(), _companySettingsPage, "Global company settings");
            }
            // Division options are written on a background task that is not awaited, so _complete
            // runs before that write finishes. Quote options are only set on the in-memory quote
            // page.
            if (_tuDivisionSettingsPage != null)
            {
                // The page's options are replaced before the task starts, so the task writes the
                // new values.
                _tuDivisionSettingsPage.QuoteOptions = newQuoteOptions;
                Task.Run(() => AI.PageWrite(Application, TUDivisionSettingsPage.GetPagePath(), _tuDivisionSettingsPage, "Time's Up! options for your division"));
            }
            else _tuQuotePage.QuoteOptions = newQuoteOptions;
            // _documentChanged is the value set by the last ValidateHasADocumentIdChanged run.
            _complete(changeModeResult, _documentChanged);
        }
        //
        private QuoteOptions CreateQuoteOptionsFromOriginal()
        {
            // Builds the stored form of the accepted options, which is also used for printing.
            QuoteOptions quoteOptions = new QuoteOptions();
            // Any Options field that is not copied in this method is neither saved nor printed.
            quoteOptions.InvestmentMonths = _original.GeneralInvestmentPeriodMonths;
            quoteOptions.DisplayCalculateButton = _original.GeneralDisplayCalculateButton;
            quoteOptions.MonthlyPaymentChargeRatePercentage = _original.GeneralMonthlyPaymentChargeRate;
            quoteOptions.DisplayPayMethodOptions = _original.GeneralDisplayPayMethodOption;
            // This reverses the inversion made in Execute, so the stored direct debit choice keeps
            // its meaning.
            quoteOptions.DirectDebitNotStandingOrder = !_original.GeneralPaymentTypeStandingOrderNotDirectDebit;
            quoteOptions.SpecialProjectFPATemplateDocumentId = _original.GeneralSpecialProjectFPATemplateDocumentId;
            quoteOptions.DirectDebitTemplateDocumentId = _original.GeneralDirectDebitTemplateDocumentId;
            quoteOptions.StandingOrderTemplateDocumentId = _original.GeneralStandingOrderTemplateDocumentId;
            // Only the editable collections are set here; the hidden ones are appended further
            // down.
            quoteOptions.ServiceLevelCollections = _original.ServiceLevelsCollections;
            quoteOptions.TradingEntities = _original.TradingEntities;
            quoteOptions.BusinessTypes = _original.BusinessTypes;
            quoteOptions.TurnoverRanges = _original.TurnoverRanges;
            quoteOptions.AuditRiskTypes = _original.AuditRiskTypes;
            quoteOptions.AccountingSystems = _original.AccountingSystems;
            //
            OptionsExtraCategory[] extraCategories = _original.GetAllExtraCategories().Where(c => c.Items != null).ToArray();
            foreach (OptionsExtraCategory category in extraCategories)
            {
                // The change is made on _original's own category objects. After it, the baseline
                // holds no shown copies until PreUpdateExtraGroups rebuilds them in the next
                // successful Update.
                category.Items = category.Items.Where(i => i.ShownInExtraCategories == null || !i.ShownInExtraCategories.Any(c => c.ExtraCategoryId == category.Id)).ToArray();
            }
            // This is replaced by the merged full list further down whenever _allExtraGroups is
            // non-empty.
            quoteOptions.ExtraGroups = _original.ExtraGroups;
            //
            quoteOptions.MortgageReferenceFPATemplateDocumentId = _original.MortgageReferenceFPATemplateDocumentId;
            quoteOptions.MortgageReferencePriceAsPercentageOfLoan = _original.MortgageReferencePriceAsPercentageOfLoan;
            quoteOptions.MortgageReferenceMinimumFee = _original.MortgageReferenceMinimumFee;
            quoteOptions.MortgageReferenceMaximumFee = _original.MortgageReferenceMaximumFee;
            quoteOptions.MortgageReferenceStandardServiceDiscount = _original.MortgageReferenceStandardServiceDiscount;
            quoteOptions.MortgageReferenceLtvAdjustmentThreshold = _original.MortgageReferenceLtvAdjustmentThreshold;
            quoteOptions.MortgageReferenceLtvAdjustment = _original.MortgageReferenceLtvAdjustment;
            quoteOptions.YourTaxFPATemplateDocumentId = _original.YourTaxFPATemplateDocumentId;
            quoteOptions.YourTaxDiscountPercentage = _original.YourTaxDiscountPercentage;
            quoteOptions.YourTaxDiscountBringInDate = _original.YourTaxDiscountBringInDate;
            quoteOptions.YourTaxDiscountPercentageOfFeePaidUpfront = _original.YourTaxDiscountPercentageOfFeePaidUpfront;
            quoteOptions.MonthlyNotUpfrontPaymentMethod = _original.MonthlyNotUpfrontPaymentMethod;
            quoteOptions.PrintPriceListsTemplateDocumentId = _original.PrintPriceListsTemplateDocumentId;
            quoteOptions.PrintWorkingsTemplateDocumentId = _original.PrintWorkingsTemplateDocumentId;
            // Union also drops any entry that is equal, by the collection type's own equality, to
            // one already in the list.
            if (_leftOverServiceLevelCollections != null && _leftOverServiceLevelCollections.Any())
                quoteOptions.ServiceLevelCollections = quoteOptions.ServiceLevelCollections.Union(_leftOverServiceLevelCollections).ToArray();
            // 
            if (_allExtraGroups != null && _allExtraGroups.Any())
            {
                // Each edited group's Id must be in _allExtraGroups, because FindIndex returns −1
                // otherwise and the indexer then throws.
                foreach (OptionsExtraGroup extraGroup in _original.ExtraGroups)
                {
                    // Each edited group replaces the entry with the same Id, so the full list
                    // keeps its order and its hidden groups.
                    _allExtraGroups[_allExtraGroups.FindIndex(g => g.Id == extraGroup.Id)] = extraGroup;
                }
                // _allExtraGroups is changed in place, so it keeps the latest edited groups
                // between saves and prints.
                quoteOptions.ExtraGroups = _allExtraGroups.ToArray();
            }
            //
            return quoteOptions;
        }
        //
        private OptionsServiceLevelCollection[] _leftOverServiceLevelCollections = null;
        /// <summary>
        /// Kept in stored order, and edited groups are written into it at their original positions.
        /// </summary>
        private List<OptionsExtraGroup> _allExtraGroups = null;
        /// <summary>
        /// Holds pairs of (item Id, category Id) for every item where it physically sits. Each
        /// PreUpdateExtraGroups call writes it, and the next update-mode call reads it.
        /// </summary>
        private List<Tuple<string, string>> _mapExtraItems = null;
        //
        private void BuildRulesTable()
        {
            // Table order is run order. For example, ValidateAddLookupTableEntry comes before the
            // phase 1 consecutive checks, so a freshly added 1–1 row is moved to the top of its
            // table before it is judged, and all clamping finishes before any rule can reject.
            _rules = new Rule[]
            {
                new Rule(RuleType.Validation, ValidateServiceLevelCollections),
                new Rule(RuleType.Validation, ValidateExtraGroups),
                new Rule(RuleType.Validation, ValidateRemoveExtraItemServiceLevelIds),
                new Rule(RuleType.Validation, ValidateRemoveExtraItemExtraCategoryIds),
                //
                new Rule(RuleType.Validation, ValidateGeneralInvestmentPeriodMonths),
                new Rule(RuleType.Validation, ValidateGeneralMonthlyPaymentChargeRate),
                new Rule(RuleType.Validation, ValidateExtraItemFixedPrice),
                new Rule(RuleType.Validation, ValidateExtraItemFixedSalaryReductionPercentage),
                new Rule(RuleType.Validation, ValidateTradingEntityBaseFigureMinimumFee),
                new Rule(RuleType.Validation, ValidateBusinessTypeBaseFigure),
                new Rule(RuleType.Validation, ValidateBusinessTypeMinimumFee),
                new Rule(RuleType.Validation, ValidateTurnoverRangeLowerLimitUpperLimitPriceModifier),
                new Rule(RuleType.Validation, ValidateAuditRiskTypeValue),
                new Rule(RuleType.Validation, ValidateAccountingSystemsWithNullAccountingDescriptions),
                new Rule(RuleType.Validation, ValidateAccountingDescriptionPriceModifier),
                new Rule(RuleType.Validation, ValidateExtraItemLookupTableItemsMonthlyPayrollTableItemsWeeklyPayrollTableItemsLowerFigureUpperFigurePrice),
                new Rule(RuleType.Validation, ValidateHasADocumentIdChanged),
                new Rule(RuleType.Validation, ValidateNewExtraCategoryName),
                new Rule(RuleType.Validation, ValidateNewExtraItemName),
                new Rule(RuleType.Validation, ValidateAddLookupTableEntry),
                new Rule(RuleType.Validation, ValidateAddMonthlyWeeklyTableEntry),
                new Rule(RuleType.Validation, ValidateNewAccountingSystemName),
                new Rule(RuleType.Validation, ValidateNewAccountingDescriptionName),
                new Rule(RuleType.Validation, ValidateNewBusinessTypeName),
                new Rule(RuleType.Validation, ValidateNewServiceLevelName),
                new Rule(RuleType.Validation, ValidateTurnoverRangesOrder),
                new Rule(RuleType.Validation, ValidateMortgageReferenceOptions),
                new Rule(RuleType.Validation, ValidateExtraItemPriceMultipleValue),

                //
                new Rule(RuleType.VerifyPhase1, VerifyPhase1NotAllowedToEditCompanyOptions),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1SelectedServiceLevelCollectionCannotBeEmpty),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1MustHaveAnAccountingSystem),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1ExtraGroupsCannotBeEmpty),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1BusinessTypesCannotBeEmpty),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1AuditRisksCannotBeEmpty),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1TurnoverRangesCannotBeEmpty),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1ExtraItemLookupTableItemsCannotBeEmpty),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1ExtraItemLookupTableItemsMustBeConsecutiveAndValid),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1ExtraItemMonthlyPayrollTableItemsWeeklyPayrollTableItemsMustBeConsecutiveAndValid),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1CannotDeleteExtraCategoryThatContainsExtraItems),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1CannotDeleteAccountingSystemThatContainsAccountingDescriptions),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1CannotDeleteLastAccountingDescription),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1CannotDeleteOptionsAccountingDescriptionIfExtraItemContainsLink),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1ExtraItemShownInExtraCategoryIdsMustNotContainExtraCategoryIdFromExtraItemsExtraGroup),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1ExtraItemShownInExtraCategoryIdsMustNotContainMultipleExtraCategoryIdFromOneExtraGroup),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedCategoryExtraGroupNotAllowedToAddOrDeleteExtraCategories),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedToAddOrDeleteExtraItems),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedToChangeType),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedCategoryExtraGroupNotAllowedToBeDefault),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedQualityRatingModifierAccountingDescriptionId),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedBundledInServiceLevelIdsIfRestrictBundling),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedShownInExtraCategoryIds),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedCategoryNotAllowedToChangeOrder),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedServiceLevelCollectionsNotAllowedToBeSelected),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedServiceLevelCollectionsNotAllowedToAddOrDeleteServiceLevels),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedServiceLevelCollectionsCannotBeEmpty),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1UnRestrictedCategoryExtraGroupExtraItemsNotAllowedRestrictedShownInExtraCategoryIds),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1UnRestrictedCategoryExtraItemsNotAllowedBundlingIntoRestrictedServiceLevelCollections),
                new Rule(RuleType.VerifyPhase1, VerifyPhase1RestrictedCategoryExtraItemsNotAllowedBundlingIntoUnRestrictedServiceLevelCollections),

                //
                new Rule(RuleType.VerifyPhase2, VerifyPhase2CannotDeleteSelectedServiceLevel),
                new Rule(RuleType.VerifyPhase2, VerifyPhase2CannotDeleteSelectedBusinessType),
                new Rule(RuleType.VerifyPhase2, VerifyPhase2CannotDeleteSelectedAuditRiskType),
                new Rule(RuleType.VerifyPhase2, VerifyPhase2CannotDeleteSelectedAccountingDescription),
                new Rule(RuleType.VerifyPhase2, VerifyPhase2CannotDeleteSelectedAccountingSystem),
                new Rule(RuleType.VerifyPhase2, VerifyPhase2CannotDeleteSelectedTurnoverRange),
                new Rule(RuleType.VerifyPhase2, VerifyPhase2CannotChangeExtraItemExtraItemTypeIfSelectedOrBundled),
                new Rule(RuleType.VerifyPhase2, VerifyPhase2CannotDeleteExtraItemIfSelectedOrBundled),
                new Rule(RuleType.VerifyPhase2, VerifyPhase2ExtraItemLookupTableItemsValueOutsideLimit),
                new Rule(RuleType.VerifyPhase2, VerifyPhase2CannotChangeServiceLevelCollectionSelectedIfSelected)
            };
        }
        //
        private Options Update(Options modified)
        {
            // The cast relies on the RuleType order (Validation 0, VerifyPhase1 1, VerifyPhase2
            // 2). Division editing runs types 0 and 1. Quote editing also runs the phase 2 rules,
            // which check edits against what the quote has selected.
            Rule[] rules = _rules.Where(r => (int)r.Type <= (_tuQuotePage == null ? 1 : 2)).ToArray();
            // Both errors are cleared so that a message from an earlier failed edit does not carry
            // over into this run.
            modified.UpdateError = null;
            _original.UpdateError = null;
            foreach (var rule in rules)
            {
                // Rules run in table order. Validation rules correct the modified options in place
                // and always return null, so every verify rule sees values that have already been
                // clamped and named. The first non-null message stops the loop.
                string message = rule.Delegate(modified);
                if (message != null)
                {
                    // The message is put on _original because that is the object the failure path
                    // copies back to the user interface.
                    _original.UpdateError = message;
                    // Later rules do not run, so only the message of the first failing rule is
                    // shown.
                    break;
                }
            }
            // On success the shown copies of linked items are rebuilt before the deep copy. This
            // makes the new baseline hold the same layout the user interface shows, and keeps it
            // detached from the object the UI goes on editing.
            if (_original.UpdateError == null)
            {
                modified.ExtraGroups = PreUpdateExtraGroups(modified.ExtraGroups, true);
                // Validation rules may have changed the edit in place, so the new baseline
                // includes their corrections.
                _original = (Options)App.JalvaVan.Common.Application.DeepCopy(modified);
                // The object the user interface passed in is returned, now corrected and with its
                // copies rebuilt. On failure a fresh copy of the baseline is returned instead,
                // which discards the edit.
                return modified;
            }
            else return (Options)App.JalvaVan.Common.Application.DeepCopy(_original);
        }
        //
        #region Validation Rules
        //
        private string ValidateServiceLevelCollections(Options options)
        {
            // Exactly one collection must stay selected. If none is selected, the previously
            // selected one is restored. If two are selected, the previously selected one is
            // cleared, so the newly ticked one wins. For example, with A selected before and A and
            // B now, B remains.
            if (!options.ServiceLevelsCollections.Any(s => s.Selected)) options.ServiceLevelsCollections.First(o => o.Id == _original.ServiceLevelsCollections.First(s => s.Selected).Id).Selected = true;
            else if (options.ServiceLevelsCollections.Count(s => s.Selected) > 1)
            {
                // First throws if the baseline has no selected collection, so the baseline must
                // always hold one.
                foreach (var collection in options.ServiceLevelsCollections.Where(c => c.Selected)) collection.Selected = collection.Id != _original.ServiceLevelsCollections.First(o => o.Selected).Id;
            }
            return null;
        }
        //
        private string ValidateExtraGroups(Options options)
        {
            // The same one-default rule applies to extra groups: the previous default is restored
            // when none is set, and cleared when a second is set.
            if (!options.ExtraGroups.Any(g => g.Default)) options.ExtraGroups.First(e => e.Id == _original.ExtraGroups.First(o => o.Default).Id).Default = true;
            else if (options.ExtraGroups.Count(g => g.Default) > 1)
            {
                // For example, with G1 as the previous default and both G1 and G2 now ticked, G1
                // is cleared and G2 stays the default.
                foreach (var group in options.ExtraGroups.Where(c => c.Default)) group.Default = group.Id != _original.ExtraGroups.First(o => o.Default).Id;
            }
            return null;
        }
        //
        private string ValidateRemoveExtraItemServiceLevelIds(Options options)
        {
            // ReturnRemainingObjects gives the ids that were in the original but are missing now,
            // that is, the deleted service levels. Bundling references to them are removed.
            foreach (string serviceLevelId in ReturnRemainingObjects(_original.GetAllServiceLevelIds(), options.GetAllServiceLevelIds()))
            {
                // Only items in the edited options change; the baseline keeps its references for
                // the next comparison.
                foreach (OptionsExtraItem item in options.GetAllExtraItems().Where(i => i.BundledInServiceLevelIds != null && i.BundledInServiceLevelIds.Contains(serviceLevelId)))
                    item.BundledInServiceLevelIds = item.BundledInServiceLevelIds.Where(i => i != serviceLevelId).ToArray();
            }
            return null;
        }
        //
        private string ValidateRemoveExtraItemExtraCategoryIds(Options options)
        {
            // References to deleted categories are removed from every item's
            // ShownInExtraCategories.
            foreach (string extraCategoryId in ReturnRemainingObjects(_original.GetAllExtraCategoryIds(), options.GetAllExtraCategoryIds()))
            {
                // For example, if category C was deleted, an item shown in C and D keeps only its
                // D entry.
                foreach (OptionsExtraItem item in options.GetAllExtraItems().Where(i => i.ShownInExtraCategories != null && i.ShownInExtraCategories.Any(f => f.ExtraCategoryId == extraCategoryId)))
                    item.ShownInExtraCategories = item.ShownInExtraCategories.Where(i => i.ExtraCategoryId != extraCategoryId).ToArray();
            }
            return null;
        }
        //
        private string ValidateGeneralInvestmentPeriodMonths(Options options)
        {
            // The investment period is clamped to 2–12 months. For example, 0 becomes 2 and 24
            // becomes 12.
            int min = 2, max = 12;
            options.GeneralInvestmentPeriodMonths = options.GeneralInvestmentPeriodMonths < min ? min : options.GeneralInvestmentPeriodMonths > max ? max : options.GeneralInvestmentPeriodMonths;
            return null;
        }
        //
        private string ValidateGeneralMonthlyPaymentChargeRate(Options options)
        {
            // The charge rate is clamped to 0–1000.
            int min = 0, max = 1000;
            // For example, 1500 becomes 1000 and −1 becomes 0.
            options.GeneralMonthlyPaymentChargeRate = options.GeneralMonthlyPaymentChargeRate < min ? min : options.GeneralMonthlyPaymentChargeRate > max ? max : options.GeneralMonthlyPaymentChargeRate;
            return null;
        }
        //
        private string ValidateExtraItemFixedPrice(Options options)
        {
            // The shared bounds are −2,000,000,000 and 2,000,000,000.
            double min = _ruleMinimumNegativeValue, max = _ruleMaximumValue;
            // Out-of-range values snap to the nearer bound. For example, −3e9 becomes
            // −2,000,000,000.
            foreach (var extraItem in options.GetAllExtraItems().Where(i => i.FixedPrice < min || i.FixedPrice > max)) extraItem.FixedPrice = extraItem.FixedPrice < min ? min : max;
            return null;
        }
        //
        private string ValidateExtraItemFixedSalaryReductionPercentage(Options options)
        {
            // For example, −5 becomes 0 and 100000 becomes 99999.
            int min = 0, max = 99999;
            foreach (var extraItem in options.GetAllExtraItems().Where(i => i.FixedSalaryReductionPercentage < min || i.FixedSalaryReductionPercentage > max))
                extraItem.FixedSalaryReductionPercentage = extraItem.FixedSalaryReductionPercentage < min ? min : max;
            return null;
        }
        //
        private string ValidateTradingEntityBaseFigureMinimumFee(Options options)
        {
            // The trading entity base figure and minimum fee may not be negative, unlike a
            // business type base figure.
            double min = 0.0, max = _ruleMaximumValue;
            // For example, a base figure of −10 becomes 0, and so does a minimum fee of −10.
            foreach (var tradingEntity in options.TradingEntities.Where(e => e.BaseFigure < min || e.BaseFigure > max)) tradingEntity.BaseFigure = tradingEntity.BaseFigure < min ? min : max;
            foreach (var tradingEntity in options.TradingEntities.Where(e => e.MinimumFee < min || e.MinimumFee > max)) tradingEntity.MinimumFee = tradingEntity.MinimumFee < min ? min : max;
            return null;
        }
        //
        private string ValidateBusinessTypeBaseFigure(Options options)
        {
            // Unlike a trading entity figure, a business type base figure may be negative down to
            // the shared minimum.
            double min = _ruleMinimumNegativeValue, max = _ruleMaximumValue;
            foreach (var businessType in options.BusinessTypes.Where(e => e.BaseFigure < min || e.BaseFigure > max)) businessType.BaseFigure = businessType.BaseFigure < min ? min : max;
            return null;
        }
        //
        private string ValidateBusinessTypeMinimumFee(Options options)
        {
            // Business type minimum fees, like trading entity ones, cannot be negative.
            double min = 0.0, max = _ruleMaximumValue;
            foreach (var businessType in options.BusinessTypes.Where(e => e.MinimumFee < min || e.MinimumFee > max)) businessType.MinimumFee = businessType.MinimumFee < min ? min : max;
            return null;
        }
        //
        private string ValidateTurnoverRangeLowerLimitUpperLimitPriceModifier(Options options)
        {
            // Each of the three values is clamped on its own. A lower limit above its upper limit
            // is not corrected here, though ValidateTurnoverRangesOrder later sorts the ranges.
            int min = _ruleMinimumNegativeValue, max = _ruleMaximumValue;
            foreach (var turnoverRange in options.TurnoverRanges.Where(r => r.LowerLimit < min || r.LowerLimit > max)) turnoverRange.LowerLimit = turnoverRange.LowerLimit < min ? min : max;
            foreach (var turnoverRange in options.TurnoverRanges.Where(r => r.UpperLimit < min || r.UpperLimit > max)) turnoverRange.UpperLimit = turnoverRange.UpperLimit < min ? min : max;
            foreach (var turnoverRange in options.TurnoverRanges.Where(r => r.PriceModifier < min || r.PriceModifier > max)) turnoverRange.PriceModifier = turnoverRange.PriceModifier < min ? min : max;
            return null;
        }
        //
        private string ValidateAuditRiskTypeValue(Options options)
        {
            // Audit risk values run from 0 up to the shared maximum.
            int min = 0, max = _ruleMaximumValue;
            foreach (var auditRisk in options.AuditRiskTypes.Where(t => t.Value < min || t.Value > max)) auditRisk.Value = auditRisk.Value < min ? min : max;
            return null;
        }
        //
        private string ValidateAccountingSystemsWithNullAccountingDescriptions(Options options)
        {
            // Null becomes an empty array, so later rules that enumerate descriptions, such as the
            // accounting system checks in phases 1 and 2, meet no null.
            foreach (var accountingSystem in options.AccountingSystems.Where(s => s.AccountingDescriptions == null)) accountingSystem.AccountingDescriptions = new OptionsAccountingDescription[0];
            return null;
        }
        //
        private string ValidateAccountingDescriptionPriceModifier(Options options)
        {
            int min = _ruleMinimumNegativeValue, max = _ruleMaximumValue;
            // Descriptions across all accounting systems are clamped to the shared range.
            foreach (var accountingDescription in options.GetAllAccountingDescriptions().Where(d => d.PriceModifier < min || d.PriceModifier > max)) accountingDescription.PriceModifier = accountingDescription.PriceModifier < min ? min : max;
            return null;
        }
        //
        private string ValidateExtraItemLookupTableItemsMonthlyPayrollTableItemsWeeklyPayrollTableItemsLowerFigureUpperFigurePrice(Options options)
        {
            // Table lower and upper figures must be at least 1, while prices may be negative down
            // to the shared minimum.
            int minUpperLower = 1, minPrice = _ruleMinimumNegativeValue, max = _ruleMaximumValue;
            // The same limits apply to all three kinds of table, and items with a null or empty
            // table are skipped.
            foreach (var extraItem in options.GetAllExtraItems().Where(i => i.LookupTableItems != null && i.LookupTableItems.Length > 0))
                SetLookupTableItemLimits(extraItem.LookupTableItems, minUpperLower, minPrice, max);
            foreach (var extraItem in options.GetAllExtraItems().Where(i => i.WeeklyPayrollTableItems != null && i.WeeklyPayrollTableItems.Length > 0))
                SetLookupTableItemLimits(extraItem.WeeklyPayrollTableItems, minUpperLower, minPrice, max);
            foreach (var extraItem in options.GetAllExtraItems().Where(i => i.MonthlyPayrollTableItems != null && i.MonthlyPayrollTableItems.Length > 0))
                SetLookupTableItemLimits(extraItem.MonthlyPayrollTableItems, minUpperLower, minPrice, max);
            return null;
        }
        //
        private string ValidateHasADocumentIdChanged(Options options)
        {
            // Zero ids are ignored on both sides, so clearing a document to 0 counts as removing
            // it.
            List<int> optionsDocumentIds = GetDocumentsFromOptions(options);
            List<int> originalOptionsDocumentIds = GetDocumentsFromOptions(_original);
            // The flag is true when any non-zero document id was added or removed, in either
            // direction. ReturnRemainingObject returns −1 for int when nothing is missing.
            _documentChanged = ReturnRemainingObject(optionsDocumentIds, originalOptionsDocumentIds) != -1 || ReturnRemainingObject(originalOptionsDocumentIds, optionsDocumentIds) != -1;
            return null;
        }
        //
        private string ValidateNewExtraCategoryName(Options options)
        {
            // Blank titles get a placeholder, so every category has a title for display and for
            // rule messages.
            foreach (OptionsExtraCategory category in options.GetAllExtraCategories().Where(c => string.IsNullOrEmpty(c.Title))) category.Title = "New Category";
            return null;
        }
        //
        private string ValidateNewExtraItemName(Options options)
        {
            // Blank names get a placeholder, which later rule messages quote.
            foreach (OptionsExtraItem extraItem in options.GetAllExtraItems().Where(i => string.IsNullOrEmpty(i.Name))) extraItem.Name = "New Item";
            return null;
        }
        //
        private string ValidateAddLookupTableEntry(Options options)
        {
            // Both lookup-table and price-multiple items read LookupTableItems, and it must be
            // non-null for them because Count is called on it directly.
            foreach (OptionsExtraItem extraItem in options.GetAllExtraItems().Where(i => i.ExtraItemType == OptionsExtraItem.ItemTypes.LookupTable || i.ExtraItemType == OptionsExtraItem.ItemTypes.PriceMultiple))
            {
                // An empty table gets a starter row (1,1,1). A last row still at 1–1 that breaks
                // consecutiveness is treated as newly added and moved past the top. For example,
                // rows 1–10, 11–20 and 1–1 become 1–10, 11–20 and 21–21.
                if (extraItem.LookupTableItems.Count() == 0) extraItem.LookupTableItems = new[] { new LookupTableItem(1, 1, 1) };
                else if (extraItem.LookupTableItems.Last().LowerFigure == 1 && extraItem.LookupTableItems.Last().UpperFigure == 1 && !CheckForConsecutiveValues(extraItem.LookupTableItems.ToList()))
                {
                    extraItem.LookupTableItems.Last().LowerFigure = extraItem.LookupTableItems.Max(i => i.UpperFigure) + 1;
                    // Lower and upper become equal, so the moved row covers a single value and the
                    // table stays consecutive.
                    extraItem.LookupTableItems.Last().UpperFigure = extraItem.LookupTableItems.Last().LowerFigure;
                }
            }
            return null;
        }
        //
        private string ValidateAddMonthlyWeeklyTableEntry(Options options)
        {
            // Both payroll tables must be non-null for payroll items, since Count is called on
            // each of them.
            foreach (OptionsExtraItem extraItem in options.GetAllExtraItems().Where(i => i.ExtraItemType == OptionsExtraItem.ItemTypes.PayrollTable))
            {
                // An empty table gets the same starter row as a lookup table.
                if (extraItem.MonthlyPayrollTableItems.Count() == 0) extraItem.MonthlyPayrollTableItems = new[] { new LookupTableItem(1, 1, 1) };
                if (extraItem.WeeklyPayrollTableItems.Count() == 0) extraItem.WeeklyPayrollTableItems = new[] { new LookupTableItem(1, 1, 1) };
                // Because of the else, one edit pass adjusts at most one of the monthly or weekly
                // tables.
                if (extraItem.MonthlyPayrollTableItems.Any() && !CheckForConsecutiveValues(extraItem.MonthlyPayrollTableItems.ToList()) && extraItem.MonthlyPayrollTableItems.Last().LowerFigure == 1 && extraItem.MonthlyPayrollTableItems.Last().UpperFigure == 1)
                {
                    // For example, monthly rows 1–4, 5–8 and 1–1 become 1–4, 5–8 and 9–9.
                    extraItem.MonthlyPayrollTableItems.Last().LowerFigure = extraItem.MonthlyPayrollTableItems.Max(i => i.UpperFigure) + 1;
                    extraItem.MonthlyPayrollTableItems.Last().UpperFigure = extraItem.MonthlyPayrollTableItems.Last().LowerFigure;
                }
                else if (extraItem.WeeklyPayrollTableItems.Any() && !CheckForConsecutiveValues(extraItem.WeeklyPayrollTableItems.ToList()) && extraItem.WeeklyPayrollTableItems.Last().LowerFigure == 1 && extraItem.WeeklyPayrollTableItems.Last().UpperFigure == 1)
                {
                    extraItem.WeeklyPayrollTableItems.Last().LowerFigure = extraItem.WeeklyPayrollTableItems.Max(i => i.UpperFigure) + 1;
                    extraItem.WeeklyPayrollTableItems.Last().UpperFigure = extraItem.WeeklyPayrollTableItems.Last().LowerFigure;
                }
            }
            return null;
        }
        //
        private string ValidateNewAccountingSystemName(Options options)
        {
            // Blank names get a placeholder, as for categories and items; the three methods below
            // do the same for descriptions, business types and service levels.
            foreach (OptionsAccountingSystem accountingSystem in options.AccountingSystems.Where(s => string.IsNullOrEmpty(s.Name))) accountingSystem.Name = "New System";
            return null;
        }
        //
        private string ValidateNewAccountingDescriptionName(Options options)
        {
            foreach (OptionsAccountingDescription accountingDescription in options.GetAllAccountingDescriptions().Where(d => string.IsNullOrEmpty(d.Name))) accountingDescription.Name = "New Description";
            return null;
        }
        //
        private string ValidateNewBusinessTypeName(Options options)
        {
            foreach (OptionsBusinessType businessType in options.BusinessTypes.Where(b => string.IsNullOrEmpty(b.Name))) businessType.Name = "New Business Type";
            return null;
        }
        //
        private string ValidateNewServiceLevelName(Options options)
        {
            foreach (OptionsServiceLevel serviceLevel in options.GetAllServiceLevels().Where(s => string.IsNullOrEmpty(s.Name))) serviceLevel.Name = "New Service Level";
            return null;
        }
        //
        private string ValidateTurnoverRangesOrder(Options options)
        {
            // The second OrderBy is stable, so ranges end up ordered by LowerLimit, with ties
            // ordered by UpperLimit.
            options.TurnoverRanges = options.TurnoverRanges.OrderBy(t => t.UpperLimit).OrderBy(t => t.LowerLimit).ToArray();
            return null;
        }
        //
        private string ValidateMortgageReferenceOptions(Options options)
        {
            // The loan percentage must be at least 0.001.
            double min = 0.001, max = double.MaxValue;
            // For example, 0 becomes 0.001; the upper bound is double.MaxValue, so in practice
            // there is none.
            options.MortgageReferencePriceAsPercentageOfLoan = options.MortgageReferencePriceAsPercentageOfLoan < min ? min : options.MortgageReferencePriceAsPercentageOfLoan > max ? max : options.MortgageReferencePriceAsPercentageOfLoan;
            //
            min = 0.0;
            // Fees and the LTV threshold may not be negative.
            options.MortgageReferenceMinimumFee = options.MortgageReferenceMinimumFee < min ? min : options.MortgageReferenceMinimumFee > max ? max : options.MortgageReferenceMinimumFee;
            options.MortgageReferenceLtvAdjustmentThreshold = options.MortgageReferenceLtvAdjustmentThreshold < min ? min : options.MortgageReferenceLtvAdjustmentThreshold > max ? max : options.MortgageReferenceLtvAdjustmentThreshold;
            // The LTV adjustment and the standard discount are percentages limited to 0–100.
            max = 100.0;
            options.MortgageReferenceLtvAdjustment = options.MortgageReferenceLtvAdjustment < min ? min : options.MortgageReferenceLtvAdjustment > max ? max : options.MortgageReferenceLtvAdjustment;
            options.MortgageReferenceStandardServiceDiscount = options.MortgageReferenceStandardServiceDiscount < min ? min : options.MortgageReferenceStandardServiceDiscount > max ? max : options.MortgageReferenceStandardServiceDiscount;
            //
            min = options.MortgageReferenceMinimumFee;
            max = double.MaxValue;
            // The minimum fee has already been clamped, so the maximum fee is raised to at least
            // that value. For example, minimum 50 and maximum 20 give a maximum of 50.
            options.MortgageReferenceMaximumFee = options.MortgageReferenceMaximumFee < min ? min : options.MortgageReferenceMaximumFee > max ? max : options.MortgageReferenceMaximumFee;
            return null;
        }
        //
        private string ValidateExtraItemPriceMultipleValue(Options options)
        {
            // PriceMultiple −1 marks an item that is not a price-multiple item. Price-multiple
            // items use 0 in place of −1, and all other items are forced to −1.
            foreach (var extraItem in options.GetAllExtraItems().Where(i => i.GetExtraItemType() == OptionsExtraItem.ItemTypes.PriceMultiple && i.PriceMultiple == -1)) extraItem.PriceMultiple = 0;
            // For example, a fixed-price item with 3 becomes −1, and a price-multiple item with −1
            // becomes 0.
            foreach (var extraItem in options.GetAllExtraItems().Where(i => i.GetExtraItemType() != OptionsExtraItem.ItemTypes.PriceMultiple && i.PriceMultiple != -1)) extraItem.PriceMultiple = -1;
            return null;
        }
        //
        #endregion
        //
        #region Verification Rules Phase 1
        //
        private string VerifyPhase1NotAllowedToEditCompanyOptions(Options options)
        {
            // Without permission, any change to the company fields rejects the whole edit.
            return !_canEditCompanyOptions && (options.GeneralSalesTaxRegistered != _original.GeneralSalesTaxRegistered || options.GeneralAllowRightSwipe != _original.GeneralAllowRightSwipe || options.GeneralBankName != _original.GeneralBankName || options.GeneralBankAddress != _original.GeneralBankAddress || options.GeneralBankAccountName != _original.GeneralBankAccountName || options.GeneralBankSortCode != _original.GeneralBankSortCode || options.GeneralBankAccountNumber != _original.GeneralBankAccountNumber)
                ? $"You do not have permission to modify your company settings."
                : null;
        }
        //
        private string VerifyPhase1SelectedServiceLevelCollectionCannotBeEmpty(Options options)
        {
            // Only the selected collection must have service levels, so unselected empty
            // collections pass this rule.
            return options.ServiceLevelsCollections.Any(c => c.Selected && (c.ServiceLevels == null || c.ServiceLevels.Count() == 0)) ? "Selected service level collections must contain at least one service level." : null;
        }
        //
        private string VerifyPhase1MustHaveAnAccountingSystem(Options options)
        {
            // Like accounting systems, the business types, audit risks and turnover ranges checked
            // below may not become empty or null.
            return options.AccountingSystems == null || options.AccountingSystems.Count() == 0 ? "Accounting systems must contain at least one entry." : null;
        }
        //
        private string VerifyPhase1ExtraGroupsCannotBeEmpty(Options options)
        {
            // The message names the first group that has no categories.
            OptionsExtraGroup extraGroup = options.ExtraGroups.Any(g => g.Categories == null || g.Categories.Count() == 0) ? options.ExtraGroups.Where(g => g.Categories == null || g.Categories.Count() == 0).First() : null;
            return extraGroup != null ? $"'{extraGroup.Title}' must contain at least one entry." : null;
        }
        //
        private string VerifyPhase1BusinessTypesCannotBeEmpty(Options options)
        {
            return options.BusinessTypes == null || options.BusinessTypes.Count() == 0 ? "Business types must contain at least one entry." : null;
        }
        //
        private string VerifyPhase1AuditRisksCannotBeEmpty(Options options)
        {
            return options.AuditRiskTypes == null || options.AuditRiskTypes.Count() == 0 ? "Audit risk types must contain at least one entry." : null;
        }
        //
        private string VerifyPhase1TurnoverRangesCannotBeEmpty(Options options)
        {
            return options.TurnoverRanges == null || options.TurnoverRanges.Count() == 0 ? "Turnover ranges must contain at least one entry." : null;
        }
        //
        private string VerifyPhase1CannotDeleteOptionsAccountingDescriptionIfExtraItemContainsLink(Options options)
        {
            // These are the quality rating links held by every item that has one.
            List<string> qualityRatingModifierAccountingDescriptionIds = options.GetAllExtraItems().Where(i => !string.IsNullOrEmpty(i.QualityRatingModifierAccountingDescriptionId)).Select(i => i.QualityRatingModifierAccountingDescriptionId).ToList();
            List<string> accountingDescriptionIds = options.GetAllAccountingDescriptions().Select(d => d.Id).ToList();
            // An item blocks the edit when its quality rating link points to a deleted accounting
            // description.
            List<OptionsExtraItem> itemsWithLinkedAccountDescriptions = options.GetAllExtraItems().Where(i => !string.IsNullOrEmpty(i.QualityRatingModifierAccountingDescriptionId) && i.QualityRatingModifierAccountingDescriptionId == ReturnRemainingObject(qualityRatingModifierAccountingDescriptionIds, accountingDescriptionIds)).ToList();
            // ReturnRemainingObject gives the first link id that has no matching description, so
            // only items pointing at that one id are found, and the first of them is named.
            return itemsWithLinkedAccountDescriptions.Any() ? $"You cannot delete an accounting description because '{itemsWithLinkedAccountDescriptions.First().Name}' links to it." : null;
        }
        //
        private string VerifyPhase1ExtraItemLookupTableItemsCannotBeEmpty(Options options)
        {
            // Items of the two table-priced types fail when their table is null or empty; other
            // types may have no table.
            List<OptionsExtraItem> optionsExtraItems = options.GetAllExtraItems().Where(i => (i.GetExtraItemType() == OptionsExtraItem.ItemTypes.LookupTable || i.GetExtraItemType() == OptionsExtraItem.ItemTypes.PriceMultiple) && (i.LookupTableItems == null || i.LookupTableItems.Count() == 0)).ToList();
            return optionsExtraItems.Count > 0 ? $"The lookup table for '{optionsExtraItems.First().Name}' cannot be empty." : null;
        }
        //
        private string VerifyPhase1ExtraItemLookupTableItemsMustBeConsecutiveAndValid(Options options)
        {
            // Empty tables are left to the rule above. Here only non-empty tables are checked for
            // gaps, overlaps and reversed rows.
            List<OptionsExtraItem> optionsExtraItems = options.GetAllExtraItems().Where(i => (i.GetExtraItemType() == OptionsExtraItem.ItemTypes.LookupTable || i.GetExtraItemType() == OptionsExtraItem.ItemTypes.PriceMultiple) && (i.LookupTableItems != null && i.LookupTableItems.Count() > 0) && !CheckForConsecutiveValues(i.LookupTableItems.ToList())).ToList();
            return optionsExtraItems.Any() ? $"The lookup table for '{optionsExtraItems.First().Name}' contains lower and upper limits that are not consecutive." : null;
        }
        //
        private string VerifyPhase1ExtraItemMonthlyPayrollTableItemsWeeklyPayrollTableItemsMustBeConsecutiveAndValid(Options options)
        {
            // This check runs only when both payroll tables are non-empty, and a gap in either one
            // fails the item.
            List<OptionsExtraItem> optionsExtraItems = options.GetAllExtraItems().Where(i => i.GetExtraItemType() == OptionsExtraItem.ItemTypes.PayrollTable && i.MonthlyPayrollTableItems != null && i.MonthlyPayrollTableItems.Count() > 0 && i.WeeklyPayrollTableItems != null && i.WeeklyPayrollTableItems.Count() > 0 && (!CheckForConsecutiveValues(i.MonthlyPayrollTableItems.ToList()) || !CheckForConsecutiveValues(i.WeeklyPayrollTableItems.ToList()))).ToList();
            return optionsExtraItems.Any() ? $"The monthly and weekly lookup tables for '{optionsExtraItems.First().Name}' contain lower and upper limits that are not consecutive." : null;
        }
        //
        private string VerifyPhase1CannotDeleteExtraCategoryThatContainsExtraItems(Options options)
        {
            // Only the first deleted category is checked, and only a category still holding items
            // blocks the deletion.
            OptionsExtraCategory category = ReturnRemainingObject(_original.GetAllExtraCategories(), options.GetAllExtraCategories());
            return category != null && category.Items != null && category.Items.Length != 0 ? $"You cannot delete '{category.Title}' because it contains one or more items." : null;
        }
        //
        private string VerifyPhase1CannotDeleteAccountingSystemThatContainsAccountingDescriptions(Options options)
        {
            // The deleted system is taken from the baseline, so its descriptions are the ones it
            // had before this edit.
            OptionsAccountingSystem accountingSystem = ReturnRemainingObject(_original.AccountingSystems.ToList(), options.AccountingSystems.ToList());
            return accountingSystem != null && accountingSystem.AccountingDescriptions != null && accountingSystem.AccountingDescriptions.Length != 0 ? $"You cannot delete '{accountingSystem.Name}' because it contains one or more items." : null;
        }
        //
        private string VerifyPhase1CannotDeleteLastAccountingDescription(Options options)
        {
            // The check is made across all systems together, so one description anywhere is
            // enough.
            return options.GetAllAccountingDescriptions().Any() ? null : "You cannot delete the last accounting description.";
        }
        //
        private string VerifyPhase1ExtraItemShownInExtraCategoryIdsMustNotContainExtraCategoryIdFromExtraItemsExtraGroup(Options options)
        {
            OptionsExtraItem extraItemLocation = null;
            // Only items that link somewhere are checked, and the first offender stops the loop.
            foreach (OptionsExtraItem extraItem in options.GetAllExtraItems().Where(i => i.ShownInExtraCategories != null && i.ShownInExtraCategories.Length != 0).ToList())
            {
                // The forbidden ids are all categories in the group that holds the item's home
                // category.
                List<string> forbiddenCategoryIds = options.ExtraGroups.Where(g => g.Categories.Any(c => c.Items != null && !extraItem.ShownInExtraCategories.Any(s => s.ExtraCategoryId == c.Id) && c.Items.Any(i => i.Id == extraItem.Id))).SelectMany(g => g.Categories.Select(c => c.Id)).ToList();
                // For example, an item whose home is a category of group G fails if it also lists
                // any other category of G.
                if (extraItem.ShownInExtraCategories.Any(i => forbiddenCategoryIds.Any(f => f == i.ExtraCategoryId)))
                {
                    extraItemLocation = extraItem;
                    break;
                }
            }
            return extraItemLocation != null ? $"It is not possible for '{extraItemLocation.Name}' to link to a category within its own group." : null;
        }
        //
        private string VerifyPhase1ExtraItemShownInExtraCategoryIdsMustNotContainMultipleExtraCategoryIdFromOneExtraGroup(Options options)
        {
            OptionsExtraItem extraItemLocation = null;
            foreach (OptionsExtraItem extraItem in options.GetAllExtraItems().Where(i => i.ShownInExtraCategories != null && i.ShownInExtraCategories.Length != 0).ToList())
            {
                foreach (OptionsExtraItemOrder extraItemOrder in extraItem.ShownInExtraCategories)
                {
                    // For each linked category, the other categories of its group are forbidden,
                    // so an item may show in at most one category per group.
                    List<string> forbiddenCategoryIds = options.ExtraGroups.Where(g => g.Categories.Any(c => c.Id == extraItemOrder.ExtraCategoryId)).SelectMany(g => g.Categories.Where(c => c.Id != extraItemOrder.ExtraCategoryId).Select(c => c.Id)).ToList();
                    // For example, listing categories C1 and C2 of the same group fails, while C1
                    // of one group and D1 of another passes.
                    if (extraItem.ShownInExtraCategories.Any(i => forbiddenCategoryIds.Any(f => f == i.ExtraCategoryId)))
                    {
                        extraItemLocation = extraItem;
                        break;
                    }
                }
                // The first offending item ends the outer loop too.
                if (extraItemLocation != null) break;
            }
            return extraItemLocation != null ? $"It is not possible for '{extraItemLocation.Name}' to link to more than one category within the same group." : null;
        }
        //
        private string VerifyPhase1RestrictedCategoryExtraGroupNotAllowedToAddOrDeleteExtraCategories(Options options)
        {
            OptionsExtraGroup extraGroupLocation = null;
            foreach (OptionsExtraGroup extraGroup in options.ExtraGroups.Where(g => g.RestrictCategories && g.Categories != null).ToList())
            {
                // Single throws if a restricted group in the edit has no match in the baseline.
                OptionsExtraGroup original = _original.ExtraGroups.Single(g => g.Id == extraGroup.Id);
                // In a restricted group, a change in the category count counts as adding or
                // deleting.
                if (original.Categories == null || extraGroup.Categories.Length != original.Categories.Length)
                {
                    extraGroupLocation = extraGroup;
                    break;
                }
            }
            return extraGroupLocation != null ? $"You cannot add or delete categories within '{extraGroupLocation.Title}' because it is restricted." : null;
        }
        //
        private string VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedToAddOrDeleteExtraItems(Options options)
        {
            // With "your business" allowed, restricted categories may gain or lose items.
            string message = null;
            if (!_allowYourBusiness)
            {
                OptionsExtraCategory extraCategoryLocation = null;
                foreach (OptionsExtraCategory extraCategory in options.GetAllRestrictedExtraCategories())
                {
                    // The comparison is by item count only, so replacing one item with another
                    // passes. Single throws if the category is not in the baseline.
                    if (extraCategory.Items.Length != _original.GetAllRestrictedExtraCategories().Single(c => c.Id == extraCategory.Id).Items.Length)
                    {
                        extraCategoryLocation = extraCategory;
                        break;
                    }
                }
                message = extraCategoryLocation != null ? $"You cannot add or delete items within '{extraCategoryLocation.Title}' because it is restricted." : null;
            }
            return message;
        }
        //
        private string VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedToChangeType(Options options)
        {
            string message = null;
            if (!_allowYourBusiness)
            {
                OptionsExtraItem extraItemLocation = null;
                foreach (OptionsExtraItem extraItem in options.GetAllRestrictedExtraItems())
                {
                    // Each item is matched by Id in the baseline, and Single throws if a
                    // restricted item is not found there.
                    if (extraItem.ItemType != _original.GetAllRestrictedExtraItems().Single(i => i.Id == extraItem.Id).ItemType)
                    {
                        extraItemLocation = extraItem;
                        break;
                    }
                }
                message = extraItemLocation != null ? $"You cannot change the type of '{extraItemLocation.Name}' because it is restricted." : null;
            }
            return message;
        }
        //
        private string VerifyPhase1RestrictedCategoryExtraGroupNotAllowedToBeDefault(Options options)
        {
            // ValidateExtraGroups has already left at most one default, so Single finds the one
            // restricted default.
            return options.ExtraGroups.Any(g => g.Default && g.RestrictCategories) ? $"You cannot set '{options.ExtraGroups.Single(g => g.Default && g.RestrictCategories).Title}' as default because it is restricted." : null;
        }
        //
        private string VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedQualityRatingModifierAccountingDescriptionId(Options options)
        {
            // Restricted items may not carry a quality rating link at all, whether it is new or
            // not.
            return options.GetAllRestrictedExtraItems().Any(i => !string.IsNullOrEmpty(i.QualityRatingModifierAccountingDescriptionId)) ? $"You cannot add a quality rating modifier to '{options.GetAllRestrictedExtraItems().First(i => !string.IsNullOrEmpty(i.QualityRatingModifierAccountingDescriptionId)).Name}' because it is restricted." : null;
        }
        //
        private string VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedBundledInServiceLevelIdsIfRestrictBundling(Options options)
        {
            // Only restricted categories with RestrictBundling set forbid bundling outright; the
            // two cross-bundling rules at the end cover the others.
            return options.GetAllRestrictedExtraCategories().Where(c => c.RestrictBundling).SelectMany(c => c.Items).Any(i => i.BundledInServiceLevelIds != null && i.BundledInServiceLevelIds.Any()) ? $"You cannot bundle '{options.GetAllRestrictedExtraCategories().Where(c => c.RestrictBundling).SelectMany(c => c.Items).First(i => i.BundledInServiceLevelIds != null && i.BundledInServiceLevelIds.Any()).Name}' into a service level because it is restricted." : null;
        }
        //
        private string VerifyPhase1RestrictedCategoryExtraGroupExtraItemsNotAllowedShownInExtraCategoryIds(Options options)
        {
            // Restricted items may not show in any other category.
            return options.GetAllRestrictedExtraItems().Any(i => i.ShownInExtraCategories != null && i.ShownInExtraCategories.Any()) ? $"You cannot show '{options.GetAllRestrictedExtraItems().First(i => i.ShownInExtraCategories != null && i.ShownInExtraCategories.Any()).Name}' in another category because it is restricted." : null;
        }
        //
        private string VerifyPhase1RestrictedCategoryNotAllowedToChangeOrder(Options options)
        {
            // Only the first restricted category is compared, so moving a different one to the
            // front is what gets caught.
            return _original.GetAllRestrictedExtraCategories().Any() && options.GetAllRestrictedExtraCategories().First().Id != _original.GetAllRestrictedExtraCategories().First().Id ? "You cannot reorder categories that are restricted." : null;
        }
        //
        private string VerifyPhase1RestrictedServiceLevelCollectionsNotAllowedToBeSelected(Options options)
        {
            // ValidateServiceLevelCollections leaves exactly one selected collection, so Single
            // finds it.
            return options.ServiceLevelsCollections.Any(c => c.Selected && c.RestrictServiceLevels) ? $"You cannot set '{options.ServiceLevelsCollections.Single(g => g.Selected && g.RestrictServiceLevels).Name}' as selected because it is restricted." : null;
        }
        //
        private string VerifyPhase1RestrictedServiceLevelCollectionsNotAllowedToAddOrDeleteServiceLevels(Options options)
        {
            string message = null;
            if (!_allowYourBusiness)
            {
                OptionsServiceLevelCollection serviceLevelCollectionLocation = null;
                foreach (OptionsServiceLevelCollection serviceLevelCollection in options.ServiceLevelsCollections.Where(c => c.RestrictServiceLevels))
                {
                    // As with restricted categories, only counts are compared, and Single throws
                    // if the collection is not in the baseline.
                    if (serviceLevelCollection.ServiceLevels.Length != _original.ServiceLevelsCollections.Single(c => c.Id == serviceLevelCollection.Id).ServiceLevels.Length)
                    {
                        serviceLevelCollectionLocation = serviceLevelCollection;
                        break;
                    }
                }
                message = serviceLevelCollectionLocation != null ? $"You cannot add or delete service levels within '{serviceLevelCollectionLocation.Name}' because it is restricted." : null;
            }
            return message;
        }
        //
        private string VerifyPhase1RestrictedServiceLevelCollectionsCannotBeEmpty(Options options)
        {
            // Restricted collections must keep at least one level even when they are not selected.
            return options.ServiceLevelsCollections.Any(c => c.RestrictServiceLevels && (c.ServiceLevels == null || c.ServiceLevels.Count() == 0)) ? "Restricted service level collections must contain at least one service level." : null;
        }
        //
        private string VerifyPhase1UnRestrictedCategoryExtraGroupExtraItemsNotAllowedRestrictedShownInExtraCategoryIds(Options options)
        {
            string[] restrictedCategoryIds = options.GetAllRestrictedExtraCategories().Select(c => c.Id).ToArray();
            // Together with the rule that restricted items show nowhere else, this keeps
            // restricted categories free of items from other categories.
            return options.GetAllUnRestrictedExtraItems().Any(e => e.ShownInExtraCategories != null && e.ShownInExtraCategories.Any(i => restrictedCategoryIds.Contains(i.ExtraCategoryId))) ? $"You cannot show '{options.GetAllUnRestrictedExtraItems().First(e => e.ShownInExtraCategories != null && e.ShownInExtraCategories.Any(i => restrictedCategoryIds.Contains(i.ExtraCategoryId))).Name}' in a restricted category." : null;
        }
        //
        private string VerifyPhase1UnRestrictedCategoryExtraItemsNotAllowedBundlingIntoRestrictedServiceLevelCollections(Options options)
        {
            string[] serviceLevelIds = options.GetAllRestrictedServiceLevels().Select(s => s.Id).ToArray();
            // Unrestricted items may bundle only into unrestricted service levels, and the next
            // rule enforces the reverse.
            return options.GetAllUnRestrictedExtraItems().Any(i => i.BundledInServiceLevelIds != null && i.BundledInServiceLevelIds.Any(s => serviceLevelIds.Contains(s))) ? $"You cannot bundle '{options.GetAllUnRestrictedExtraItems().First(i => i.BundledInServiceLevelIds != null && i.BundledInServiceLevelIds.Any(s => serviceLevelIds.Contains(s))).Name}' into a restricted service level." : null;
        }
        //
        private string VerifyPhase1RestrictedCategoryExtraItemsNotAllowedBundlingIntoUnRestrictedServiceLevelCollections(Options options)
        {
            string[] serviceLevelIds = options.GetAllUnRestrictedServiceLevels().Select(s => s.Id).ToArray();
            // The first restricted item bundled into an unrestricted level is named.
            return options.GetAllRestrictedExtraItems().Any(i => i.BundledInServiceLevelIds != null && i.BundledInServiceLevelIds.Any(s => serviceLevelIds.Contains(s))) ? $"You cannot bundle '{options.GetAllRestrictedExtraItems().First(i => i.BundledInServiceLevelIds != null && i.BundledInServiceLevelIds.Any(s => serviceLevelIds.Contains(s))).Name}' into an unrestricted service level because it is a restricted item." : null;
        }
        //
        #endregion
        //
        #region Verification Rules Phase 2
        //
        private string VerifyPhase2CannotDeleteSelectedServiceLevel(Options options)
        {
            // Phase 2 runs only in quote mode, but each rule still checks for a quote page and a
            // non-empty selected id before comparing.
            OptionsServiceLevel serviceLevel = null;
            // In quote mode, the service level the quote uses may not be among the deleted ones.
            if (_tuQuotePage != null && !string.IsNullOrEmpty(_tuQuotePage.YourBusinessServiceLevelId)) if (ReturnRemainingObjects(_original.GetAllServiceLevels(), options.GetAllServiceLevels()).Any(s => s.Id == _tuQuotePage.YourBusinessServiceLevelId)) serviceLevel = ReturnRemainingObjects(_original.GetAllServiceLevels(), options.GetAllServiceLevels()).First(s => s.Id == _tuQuotePage.YourBusinessServiceLevelId);
            return serviceLevel != null ? $"You cannot delete '{serviceLevel.Name}' because it is selected within the quote." : null;
        }
        //
        private string VerifyPhase2CannotDeleteSelectedBusinessType(Options options)
        {
            OptionsBusinessType businessType = null;
            if (_tuQuotePage != null && !string.IsNullOrEmpty(_tuQuotePage.YourBusinessBusinessTypeId))
            {
                // Deleted business types are those in the baseline that the types' Equals cannot
                // find in the edit; only the one the quote uses matters.
                List<OptionsBusinessType> list = ReturnRemainingObjects(_original.BusinessTypes.ToList(), options.BusinessTypes.ToList()).Where(t => t.Id == _tuQuotePage.YourBusinessBusinessTypeId).ToList();
                if (list.Count > 0) businessType = list.First();
            }
            return businessType != null ? $"You cannot delete '{businessType.Name}' because it is selected within the quote." : null;
        }
        //
        private string VerifyPhase2CannotDeleteSelectedAuditRiskType(Options options)
        {
            OptionsAuditRiskType auditRisk = null;
            if (_tuQuotePage != null && !string.IsNullOrEmpty(_tuQuotePage.YourBusinessAuditRiskTypeId))
            {
                // Same pattern as business types, keyed on the quote's audit risk id.
                List<OptionsAuditRiskType> list = ReturnRemainingObjects(_original.AuditRiskTypes.ToList(), options.AuditRiskTypes.ToList()).Where(t => t.Id == _tuQuotePage.YourBusinessAuditRiskTypeId).ToList();
                if (list.Count > 0) auditRisk = list.First();
            }
            return auditRisk != null ? $"You cannot delete '{auditRisk.Name}' because it is selected within the quote." : null;
        }
        //
        private string VerifyPhase2CannotDeleteSelectedAccountingDescription(Options options)
        {
            OptionsAccountingDescription accountingDescription = null;
            if (_tuQuotePage != null && !string.IsNullOrEmpty(_tuQuotePage.YourBusinessAccountingDescriptionId))
            {
                // Descriptions are gathered across all systems, so deleting a whole system that
                // holds the quote's description is also caught here.
                List<OptionsAccountingDescription> list = ReturnRemainingObjects(_original.GetAllAccountingDescriptions(), options.GetAllAccountingDescriptions()).Where(d => d.Id == _tuQuotePage.YourBusinessAccountingDescriptionId).ToList();
                if (list.Count > 0) accountingDescription = list.First();
            }
            return accountingDescription != null ? $"You cannot delete '{accountingDescription.Name}' because it is selected within the quote." : null;
        }
        //
        private string VerifyPhase2CannotDeleteSelectedAccountingSystem(Options options)
        {
            OptionsAccountingSystem accountingSystem = null;
            // The system check keys on the quote's selected description id, not on a system id.
            if (_tuQuotePage != null && !string.IsNullOrEmpty(_tuQuotePage.YourBusinessAccountingDescriptionId))
            {
                // An accounting system cannot be deleted while it holds the description the quote
                // uses.
                List<OptionsAccountingSystem> list = ReturnRemainingObjects(_original.AccountingSystems.ToList(), options.AccountingSystems.ToList()).Where(s => s.AccountingDescriptions.Any(d => d.Id == _tuQuotePage.YourBusinessAccountingDescriptionId)).ToList();
                if (list.Count > 0) accountingSystem = list.First();
            }
            return accountingSystem != null ? $"You cannot delete '{accountingSystem.Name}' because it is selected within the quote." : null;
        }
        //
        private string VerifyPhase2CannotDeleteSelectedTurnoverRange(Options options)
        {
            bool selectedTurnoverRangeDeleted = false;
            // For example, deleting any range other than the quote's own passes.
            if (_tuQuotePage != null && !string.IsNullOrEmpty(_tuQuotePage.YourBusinessTurnoverRangeId)) selectedTurnoverRangeDeleted = ReturnRemainingObjects(_original.TurnoverRanges.ToList(), options.TurnoverRanges.ToList()).Any(r => r.Id == _tuQuotePage.YourBusinessTurnoverRangeId);
            return selectedTurnoverRangeDeleted ? "You cannot delete a turnover range that is selected within the quote." : null;
        }
        //
        private string VerifyPhase2CannotDeleteExtraItemIfSelectedOrBundled(Options options)
        {
            OptionsExtraItem extraItem = null;
            // Selected extra items missing from the modified options count as deleted.
            List<OptionsExtraItem> list = ReturnRemainingObjects(_original.GetAllSelectedExtraItems(), options.GetAllSelectedExtraItems()).ToList();
            // The first missing selected item is named.
            if (list.Count > 0) extraItem = list.First();
            return extraItem != null ? $"You cannot delete '{extraItem.Name}' because it is selected within the quote." : null;
        }
        //
        private string VerifyPhase2CannotChangeExtraItemExtraItemTypeIfSelectedOrBundled(Options options)
        {
            OptionsExtraItem changeItem = null;
            // Items selected in both the baseline and the edit are compared by ItemType, and the
            // first one whose type changed is reported.
            List<OptionsExtraItem> extraItemsChanged = _original.GetAllSelectedExtraItems().Where(o => options.GetAllSelectedExtraItems().Any(i => i.Id == o.Id) && o.ItemType != options.GetAllSelectedExtraItems().Where(i => i.Id == o.Id).Select(i => i.ItemType).First()).ToList();
            if (extraItemsChanged.Count > 0) changeItem = extraItemsChanged.First();
            return changeItem != null ? $"You cannot change the type of '{changeItem.Name}' because it is selected within the quote." : null;
        }
        //
        private string VerifyPhase2ExtraItemLookupTableItemsValueOutsideLimit(Options options)
        {
            // The doubled braces leave literal {0} and {1} in the text for the string.Format calls
            // below.
            string priceMultiple = $"You cannot change the lookup table of '{{0}}' to the values you have inputted because this item has a value of {{1}} within the quote.";
            string lookupTable = $"You cannot change the lookup table of '{{0}}' to the values you have inputted because this lookup table row is selected within the quote.";
            string weeklyLookupTable = $"You cannot change the weekly payroll table of '{{0}}' to the values you have inputted because this weekly payroll table row is selected within the quote.";
            string monthlyLookupTable = $"You cannot change the monthly payroll table of '{{0}}' to the values you have inputted because this monthly payroll table row is selected within the quote.";
            string message = null;
            // Every item in the edit is checked, not only selected ones;
            // CheckLimitValuesOfLookupTable decides which items are relevant.
            List<OptionsExtraItem> extraItemsOutsideLimits = options.GetAllExtraItems().Where(i => !CheckLimitValuesOfLookupTable(i)).ToList();
            if (extraItemsOutsideLimits.Count > 0)
            {
                // Only the first failing item is reported, and its type picks the message.
                switch (extraItemsOutsideLimits.First().GetExtraItemType())
                {
                    case OptionsExtraItem.ItemTypes.LookupTable:
                        message = string.Format(lookupTable, extraItemsOutsideLimits.First().Name);
                        break;
                    case OptionsExtraItem.ItemTypes.PriceMultiple:
                        // The price-multiple message also shows the item's current multiple in
                        // place of {1}.
                        message = string.Format(priceMultiple, extraItemsOutsideLimits.First().Name, extraItemsOutsideLimits.First().PriceMultiple);
                        break;
                    case OptionsExtraItem.ItemTypes.PayrollTable:
                        // The payroll message names the monthly table when the selection includes
                        // the monthly id, otherwise the weekly one.
                        message = string.Format(extraItemsOutsideLimits.First().SelectedTableItemIds.Contains(ModifyYourBusinessProjectModeController.GetMonthlyId()) ? monthlyLookupTable : weeklyLookupTable, extraItemsOutsideLimits.First().Name);
                        break;
                }
            }
            return message;
        }
        //
        private bool CheckLimitValuesOfLookupTable(OptionsExtraItem item)
        {
            // Items that the checks below do not apply to, or that pass them, count as within
            // limits.
            bool itemWithinValues = true;
            // The check applies when the item has table selections, or its type is the default or
            // PriceMultiple. Otherwise the item passes.
            if ((item.SelectedTableItemIds != null && item.SelectedTableItemIds.Count() > 0) || item.GetExtraItemType() == default(OptionsExtraItem.ItemTypes) || item.GetExtraItemType() == OptionsExtraItem.ItemTypes.PriceMultiple)
            {
                // Each type is checked against the table it prices from, mirroring
                // OptionsExtraItem.ActualPrice, where a missing row or band would throw.
                if (item.GetExtraItemType() == OptionsExtraItem.ItemTypes.LookupTable)
                {
                    // The last selected id must still name a row, whatever its figures are. For
                    // example, deleting that row fails the item.
                    itemWithinValues = item.LookupTableItems != null && item.LookupTableItems.Any(i => i.Id == item.SelectedTableItemIds.Last());
                }
                else if (item.GetExtraItemType() == OptionsExtraItem.ItemTypes.PriceMultiple)
                {
                    // A price multiple of 0 always passes. Any other value must fall inside some
                    // row. For example, 15 passes against rows 1–10 and 11–20.
                    itemWithinValues = item.PriceMultiple == 0 || (item.LookupTableItems != null && item.LookupTableItems.Any(i => i.LowerFigure <= item.PriceMultiple && i.UpperFigure >= item.PriceMultiple));
                }
                else if (item.GetExtraItemType() == OptionsExtraItem.ItemTypes.PayrollTable)
                {
                    // The selected row may be in either payroll table, and a null monthly table
                    // fails the item.
                    itemWithinValues = item.MonthlyPayrollTableItems != null && item.MonthlyPayrollTableItems.Union(item.WeeklyPayrollTableItems).Any(i => i.Id == item.SelectedTableItemIds.Last());
                }
            }
            return itemWithinValues;
        }
        //
        private string VerifyPhase2CannotChangeServiceLevelCollectionSelectedIfSelected(Options options)
        {
            // The collection holding the quote's service level must keep its Selected value, and
            // it must be found in both the baseline and the edit.
            bool collectionChanged = false;
            if (_tuQuotePage != null && !string.IsNullOrEmpty(_tuQuotePage.YourBusinessServiceLevelId)) if (_original.GetServiceLevelCollectionFromServiceLevelId(_tuQuotePage.YourBusinessServiceLevelId).Selected != options.GetServiceLevelCollectionFromServiceLevelId(_tuQuotePage.YourBusinessServiceLevelId).Selected) collectionChanged = true;
            return collectionChanged ? "You cannot change the selected state of the service level collection because it is selected within the quote." : null;
        }
        //
        private bool CheckForConsecutiveValues(List<LookupTableItem> items)
        {
            bool consecutive = false;
            // An empty or null list, or any row with lower > upper, is never consecutive. After
            // sorting by LowerFigure, each upper must be exactly one below the next lower. For
            // example, 1–10 and 11–20 pass, while 1–10 and 12–20 or 1–10 and 10–20 fail.
            if (items != null && items.Count > 0 && !items.Any(i => i.LowerFigure > i.UpperFigure))
            {
                consecutive = true;
                // A single row whose lower figure is not above its upper figure is consecutive on
                // its own.
                if (items.Count > 1)
                {
                    // Sorting first means table rows may be stored in any order.
                    List<LookupTableItem> itemsOrdered = items.OrderBy(i => i.LowerFigure).ToList();
                    for (int i = 0; i < (itemsOrdered.Count - 1); i++)
                        if (!(itemsOrdered[i].UpperFigure == (itemsOrdered[i + 1].LowerFigure - 1))) consecutive = false;
                }
            }
            return consecutive;
        }
        //
        private void SetLookupTableItemLimits(LookupTableItem[] items, int minUpperLower, int minPrice, int max)
        {
            // Null tables are skipped, and rows are changed in place.
            if (items != null)
            {
                foreach (LookupTableItem item in items)
                {
                    // For example, a lower figure of 0 becomes 1 and a price of −3e9 becomes
                    // −2,000,000,000. Lower above upper is left for the consecutive check.
                    item.LowerFigure = item.LowerFigure < minUpperLower ? minUpperLower : item.LowerFigure > max ? max : item.LowerFigure;
                    item.UpperFigure = item.UpperFigure < minUpperLower ? minUpperLower : item.UpperFigure > max ? max : item.UpperFigure;
                    item.Price = item.Price < minPrice ? minPrice : item.Price > max ? max : item.Price;
                }
            }
        }
        //
        #endregion
        //
        #region Modify Document Id Methods
        //
        private List<int> GetDocumentsFromOptions(Options options)
        {
            List<int> documentIds = new List<int>();
            // Ids come from accounting systems, service levels, extra items, trading entities and
            // five template fields. Any source added here changes what counts as a document
            // change.
            documentIds.AddRange(options.AccountingSystems.Select(a => a.RelatedDocumentId).ToList());
            documentIds.AddRange(options.GetAllServiceLevels().Select(l => l.RelatedDocumentId).ToList());
            documentIds.AddRange(options.GetAllExtraItems().Select(i => i.RelatedDocumentId).ToList());
            documentIds.AddRange(options.TradingEntities.Select(t => t.FPADocumentId).ToList());
            documentIds.Add(options.GeneralSpecialProjectFPATemplateDocumentId);
            documentIds.Add(options.GeneralDirectDebitTemplateDocumentId);
            documentIds.Add(options.GeneralStandingOrderTemplateDocumentId);
            documentIds.Add(options.MortgageReferenceFPATemplateDocumentId);
            documentIds.Add(options.YourTaxFPATemplateDocumentId);
            // Zero ids mean no document and are dropped, and duplicates are removed so each id is
            // compared once.
            return documentIds.Where(i => i != 0).Distinct().ToList();
        }
        //
        private T ReturnRemainingObject<T>(List<T> original, List<T> modified)
        {
            // For reference types the default is null, which callers test to mean nothing is
            // missing.
            T missingObject = default(T);
            // For int the not-found result is −1 rather than 0, since 0 can be a real value. Other
            // types return their default.
            if (typeof(T) == typeof(int)) missingObject = (T)Convert.ChangeType(-1, typeof(T));
            // The first missing item, in the original's order, is returned.
            foreach (T item in original)
            {
                bool exists = false;
                // Matching uses Equals, which is reference equality for classes unless the type
                // overrides it.
                foreach (T i in modified) if (item.Equals(i)) exists = true;
                if (!exists)
                {
                    missingObject = item;
                    break;
                }
            }
            return missingObject;
        }
        //
        private List<T> ReturnRemainingObjects<T>(List<T> original, List<T> modified)
        {
            // Every missing item is returned in original order. For example, original [a, b, c]
            // against modified [b] gives [a, c].
            List<T> remaining = new List<T>();
            foreach (T item in original)
            {
                bool exists = false;
                foreach (T i in modified) if (item.Equals(i)) exists = true;
                if (!exists) remaining.Add(item);
            }
            return remaining;
        }
        //
        private bool _documentChanged = false;
        //
        #endregion
        //
        private async Task<int> DocPickerProvider(string title, int documentId, bool isWordFile)
        {
            // Without a picker tool the current document id is returned, so the choice is
            // unchanged.
            IDocPickerTool docPickerTool = UI.CreateDocPickerTool();
            if (docPickerTool != null)
            {
                DocPickerController controller = new DocPickerController(AI, docPickerTool);
                // The id the picker returns goes back to the user interface as the chosen
                // document.
                return await controller.Execute(title, documentId, isWordFile);
            }
            else return documentId;
        }
        //
        #endregion
    }
}
