/*
 * Brings a stored quote page and its quote options up to the current page version by running, in
 * ascending order, each migration step whose threshold is above the page's PageVersion, changing
 * both objects in place. Step one adds a no-accounts service level to the unrestricted service
 * level collection, and adds a Your Tax service level collection and a Your Tax extra group, both
 * restricted to the supplied feature code. Step two gives generated GUID ids to lookup, monthly
 * and weekly payroll table rows that have none and, on TUQuotePage pages, writes a new id into a
 * selection whose last entry is null. Step three turns each item's shown-in category ids into
 * order entries, and the page version is then set to LatestPageVersion.
 */
using System;
using System.Linq;

namespace App.JalvaVan.Common {
    /// <summary>
    /// Holds the page migration as one static method with no state of its own; everything it
    /// changes belongs to the page and options passed in.
    /// </summary>
    internal static class UpdatePage {
        /// <summary>
        /// Version written to the page after any step runs; it must equal the highest threshold
        /// tested below, because the page jumps straight to this value rather than moving up one
        /// step at a time.
        /// </summary>
        internal const int LatestPageVersion = 3;

        // Returns True if the options and page were updated
        internal static bool UpdatePageVersionAndOptions(AF.Common.Page page, Internals.QuoteOptions options, int tuYourTaxFeatureCode) {
            // Collects whether any step ran, so the version is written once at the end instead of
            // inside each block.
            var updated = false;

            // Thresholds use "less than", so a page at version 0 runs all three blocks in order,
            // while a page at 1 skips straight to the second block.
            if (page.PageVersion < 1) {
                // Always add support for none option for accounts
                var serviceLevelCollection = options.ServiceLevelCollections.Single(c => !c.RestrictServiceLevels && (c.FeatureCodeRestrictions == null || !c.FeatureCodeRestrictions.Any()));
                // The service levels are copied into a list so one can be appended, and the longer
                // array is then assigned back to the collection.
                var serviceLevels = serviceLevelCollection.ServiceLevels.ToList();
                // The new level is appended after the existing ones, so earlier levels keep their
                // positions.
                serviceLevels.Add(new Externals.OptionsServiceLevel("22bcb9b7-4752-454c-a737-c08ff12ba507", "No accounts service", 0, 0, true, true));
                serviceLevelCollection.ServiceLevels = serviceLevels.ToArray();

                // The template document id is written as given; the numbers passed to the service
                // levels below are likewise positional constructor arguments kept exactly as
                // written.
                options.YourTaxFPATemplateDocumentId = 24265;
                // These three ids are used twice: as the ids of the Your Tax service levels below
                // and in the per-item service level lists of the Bundled Items, so changing one
                // here changes both places consistently.
                var support5 = "ee3f277b-15e9-40b8-a72b-3942f73871e8";
                var support4 = "b144e9b6-7cbe-4d28-83cb-30cc5e2e6aaf";
                var support3 = "6e3f917c-86d4-4d34-ae64-ba8673a2dddd";
                // Levels are listed five star, four star, three star, and this order is kept in
                // the array given to the collection.
                var yourTaxServiceLevels = new System.Collections.Generic.List<Externals.OptionsServiceLevel>();
                yourTaxServiceLevels.Add(new Externals.OptionsServiceLevel(support5, "Five star tax service – our full support package for your complete peace of mind", 40, 24264, false, false));
                yourTaxServiceLevels.Add(new Externals.OptionsServiceLevel(support4, "Four star tax service - our standard service", 50, 24263, false, false));
                yourTaxServiceLevels.Add(new Externals.OptionsServiceLevel(support3, "Three star tax service – our basic completion and filing service", 0, 24262, true, false));
                // Union yields the existing collections first and then the new Your Tax
                // collection, dropping any element equal under the type's own equality, and the
                // result replaces the options' array.
                options.ServiceLevelCollections = options.ServiceLevelCollections.Union(new[] { new Externals.OptionsServiceLevelCollection("f650ec5f-5b4e-460e-8c85-b081d542d13a", "Your Tax", false, new int[] { tuYourTaxFeatureCode }, Externals.OptionsServiceLevelCollection.CollectionTypes.YourTax, true, yourTaxServiceLevels.ToArray()) }).ToArray();

                #region Your Tax Options

                // categories gathers the two categories of the Your Tax group; itemPrices is one
                // list reused to build each category's items in turn.
                var categories = new System.Collections.Generic.List<Externals.OptionsExtraCategory>();
                var itemPrices = new System.Collections.Generic.List<Externals.OptionsExtraItem>();

                #region Initial Questions

                // PriceMultiple items in this category pass a zero where FixedPrice items pass a
                // non-zero amount, and carry a one-row LookupTableItem array, while FixedPrice
                // items pass null for the table and -1 in the later position.
                itemPrices.Add(new Externals.OptionsExtraItem("965d92b5-df7b-4a70-8063-6c3c778552a3", Externals.OptionsExtraItem.ItemTypes.PriceMultiple, "Savings accounts",
                    "Reviewing all documentation and information that you provide and ensure that the required interest and tax suffered during the tax year figures appear in the appropriate boxes on the tax return.",
                    "Interest certificates, bank statements, passbooks, for the tax year.\r\n(Don’t forget interest on current accounts and any offshore accounts).", 0, new Externals.LookupTableItem[] { new Externals.LookupTableItem(1, 500, 25) }, null, null, 0, string.Empty, null, false, 0, 0, null));

                // Each item is given its own fixed id string, and these ids are what later steps
                // and saved selections refer to, so they are not regenerated.
                itemPrices.Add(new Externals.OptionsExtraItem("1a417833-3c31-489e-a4fe-5c79496b307d", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Investment income other than property",
                    "Reviewing all documentation and information that you provide and ensure that all relevant investment income and tax suffered during the tax year are appropriately disclosed on the tax return.",
                    "Certificates and documentation relating to the investments during the tax year.", 25, null, null, null, -1, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("0e84b6af-927f-4c83-ae60-ea41be58133c", Externals.OptionsExtraItem.ItemTypes.PriceMultiple, "Shareholdings to be recorded",
                    "Reviewing all documentation and information that you provide in respect of shares you own in your own in your own right, or jointly. We will ensure that the required dividends received and tax suffered during the tax year figures appear in the appropriate boxes on the tax return.",
                    "Dividend and interest counterfoils, contract notes and details of rights/ bonus issues.", 0, new Externals.LookupTableItem[] { new Externals.LookupTableItem(1, 5000, 5) }, null, null, 0, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("1a94c454-959e-4c02-98e2-c29dd7c2bbb9", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Gift aid claim to be made",
                    "Considering all documentation and information that you provide in relation to charitable gift aid payments you have made in the tax year and ensure the appropriate claims for relief are made.",
                    "Full details of all payments made and who to. Include all relating documentation.", 25, null, null, null, -1, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("574bf0d6-2e50-4483-82ce-df763cb16f56", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Trust income to declare",
                    "Review all information and documentation in respect of the Trust, Trust income or Trust gains that have an impact on your tax liability this year and ensure the appropriate disclosures are made on your tax return.",
                    "Forms R185 or a copy of the Trust accounts and confirmation of your entitlement.", 25, null, null, null, -1, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("9d91a516-e58d-4428-bf06-564ce638e282", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Pension income to declare",
                    "Considering your pension income documentation and ensure the appropriate payments made in the tax year and any tax already suffered are included on your tax return.",
                    "State pension statement, P60’s or similar documentation regarding the payments made to you for the year.", 25, null, null, null, -1, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("8d53b002-4653-48ec-ab06-b3372de60422", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Claim for pension contributions",
                    "Reviewing your pension payments made during the tax year to your various pension policies and ensure the appropriate tax reliefs are claimed on your tax return.",
                    "Full details of payments made by you during year, with supporting pension premium certificates if new policies have been set up or existing premiums increased.", 25, null, null, null, -1, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("1a0dbbcc-1e47-4983-8091-5cf66226480f", Externals.OptionsExtraItem.ItemTypes.PriceMultiple, "Earnings from self-employment",
                    "Reviewing your sole trader accounts prepared, consider the appropriate adjustments for tax purposes and ensure correctly disclosed on the tax return and the appropriate claims are made on a timely basis.",
                    "All income and expense details in respect of your self-employment business for the period.", 0, new Externals.LookupTableItem[] { new Externals.LookupTableItem(1, 500, 75) }, null, null, 0, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("75969f53-be27-4d55-97fa-9152540cdc23", Externals.OptionsExtraItem.ItemTypes.PriceMultiple, "Earnings from employment",
                    "Reviewing your P60, P11D and other information for each employment, and ensure the appropriate reliefs and expense claims are made.",
                    "Copies of Forms P60 and P11D.\r\nDetails of any share options.\r\nAll details and any supporting documents regarding employment related expenses.", 0, new Externals.LookupTableItem[] { new Externals.LookupTableItem(1, 500, 50) }, null, null, 0, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("3f73c2ce-bdd6-4f33-818a-dfd872ce0815", Externals.OptionsExtraItem.ItemTypes.PriceMultiple, "Partnership Income",
                    "Considering the appropriate pages from your Partnership Tax Return that apply to you, and ensure correctly disclosed on the tax return and the appropriate claims are made on a timely basis.",
                    "All income and expense details in respect of your partnership business for the period, or details of the entries that relate to you from the partnership tax return for the same year.", 0, new Externals.LookupTableItem[] { new Externals.LookupTableItem(1, 500, 25) }, null, null, 0, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("03491cb8-0b78-40de-8ae7-59abfbbf0bd0", Externals.OptionsExtraItem.ItemTypes.PriceMultiple, "Transactions subject to CGT to declare",
                    "Considering all documentation and information relating to disposal of interests or assets during the year, identify whether disclosure is required and where necessary ensure the appropriate details are included in the tax return and supporting pages, and the relevant reliefs and claims are made.",
                    "Full details including completion statements, contract notes and other documentation (if not dealt with under dividends, etc) of disposals of all assets, including your home, in the period.", 0, new Externals.LookupTableItem[] { new Externals.LookupTableItem(1, 5000, 25) }, null, null, 0, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("c275c11b-9e01-45d3-be80-40f231ce7329", Externals.OptionsExtraItem.ItemTypes.PriceMultiple, "Income from land and buildings",
                    "Where applicable preparation of property rental accounts for income received and related expenses incurred during the tax year and ensure disclosed appropriately on the return.",
                    "Rent statements etc, details of all expenses with invoices. Rental details must be kept for five years.", 0, new Externals.LookupTableItem[] { new Externals.LookupTableItem(1, 5000, 50) }, null, null, 0, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("f1172df4-0d6f-44ed-b3ca-7ac67d108f8c", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Residence or domicile issues to declare",
                    "Reviewing diary of residence and details of domicile before completing tax return and advising of impact.",
                    "Details of where you have been residing throughout the year. Confirmation of your domicile.", 50, null, null, null, -1, string.Empty, null, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("a1d3facc-73df-410d-8105-e35b8b24f448", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Reportable tax avoidance schemes to disclose",
                    "Reviewing the documentation provided and ensure that the appropriate DOTAS number is disclosed and the appropriate disclosures are made on the Tax Return.",
                    "If involved in any tax avoidance planning, then all documentation regarding the planning, and if applicable then a note of the DOTAS number provided.", 250, null, null, null, -1, string.Empty, null, false, 0, 0, null));

                // ToArray copies the list, so this category keeps its items even after itemPrices
                // is cleared; the final flag is true here and false for Bundled Items.
                categories.Add(new Externals.OptionsExtraCategory("ECF6C011-79DC-4727-B7D9-E190BFEAF9E6", "Initial Questions", itemPrices.ToArray(), true));

                #endregion Initial Questions

                #region Bundled Items

                // Clearing is safe because the Initial Questions category already holds its own
                // copied array.
                itemPrices.Clear();

                // The string array lists the Your Tax service level ids this item is linked to;
                // for example this item lists the four and five star ids, the newsletter and tax
                // return submission list all three, and the personal balance sheet lists only the
                // five star id.
                itemPrices.Add(new Externals.OptionsExtraItem("20b759d2-b2e2-43d3-8b2c-ee69c591e747", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Free advice & consultations for immediate family",
                    "You will receive unlimited telephone and email access to us for free initial advice on your tax affairs. This means that you can phone or email us at any time knowing you will never be charged for our time or initial advice. We will provide our initial reactions and responses to your tax questions, and if further research, analysis or follow up is required we will provide you with an up-front fixed fee quote before any work is undertaken. This means that you will NEVER get an unexpected bill.",
                    "", 500, null, null, null, -1, string.Empty, new string[] { support4, support5 }, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("8da97427-0124-4523-8903-e7edd163e1d8", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "General tax health-check",
                    "Undertaking a general tax health-check to identify potential tax issues, future potential tax traps and tax saving opportunities. We will highlight the areas of risk where future tax traps could be possible, where the areas of possible tax saving opportunities are and provide some recommendations on further actions to help you.",
                    "", 750, null, null, null, -1, string.Empty, new string[] { support4, support5 }, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("d29bc318-5349-423b-b3d6-0fc298f35f09", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Inheritance tax health-check",
                    "Undertake a full review of your estate, including assets, investments and liabilities. Draft an estimated calculation of the possible Inheritance Tax liability based upon your estate and circumstances. Prepare and provide a summary of some initial recommendations based upon this calculation and your circumstances.",
                    "", 300, null, null, null, -1, string.Empty, new string[] { support4, support5 }, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("a6028325-f49b-43d0-b96b-8a605595baf6", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Pay less tax newsletter",
                    "Provide you with copies of our regular tax saving newsletter. The newsletter not only keeps you up to date with important changes in the tax world, but also provides a constant source of possible tax saving ideas. If any ideas resonate with you, perhaps in respect of some future plans you have, then we will always be happy to talk them through further and explore how we can help you.",
                    "", 0, null, null, null, -1, string.Empty, new string[] { support3, support4, support5 }, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("0c5c8cf5-3f30-41ee-9f6b-cba8783e57be", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Personal balance sheet",
                    "Undertake a full review of all of your assets and liabilities to establish your current \"Net Worth\". We can do this on a regular basis and monitor the growth in your wealth and help set targets and actions to either continue or improve on this growth.",
                    "", 500, null, null, null, -1, string.Empty, new string[] { support5 }, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("43bfd306-2c5c-49b2-b2cf-9579fd0a71b9", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Inheritance tax estimate",
                    "We can approximate the current value of your estate from discussions with you. From this we can estimate your current Inheritance Tax liability and whether there is cause for any planning or action to be considered.",
                    "", 225, null, null, null, -1, string.Empty, new string[] { support5 }, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("3f8865b8-576e-464e-91a4-0dab2b1e0edb", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Tax investigations support",
                    "Our Tax Investigation Support will provide cover for our fees in dealing with normal HM Revenue & Customs (HMRC) enquiries and disputes. Given these enquiries can be quite time consuming, it will provide you with peace of mind that no further bills will be issued by us for dealing with HMRC. We can provide you with policy documentation confirming exactly what is covered and what is not covered, such as Fraud and Criminal Investigations.",
                    "", 150, null, null, null, -1, string.Empty, new string[] { support5 }, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("11b1b82e-5187-4724-8583-b329dac87fae", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Business tax health-check",
                    "Undertaking a review of the current business structure, consider your future plans, and identify whether tax savings can be made now and in the future by changing the current business structure. Provide you with a summary of the possible savings with a new structure, recommendations on how the business could be structured and a note of the issues with such a structure.",
                    "", 750, null, null, null, -1, string.Empty, new string[] { support5 }, false, 0, 0, null));

                itemPrices.Add(new Externals.OptionsExtraItem("61a02c22-b33e-4bf5-b967-b214a61a9dca", Externals.OptionsExtraItem.ItemTypes.FixedPrice, "Tax return submission",
                    "Submitting your tax return securely online to HM Revenue & Customs. Providing you with a copy of the final return that is submitted. Obtaining online confirmation from HMRC that they have received the return. Retaining an audit trail of the submission and receipt should it ever be needed.",
                    "", 100, null, null, null, -1, string.Empty, new string[] { support3, support4, support5 }, false, 0, 0, null));

                // Built from the same reused list, now holding only the nine bundled items added
                // since the clear.
                categories.Add(new Externals.OptionsExtraCategory("c4b9763d-2677-4458-8a56-af98caca3ab4", "Bundled Items", itemPrices.ToArray(), false));

                #endregion Bundled Items

                // The Your Tax group is appended with Union in the same way as the collection,
                // holding Initial Questions followed by Bundled Items and restricted to the
                // supplied feature code.
                options.ExtraGroups = options.ExtraGroups.Union(new[] { new Externals.OptionsExtraGroup(new int[] { tuYourTaxFeatureCode }, Externals.OptionsExtraGroup.GroupTypes.YourTax, true, "7984A4EC-234A-4774-A23F-6DFCE46590F9", "Your Tax", categories.ToArray()) }).ToArray();

                #endregion Your Tax Options

                // Set only when this block ran; later blocks set it again on their own.
                updated = true;
            }

            // Because this block runs after the first, on a version 0 page the Your Tax group
            // added above is already in ExtraGroups here, so its feature code is among those
            // passed to the item lookups.
            if (page.PageVersion < 2) {
                // Setup service lookup ids
                // Every feature code named by a group is passed, so every group's items are visited.
                var allFeatureCodes = options.ExtraGroups.SelectMany(g => g.FeatureCodeRestrictions ?? new int[0]).ToArray();
                // Items from both lookups are merged with Union, then filtered; since && binds
                // tighter than ||, an item passes when any of its three tables exists and has at
                // least one row whose Id is null.
                var extraItemsWithSelectedTableItemIds = options.GetAllExtraItems(allFeatureCodes).Union(options.GetAllRestrictedExtraItems(allFeatureCodes)).Where(i => i.LookupTableItems != null && i.LookupTableItems.Any(l => l.Id == null) ||
                    i.MonthlyPayrollTableItems != null && i.MonthlyPayrollTableItems.Any(l => l.Id == null) ||
                    i.WeeklyPayrollTableItems != null && i.WeeklyPayrollTableItems.Any(l => l.Id == null)).ToArray();

                if (extraItemsWithSelectedTableItemIds.Any()) {
                    // Each item is handled on its own, so the three first-id values are reset to
                    // null for every item.
                    foreach (var item in extraItemsWithSelectedTableItemIds) {
                        string lookupValue = null;
                        string monthlyValue = null;
                        string weeklyValue = null;
                        // A missing table is replaced by an empty array so the loop simply does
                        // nothing; each null-id row gets a fresh GUID, and only the first one
                        // generated is kept, e.g. three rows without ids get three GUIDs and
                        // lookupValue becomes the first row's new id.
                        foreach (var l in item.LookupTableItems?.Where(t => t.Id == null) ?? new Externals.LookupTableItem[0]) {
                            l.Id = Guid.NewGuid().ToString();
                            if (string.IsNullOrEmpty(lookupValue))
                                lookupValue = l.Id;
                        }
                        // Monthly payroll rows are handled the same way, keeping the first new id
                        // in monthlyValue.
                        foreach (var l in item.MonthlyPayrollTableItems?.Where(t => t.Id == null) ?? new Externals.LookupTableItem[0]) {
                            l.Id = Guid.NewGuid().ToString();
                            if (string.IsNullOrEmpty(monthlyValue))
                                monthlyValue = l.Id;
                        }
                        // Weekly payroll rows likewise, keeping the first new id in weeklyValue.
                        foreach (var l in item.WeeklyPayrollTableItems?.Where(t => t.Id == null) ?? new Externals.LookupTableItem[0]) {
                            l.Id = Guid.NewGuid().ToString();
                            if (string.IsNullOrEmpty(weeklyValue))
                                weeklyValue = l.Id;
                        }

                        // Only TUQuotePage pages are touched, and only for items that are not
                        // FixedPrice and have a non-empty selection whose last entry is null; the
                        // "== true" comparison treats a null SelectedTableItemIds as false instead
                        // of throwing.
                        if (page is Pages.TUQuotePage && item.ExtraItemType != Externals.OptionsExtraItem.ItemTypes.FixedPrice && item.SelectedTableItemIds?.Any() == true && item.SelectedTableItemIds.Last() == null) {
                            // The value written is whatever was generated for that table on this
                            // item; if none of its rows lacked an id, the value is still null and
                            // null is what gets stored.
                            if (item.ExtraItemType != Externals.OptionsExtraItem.ItemTypes.PayrollTable)
                                // For non-payroll items use lookup value
                                item.SelectedTableItemIds[0] = lookupValue;
                            else {
                                // Payroll items keep their table row id at index 2, so the
                                // selection must have at least three entries; which new id goes
                                // there depends on whether the selection already contains the id
                                // returned by GetMonthlyId, falling back to the weekly id
                                // otherwise.
                                if (item.SelectedTableItemIds.Contains(ModifyYourBusinessProjectMode.ModifyYourBusinessProjectModeController.GetMonthlyId()))
                                    item.SelectedTableItemIds[2] = monthlyValue;
                                else
                                    item.SelectedTableItemIds[2] = weeklyValue;
                            }
                        }
                    }
                }

                // Set even when no item needed ids, so any page below version 2 is reported as
                // updated.
                updated = true;
            }

            // ExtraGroups is read without a null check here, as in the earlier steps, so it must
            // be present; null Categories or Items are skipped level by level.
            if (page.PageVersion < 3) {
                foreach (var g in options.ExtraGroups) {
                    if (g.Categories != null) {
                        foreach (var c in g.Categories) {
                            if (c.Items != null) {
                                foreach (var i in c.Items) {
                                    // Items with a null or empty id list are left as they are,
                                    // including any ShownInExtraCategories they already have.
                                    if (i.ShownInExtraCategoryIds != null && i.ShownInExtraCategoryIds.Length > 0) {
                                        // Each id becomes one entry with Order -1, replacing any
                                        // previous array; for example ids "a" and "b" give two
                                        // entries, both with Order -1, in the same order as the
                                        // ids.
                                        i.ShownInExtraCategories = i.ShownInExtraCategoryIds.Select(s => new Externals.OptionsExtraItemOrder() { ExtraCategoryId = s, Order = -1 }).ToArray();
                                    }
                                }
                            }
                        }
                    }
                }

                updated = true;
            }

            // The page moves straight to LatestPageVersion, so a page at version 1 ends at 3 after
            // running steps two and three.
            if (updated)
                page.PageVersion = LatestPageVersion;

            // Callers get true whenever any step ran, which here means the page started below
            // version 3.
            return updated;
        }
    }
}
