/*
 * Wraps one extra item of an options group as a fixed-height list row and builds the page used to
 * edit it. The constructor hands the item, its group and the whole options object to Setup, which
 * also takes the row label from the item name. BuildEditPage chooses which fields appear from the
 * item type and two restriction flags, and each field writes straight into the model as it
 * changes. The three table controls it creates are kept in fields, and PreparePersistChanged later
 * copies their rows back into the model, so it must run after BuildEditPage. Two popups of toggles
 * edit the item's extra-category entries and bundled service-level ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.JalvaVan.Common.Externals;
using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    public class CategoryOptionItemViewModel : OptFieldViewModel, IKnowRowHeightField
    {
        /// <summary>
        /// Set at the start of BuildEditPage and read by BuildBundledServiceLevelsFields, which
        /// runs later in the same call, so the filter there always sees the flag of the current
        /// build.
        /// </summary>
        bool _isYourTaxItem;
        /// <summary>
        /// These three controls stay null until BuildEditPage runs; PreparePersistChanged
        /// dereferences all three, so calling it first throws a NullReferenceException.
        /// </summary>
        LookupTablesControlViewModel _lookupTablesField;
        LookupTablesControlViewModel _weeklyPayrollTableField;
        LookupTablesControlViewModel _monthPayrollTablesField;

        public CategoryOptionItemViewModel(OptionsExtraItem model, OptionsExtraGroup extraGroup, App.JalvaVan.Common.Externals.Options options)
        {
	        Setup(model, extraGroup, options);
        }

        public OptionsExtraItem Model {
        	get; private set;
        }

        /// <summary>
        /// Supplied from outside; IsBundled passes this row to it and reports false while it is
        /// unset.
        /// </summary>
        public Func<CategoryOptionItemViewModel, bool> IsBundleItemProvider {
            get; set;
        }

        public OptionsExtraGroup ExtraGroup {
        	get; private set;
        }

        public bool IsBundled {
            get {
                if (IsBundleItemProvider != null) {
                	return IsBundleItemProvider(this);
                }
                return false;
            }
        }

		public App.JalvaVan.Common.Externals.Options Options {
			get; private set;
       	}
       	/// <summary>
       	/// Also refreshes Label from model.Name, so the row caption matches whichever item was
       	/// passed last.
       	/// </summary>
       	public void Setup(OptionsExtraItem model, OptionsExtraGroup extraGroup, App.JalvaVan.Common.Externals.Options options)
       	{
            Model = model;
            ExtraGroup = extraGroup;
			Options = options;
            Label = model.Name;
        }

        /// <summary>
        /// Every row of this type reports the same height, whatever the item's content.
        /// </summary>
        public float RowHeight {
			get {
				return 42.0f;
			}
        }

        /// <summary>
        /// restrictBundling hides the service-level popup; restrictCategories hides the
        /// account-description and extra-group fields and shows the customer-information text
        /// instead; isYourTaxItem picks which service-level collections are offered.
        /// </summary>
        public OptionsPageViewModel BuildEditPage(bool restrictBundling, bool restrictCategories, bool isYourTaxItem)
        {
        	_isYourTaxItem = isYourTaxItem;

            var model = Model;
			var itemTypeItems = new[] {
                new PopupListItem("Fixed Price", OptionsExtraItem.ItemTypes.FixedPrice),
                new PopupListItem("Lookup Table", OptionsExtraItem.ItemTypes.LookupTable),
				new PopupListItem("Payroll Table", OptionsExtraItem.ItemTypes.PayrollTables),
				new PopupListItem("Price Multiple", OptionsExtraItem.ItemTypes.PriceMultiple)
            };

            #region accounting descriptions

            // The first entry, "None", carries an empty string, so choosing it stores an empty id,
            // not null. Each later entry is labelled with the system name, " - " and the
            // description name.
            var accountingSystemItems = new List<PopupListItem>();
            accountingSystemItems.Add(new PopupListItem("None", string.Empty));

            // Systems with no description list and descriptions with a null Id are skipped, so
            // every offered value is a non-null id.
            foreach (var accountingSystem in Options.AccountingSystems) {
                if (accountingSystem.AccountingDescriptions == null)
                    continue;

                foreach (var accountingDescription in accountingSystem.AccountingDescriptions) {
                    if (accountingDescription.Id == null)
                        continue;

                    accountingSystemItems.Add(new PopupListItem(accountingSystem.Name + " - " + accountingDescription.Name, accountingDescription.Id));
                }
            }
            #endregion

            // Every candidate field is built here, even though the switch below adds only the ones
            // the current type needs. Each setter lambda writes into the model at once rather than
            // into a copy.
            var fixedPriceField = new DoubleFieldViewModel("Fixed Price", model.FixedPrice, value => model.FixedPrice = value) { IsReadOnly = IsReadOnly };
            var limitedCompanyOnlyField = new ToggleButtonFieldViewModel("Limited company only", model.LimitedCompanyOnly, value => model.LimitedCompanyOnly = value) { IsEnabled = IsEnabled };
            var relatedDocField = new DocumentPickerFieldViewModel("Related Document", model.RelatedDocumentId, false, value => model.RelatedDocumentId = value) { IsEnabled = IsEnabled, DocTitle = model.Name };
            _lookupTablesField = new LookupTablesControlViewModel(model.LookupTableItems, IsEnabled, IsReadOnly);
            _weeklyPayrollTableField = new LookupTablesControlViewModel(model.WeeklyPayrollTableItems, IsEnabled, IsReadOnly);
            _monthPayrollTablesField = new LookupTablesControlViewModel(model.MonthlyPayrollTableItems, IsEnabled, IsReadOnly);
            // The entered value is converted with Convert.ToInt32, stored on the model and
            // returned; ConvertUtils.CanConvertToInt is passed to the field alongside the setter.
            var fixedSalaryField = new TextEditFieldViewModel("Fixed Salary Reduction Percentage", model.FixedSalaryReductionPercentage, value => { var result = Convert.ToInt32(value); model.FixedSalaryReductionPercentage = result; return result; }, ConvertUtils.CanConvertToInt) { IsReadOnly = IsReadOnly };
            var fields = new List<OptFieldViewModel>();
            fields.Add(new CategoryLabelFieldViewModel("Generic options"));
            fields.Add(new TextEditFieldViewModel("Name", model.Name, value => { var result = (string)value; model.Name = result; return result; }) { IsReadOnly = IsReadOnly });
            fields.Add(new TextEditFieldViewModel("Description", model.Description, value => { var result = (string)value; model.Description = result; return result; }) { IsReadOnly = IsReadOnly });
            // Choosing a new type only updates the model. The type-specific fields below are
            // picked once per build, so this page keeps the old type's fields until BuildEditPage
            // is called again.
            fields.Add(new PopupSelectionFieldViewModel("Item Type", itemTypeItems, model.ExtraItemType, item => model.ExtraItemType = (OptionsExtraItem.ItemTypes)item.Value) { IsEnabled = IsEnabled });

            if (!restrictCategories) {
                fields.Add(new PopupSelectionFieldViewModel("Quality Rating Modified Account Description", accountingSystemItems.ToArray(), model.QualityRatingModifierAccountingDescriptionId, item => model.QualityRatingModifierAccountingDescriptionId = (string)item.Value) { IsEnabled = IsEnabled });
            }

            // LookupTable and PriceMultiple get the same fields; only FixedPrice gets the price
            // field and only PayrollTables gets the salary field and both payroll tables. Any
            // other type keeps just the generic fields.
            switch (model.ExtraItemType) {
                case OptionsExtraItem.ItemTypes.FixedPrice:
                    fields.Add(fixedPriceField);
                    fields.Add(limitedCompanyOnlyField);
                    fields.Add(relatedDocField);
                    break;

                case OptionsExtraItem.ItemTypes.LookupTable:
                    fields.Add(limitedCompanyOnlyField);
                    fields.Add(relatedDocField);
                    fields.Add(new CategoryLabelFieldViewModel("Lookup Table"));
                    fields.Add(_lookupTablesField);
                    break;

                case OptionsExtraItem.ItemTypes.PriceMultiple:
                	fields.Add(limitedCompanyOnlyField);
                    fields.Add(relatedDocField);
                    fields.Add(new CategoryLabelFieldViewModel("Lookup Table"));
                    fields.Add(_lookupTablesField);
                    break;

                case OptionsExtraItem.ItemTypes.PayrollTables:
                    fields.Add(fixedSalaryField);
                	fields.Add(limitedCompanyOnlyField);
                    fields.Add(relatedDocField);
                    fields.Add(new CategoryLabelFieldViewModel("Weekly Payroll Table"));
                    fields.Add(_weeklyPayrollTableField);
                    fields.Add(new CategoryLabelFieldViewModel("Monthly Payroll Table"));
                    fields.Add(_monthPayrollTablesField);
                    break;

                default:
                    break;
            }

            if (!restrictCategories) {
                var showInExtraGroupCategoryIdsField = CreateShowExtraGroupField(model);
                fields.Add(showInExtraGroupCategoryIdsField);
            }

            if (!restrictBundling) {
                var bundledInServiceLevelIdsFields = CreateBundledInServiceLevelIdsFields(model);
                fields.Add(bundledInServiceLevelIdsFields);
            }

            // This is the inverse of the two restrictCategories checks above, so a page shows
            // either the category fields or this text field, never both.
            if (restrictCategories) {
                fields.Add(new TextEditFieldViewModel("Information Required From Customer", model.FPAText, value => { var result = (string)value; model.FPAText = result; return result; }) { IsReadOnly = IsReadOnly });
            }

            return new OptionsPageViewModel("Modify Extra Item", fields.ToArray());
       	}

        /// <summary>
        /// Copies each table control's row models into fresh arrays on the item. Rows edited in the
        /// controls reach the model only through this call.
        /// </summary>
        internal void PreparePersistChanged()
        {
            Model.LookupTableItems = _lookupTablesField.Items.Select(x => x.Model).ToArray();
            Model.WeeklyPayrollTableItems = _weeklyPayrollTableField.Items.Select(x => x.Model).ToArray();
            Model.MonthlyPayrollTableItems = _monthPayrollTablesField.Items.Select(x => x.Model).ToArray();
        }

        /// <summary>
        /// The toggles are built once, when the page is built, and the same array is reused each
        /// time the popup opens. The command returns without doing anything when there is no key
        /// window or it has no content view.
        /// </summary>
        OptFieldViewModel CreateBundledInServiceLevelIdsFields(OptionsExtraItem model)
        {
            var serviceLevlsIdFields = BuildBundledServiceLevelsFields(model);
            var commandField = new DetailFieldViewModel()
            {
                Label = "Bundled in Service Levels",
                IsEnabled = IsEnabled,
                DoCommand = new CACommand(state =>
                {
                    var mainWindow = MonoMac.AppKit.NSApplication.SharedApplication.KeyWindow;
                    if (mainWindow == null || mainWindow.ContentView == null) {
                        return;
                    }

                    var popup = new FieldViews.PopupFieldListViewController();
                    popup.Page = new OptionsPageViewModel("Bundled in Service Levels", serviceLevlsIdFields);
                    popup.ShowPopupAsync(mainWindow);

                    // The handler is only attached when the command's state is a
                    // DetailFieldViewModel. Then any toggle change refreshes that row's value and
                    // closes the popup 250 ms later, so each opening takes a single change.
                    DetailFieldViewModel detailField = state as DetailFieldViewModel;
                    if (detailField != null)
                    {
                        popup.ValueOfFieldChanged += async (sender, field) =>
                        {
                            detailField.RaiseValuePropertyChanged();
							await System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(250));
                            sender.Close();
                        };
                    }
                })
            };
            return commandField;
        }

        /// <summary>
        /// Same popup pattern as the service-level field, here over the extra-group category
        /// toggles.
        /// </summary>
        OptFieldViewModel CreateShowExtraGroupField(OptionsExtraItem model)
        {
            var showInExtraGroupCategoryIdsFields = BuildExtraGroupCategoryIdsFields(model);
            var commandField = new DetailFieldViewModel()
            {
                Label = "Show in Extra Groups",
                IsEnabled = IsEnabled,
                DoCommand = new CACommand(state =>
                {
                    var mainWindow = MonoMac.AppKit.NSApplication.SharedApplication.KeyWindow;
                    if (mainWindow == null || mainWindow.ContentView == null) {
                        return;
                    }

                    var popup = new FieldViews.PopupFieldListViewController();
                    popup.Page = new OptionsPageViewModel("Show in Extra Groups", showInExtraGroupCategoryIdsFields);
                    popup.ShowPopupAsync(mainWindow);

                    DetailFieldViewModel detailField = state as DetailFieldViewModel;
                    if (detailField != null)
                    {
                        popup.ValueOfFieldChanged += async (sender, field) =>
                        {
                            detailField.RaiseValuePropertyChanged();
                            await System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(250));
                            sender.Close();
                        };
                    }
                })
            };
            return commandField;
        }

        /// <summary>
        /// Returns an empty array when there are no extra groups. Groups that restrict categories,
        /// the item's own group (matched by Id) and groups without categories are skipped. Each
        /// remaining category gets one toggle, shown as on if any existing entry has its id.
        /// </summary>
        ToggleButtonFieldViewModel[] BuildExtraGroupCategoryIdsFields(OptionsExtraItem model)
        {
            if (Options.ExtraGroups == null) {
                return new ToggleButtonFieldViewModel[0];
            }

            var fields = new List<ToggleButtonFieldViewModel>();
            foreach (var group in Options.ExtraGroups.Where(g => g.RestrictCategories == false)) {
                if (group.Id == ExtraGroup.Id || group.Categories == null) {
                    continue;
                }

                foreach (var localCategory in group.Categories) {
                    var isSet = (model.ShownInExtraCategories != null && model.ShownInExtraCategories.Any(id => Equals(id.ExtraCategoryId, localCategory.Id)));
                    // Turning a toggle on rebuilds the whole entry array from the distinct ids,
                    // with Order -1 on every entry. For example [A with Order 3] plus B becomes [A
                    // -1, B -1], so earlier orders are lost. Turning it off drops entries with
                    // that id and does nothing when the array is null.
                    fields.Add(new ToggleButtonFieldViewModel(group.Title + " - " + localCategory.Title, isSet, value => {
                        if (value) {
                            if (model.ShownInExtraCategories == null) {
                                model.ShownInExtraCategories = new [] { new OptionsExtraItemOrder() { ExtraCategoryId = localCategory.Id, Order = -1 } };
                            } else {
                                var list = new List<string>(model.ShownInExtraCategories.Select(c => c.ExtraCategoryId));
                                list.Add(localCategory.Id);
                                model.ShownInExtraCategories = list.Distinct().Select(c => new OptionsExtraItemOrder() { ExtraCategoryId = c, Order = -1 }).ToArray();
                            }
                        } else {
                            if (model.ShownInExtraCategories != null) {
                                model.ShownInExtraCategories = model.ShownInExtraCategories.Where(id => id.ExtraCategoryId != localCategory.Id).Distinct().ToArray();
                            }
                        }
                    }) { IsEnabled = IsEnabled });
                }
            }
            return fields.ToArray();
        }

        /// <summary>
        /// Only collections whose RestrictServiceLevels equals the tax-item flag are offered. A tax
        /// item therefore sees only restricted collections, and any other item sees only
        /// unrestricted ones.
        /// </summary>
        ToggleButtonFieldViewModel[] BuildBundledServiceLevelsFields(OptionsExtraItem model)
        {
            if (Options.ServiceLevelsCollections == null) {
                return new ToggleButtonFieldViewModel[0];
            }

            var fields = new List<ToggleButtonFieldViewModel>();
            foreach (var group in Options.ServiceLevelsCollections.Where(c => c.RestrictServiceLevels == _isYourTaxItem)) {
                foreach (var localServiceLevel in group.ServiceLevels) {
					var isSet = (model.BundledInServiceLevelIds != null && model.BundledInServiceLevelIds.Any(id => Equals(id, localServiceLevel.Id)));
                    // The label is the collection name, " - " and the service-level name. The
                    // toggle starts on when the id is already in BundledInServiceLevelIds.
                    fields.Add(new ToggleButtonFieldViewModel(group.Name + " - " + localServiceLevel.Name, isSet,
                        value => {
                            // Distinct keeps the ids unique. Starting from [a], switching on a
                            // leaves [a], switching on b gives [a, b], and then switching off a
                            // gives [b]. A null array starts a new one-element array on the first
                            // switch-on.
                            if (value) {
                                if (model.BundledInServiceLevelIds == null)
                                    model.BundledInServiceLevelIds = new [] { localServiceLevel.Id };
                                else {
                                    var list = new List<string>(model.BundledInServiceLevelIds);
                                    list.Add(localServiceLevel.Id);
                                    model.BundledInServiceLevelIds = list.Distinct().ToArray();
                                }
                            } else {
                                if (model.BundledInServiceLevelIds != null) {
                                    model.BundledInServiceLevelIds = model.BundledInServiceLevelIds.Where(id => id != localServiceLevel.Id).Distinct().ToArray();
                                }
                            }
                        }
                    ) { IsEnabled = IsEnabled });
                }
            }
            return fields.ToArray();
        }
    }
}
