/*
 * Turns one Options object into an ordered array of OptionsPageViewModel pages, each a titled list
 * of field view models. BuildPages is the entry point: it always builds the general page and the
 * price list print page, and adds other pages according to the allow flags,
 * quoteNotDivisionOptions and canEditCompanyOptions. Most field view models get a setter lambda
 * over the same options instance, so edits write straight back into it. The print and division
 * pages pass their work to the IModifyOptionsModeController, and ShowPrintOverlay runs print
 * delegates on a worker thread and shows the result in a popup. PreparePersistChanges stands apart
 * and replaces null child arrays in the options with empty ones.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using App.JalvaVan.Common.ModifyOptionsMode;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using Lib.OSX;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.OSX.Area.Options.FieldViews;
using MonoMac.AppKit;

namespace App.JalvaVan.OSX.Area.Options
{
	/// <summary>
	/// Holds no state of its own; every method works only on its arguments, so pages can be rebuilt
	/// from the same options object at any time.
	/// </summary>
	public static class OptionsPageFactory
	{
		/// <summary>
		/// Page order is fixed. The general page comes first. With allowYourBusiness it is followed
		/// by service levels, trading entities, business types, turnover ranges, audit risk types,
		/// accounting systems and one page per qualifying extra group. Then come the tax page, the
		/// mortgage page, price lists, the workings and proposal pages, and last the three division
		/// pages. With only quoteNotDivisionOptions set, the result is four pages: general, price
		/// lists, workings, proposal. allowPMI and the two total accounting ints are codes matched
		/// against restriction lists, not flags.
		/// </summary>
		public static OptionsPageViewModel[] BuildPages (Common.Externals.Options options, bool editable, bool quoteNotDivisionOptions, bool canEditCompanyOptions, 
			bool allowYourBusiness, bool allowYourTax, bool allowMRT, bool allowSpecialProject, int allowPMI, int allowTotalAccountingSolutionServiceLevel, 
			int allowTotalAccountingSolutionExtraGroup, IModifyOptionsModeController controller)
		{
			DebugUtils.WriteLine ("BUILD PAGES AFOPTIONS"); 
			// Null options yield null rather than an empty array, so callers must check the result
			// before using it.
			if (options == null) {
				return null;
			}

			var pages = new List<OptionsPageViewModel> ();
			var generalPage = BuildGeneralPage (options, editable, canEditCompanyOptions, allowYourBusiness, allowSpecialProject, controller);
			pages.Add (generalPage);

			if (allowYourBusiness) {
				// The service levels page is filtered by allowTotalAccountingSolutionServiceLevel.
				// The extras pages below use allowPMI and allowTotalAccountingSolutionExtraGroup
				// instead.
				var serviceLevelsPage = BuildServiceLevels (options, editable, canEditCompanyOptions, allowYourBusiness, allowPMI, allowTotalAccountingSolutionServiceLevel, controller);
				var tradingEntitiesPage = BuildTradingEntitiesPage (options, editable, canEditCompanyOptions, controller);
				var businessTypePage = BuildBusinessTypePage (options, editable, canEditCompanyOptions, controller);
				var turnoverRangesPage = BuildTurnoverRangesPage (options, editable, canEditCompanyOptions, controller);
				var auditRiskTypesPage = BuildAuditRiskTypesPage (options, editable, canEditCompanyOptions, controller);
				var accountingSystemsPage = BuildAccountingSystems (options, editable, canEditCompanyOptions, controller);
				pages.AddRange (new [] { serviceLevelsPage, tradingEntitiesPage, businessTypePage, turnoverRangesPage, auditRiskTypesPage, accountingSystemsPage });

				var categoryExtrasPages = BuildCategoryExtrasPages (options, editable, canEditCompanyOptions, allowYourBusiness, allowYourTax, allowPMI, allowTotalAccountingSolutionExtraGroup, controller);
				pages.AddRange (categoryExtrasPages);
			}

			// The tax page does not depend on allowYourBusiness, but that flag decides whether the
			// page gets an Add header button.
			if (allowYourTax) {
				var yourTaxPage = BuildYourTaxPage (options, editable, allowYourBusiness, controller);
				pages.Add (yourTaxPage);
			}
				
			if (allowMRT) {
				var mortgageReferencePage = BuildMortgateReferencePage (options, editable, canEditCompanyOptions, controller);
				pages.Add (mortgageReferencePage);
			}

			var printPriceListPage = BuildPrintPriceListPage (options, controller);
			pages.Add (printPriceListPage);

			if (quoteNotDivisionOptions) {
				var printWorkingsPage = BuildPrintWorkingsPage (options, controller);
				pages.Add (printWorkingsPage);

				var printProposalPage = BuildPrintProposalPage (options, controller);
				pages.Add (printProposalPage);
			}

			if (canEditCompanyOptions) {
				// The controller's three methods are bound here as delegates, so controller must
				// be non-null when canEditCompanyOptions is set. The actions run only when the
				// user confirms on the matching page.
				var divisionButtons = CreateDivisionButtons (controller.CopyCompanyOptionsToDivision, controller.CopyDivisionToCompany, controller.ResetCompanyOptionsToDefault);
				pages.AddRange (divisionButtons);
			}

			return pages.ToArray ();
		}

		/// <summary>
		/// Builds one flat field list in display order: label, investment months, sales tax toggle
		/// and rate, optional business fields, payment type, optional special project template, the
		/// two payment templates, then the bank blocks. The page is returned with the label
		/// "General Options".
		/// </summary>
		static OptionsPageViewModel BuildGeneralPage (Common.Externals.Options options, 
			bool editable, bool canEditCompanyOptions, bool allowYourBusiness, bool allowSpecialProject, 
			IModifyOptionsModeController controller)
		{
			var popl = new List<PopupListItem> ();
			// Offers 2 to 12 months inclusive, which is eleven items. The selection callback casts
			// Value back to int before storing it.
			for (var i = 2; i <= 12; i++) {
				popl.Add (new PopupListItem { Value = i });
			}

			// The label drops one leading '+' from the sales tax suffix, so a suffix "+X" gives
			// "Current X Rate" and "X" gives the same.
			var text = "Current ";
			if (options.GetSalesTaxSuffix.StartsWith ("+"))
				text += options.GetSalesTaxSuffix.Substring (1);
			else
				text += options.GetSalesTaxSuffix;
			text += " Rate";
			var investmentMonthField = new PopupSelectionFieldViewModel ("Investment Months", popl.ToArray (), options.GeneralInvestmentPeriodMonths,
				                           item => {
				options.GeneralInvestmentPeriodMonths = (int)item.Value;
			});
			// The percentage is formatted once into a string, for example 20 becomes "20 %", and
			// is shown without a setter.
			var salesTaxRate = new ReadOnlyFieldViewModel (text, options.GetSalesTaxPercentage + " %");
			var isSalesTaxRegistered = new ToggleButtonFieldViewModel ("Sales Tax Registered", options.GeneralSalesTaxRegistered, value => {
				options.GeneralSalesTaxRegistered = value;
			});

			List<OptFieldViewModel> fields;
			fields = new List<OptFieldViewModel> {
				new CategoryLabelFieldViewModel ("General Options"),
				investmentMonthField,
				isSalesTaxRegistered,
				salesTaxRate
			};

			// These four fields appear only with allowYourBusiness. They are appended after the
			// sales tax rate and before the payment type.
			if (allowYourBusiness) {
				var displayCalculateBtn = new ToggleButtonFieldViewModel ("Display Calculate Button", options.GeneralDisplayCalculateButton, value => {
					options.GeneralDisplayCalculateButton = value;
				});
				// The callback converts the input with Convert.ToInt32, stores it and returns the
				// converted int. ConvertUtils.CanConvertToInt is passed as the validator, and
				// false with int.MaxValue as the last two arguments, as for the unlimited bank
				// text fields.
				var rate = new TextEditFieldViewModel ("Monthly Payment Charge %", options.GeneralMonthlyPaymentChargeRate, p => {
					var value = Convert.ToInt32 (p);
					options.GeneralMonthlyPaymentChargeRate = value;
					return value;
				}, ConvertUtils.CanConvertToInt, false, int.MaxValue);
				var DisplayPayMethodOption = new ToggleButtonFieldViewModel ("Display Pay Method Options", options.GeneralDisplayPayMethodOption, value => {
					options.GeneralDisplayPayMethodOption = value;
				});
				var allowRightSwipe = new ToggleButtonFieldViewModel ("Allow Right Summary Menu", options.GeneralAllowRightSwipe, value => {
					options.GeneralAllowRightSwipe = value;
				});
				// This toggle alone among the business fields is locked when company options can't
				// be edited. The !editable loop at the end can only lock it further, never enable
				// it again.
				allowRightSwipe.IsEnabled = canEditCompanyOptions;

				fields.AddRange (new OptFieldViewModel[] {
					displayCalculateBtn,
					DisplayPayMethodOption,
					allowRightSwipe,
					rate
				});
			}

			// The single bool GeneralPaymentTypeStandingOrderNotDirectDebit backs both labels of
			// this two-way toggle.
			OptFieldViewModel stype = new ToggleOptionsFieldViewModel ("Payment Type", "Standing Order", "Direct Debit", options.GeneralPaymentTypeStandingOrderNotDirectDebit, value => {
				options.GeneralPaymentTypeStandingOrderNotDirectDebit = value;
			});

			fields.Add (stype);

			if (allowSpecialProject) {
				var specialProjectFPATemplateDocument = new DocumentPickerFieldViewModel ("Special Project FPA Template", options.GeneralSpecialProjectFPATemplateDocumentId, true, value => {
					options.GeneralSpecialProjectFPATemplateDocumentId = value;
				});
				fields.Add (specialProjectFPATemplateDocument);
			}

			var ddTemplateDocument = new DocumentPickerFieldViewModel ("Direct Debit Template", options.GeneralDirectDebitTemplateDocumentId, true, value => {
				options.GeneralDirectDebitTemplateDocumentId = value;
			});

			var soTemplateDocument = new DocumentPickerFieldViewModel ("Standing Order Template", options.GeneralStandingOrderTemplateDocumentId, true, value => {
				options.GeneralStandingOrderTemplateDocumentId = value;
			});

			fields.AddRange (new OptFieldViewModel[] {
				ddTemplateDocument,
				soTemplateDocument
			});

			OptFieldViewModel bankName, branchAddress, accountName, sortCode, accountNumber;
			// The five bank fields are built either as editable text with setters or as read-only
			// labels. Either way they share one set of variables, so a single AddRange below adds
			// them. The sales tax toggle follows the same permission.
			if (canEditCompanyOptions) {
				isSalesTaxRegistered.IsEnabled = true;

				// Each bank setter casts the value to string, stores it and returns it unchanged.
				bankName = new TextEditFieldViewModel ("Name of Bank", options.GeneralBankName, value => {
					var obankName = (string)value;
					options.GeneralBankName = obankName;
					return value;
				}, null, false, int.MaxValue);
				branchAddress = new TextEditFieldViewModel ("Address of Branch", options.GeneralBankAddress, value => {
					var obranchAddress = (string)value;
					options.GeneralBankAddress = obranchAddress;
					return value;
				}, null, false, int.MaxValue);
				accountName = new TextEditFieldViewModel ("Account Name", options.GeneralBankAccountName, value => {
					var oaccountName = (string)value;
					options.GeneralBankAccountName = oaccountName;
					return value;
				}, null, false, int.MaxValue);
				// Sort code and account number use the integer validator with true and limits of 6
				// and 8, where the free text fields pass false and int.MaxValue. The value is
				// stored as text, so a string with leading zeros keeps them.
				sortCode = new TextEditFieldViewModel ("Sort Code", options.GeneralBankSortCode, value => {
					var osortCode = (string)value;
					options.GeneralBankSortCode = osortCode;
					return value;
				}, ConvertUtils.CanConvertToInt, true, 6);
				accountNumber = new TextEditFieldViewModel ("Account Number", options.GeneralBankAccountNumber, value => {
					var oaccountNumber = (string)value;
					options.GeneralBankAccountNumber = oaccountNumber;
					return value;
				}, ConvertUtils.CanConvertToInt, true, 8);
			} else {
				isSalesTaxRegistered.IsEnabled = false;

				bankName = new ReadOnlyFieldViewModel ("Name of Bank", options.GeneralBankName);
				branchAddress = new ReadOnlyFieldViewModel ("Address of Branch", options.GeneralBankAddress);
				accountName = new ReadOnlyFieldViewModel ("Account Name", options.GeneralBankAccountName);
				sortCode = new ReadOnlyFieldViewModel ("Sort Code", options.GeneralBankSortCode);
				accountNumber = new ReadOnlyFieldViewModel ("Account Number", options.GeneralBankAccountNumber);
			}

			fields.AddRange (new OptFieldViewModel[] {
				new CategoryLabelFieldViewModel ("Bank Details"),
				bankName,
				branchAddress,
				new CategoryLabelFieldViewModel ("Bank Account Details"),
				accountName,
				sortCode,
				accountNumber
			});
			// When the page is not editable, every field built above is disabled and marked
			// read-only, labels and read-only bank fields included. When it is editable, the
			// per-field settings made above stay as they were.
			if ((!editable)) {
				foreach (var f in fields) {
					f.IsEnabled = editable; 
					f.IsReadOnly = !editable;
				}
			}

			return new OptionsPageViewModel ("General Options", fields.ToArray ());
		}

		/// <summary>
		/// Keeps only collections that are not RestrictServiceLevels and whose
		/// FeatureCodeRestrictions are null, empty, or contain
		/// allowTotalAccountingSolutionServiceLevel. For example, restrictions {3, 5} pass only
		/// when that code is 3 or 5. Restricted collections appear on the tax page instead.
		/// ServiceLevelsCollections must be non-null, because Where is called on it directly.
		/// </summary>
		static OptionsPageViewModel BuildServiceLevels (Common.Externals.Options options, bool editable, bool canEditCompanyOptions,
			bool allowYourBusiness, int allowPMI, int allowTotalAccountingSolutionServiceLevel, IModifyOptionsModeController controller)
		{
			var sCollctions = options.ServiceLevelsCollections
				.Where (c => !c.RestrictServiceLevels && 
					(c.FeatureCodeRestrictions == null || 
						!c.FeatureCodeRestrictions.Any () || 
						c.FeatureCodeRestrictions.Contains (allowTotalAccountingSolutionServiceLevel)));


			// The filtered sequence is passed on as a deferred LINQ query, not a materialized
			// array.
			var serviceLevels = new ServiceLevelsManagerViewModel (sCollctions, editable);
			var serviceLevelsChooseLevel = new ServiceLevelsChooseLevelFieldViewModel (serviceLevels);

			// The choose field, this edit field and the page's Add header button are all built
			// over the same manager. The button calls this edit field's AddNew and gets editable
			// as its third argument.
			var serviceLevelsEditLevel = new ServiceLevelsEditLevelFieldViewModel (serviceLevels, allowYourBusiness);
			return new OptionsPageViewModel ("Service Levels", new OptFieldViewModel[]
			{
				new CategoryLabelFieldViewModel ("Service Levels"),
				serviceLevelsChooseLevel,
				serviceLevelsEditLevel
			}) { HeaderButtons = new[] { new HeaderButtonViewModel (ButtonTypeEnum.Add, serviceLevelsEditLevel.AddNew, editable) } };
		}

		/// <summary>
		/// Only the trading entities collection is handed to this field, while the other list pages
		/// below receive the whole options object.
		/// </summary>
		static OptionsPageViewModel BuildTradingEntitiesPage (Common.Externals.Options options, bool editable, bool canEditCompanyOptions, IModifyOptionsModeController controller)
		{
			var fieldViewModel = new TradingEntitiesFieldViewModel (options.TradingEntities, editable);


			return new OptionsPageViewModel ("Trading Entities", new OptFieldViewModel[]
			{
				new CategoryLabelFieldViewModel ("Trading Entities"),
				fieldViewModel
			});
		}

		/// <summary>
		/// Same shape as the turnover, audit risk and accounting system pages: a label, one field
		/// view model given the options and editable, and an Add header button bound to that
		/// field's AddNew.
		/// </summary>
		static OptionsPageViewModel BuildBusinessTypePage (Common.Externals.Options options, bool editable, bool canEditCompanyOptions, IModifyOptionsModeController controller)
		{
			var businessTypesFieldViewModel = new BusinessTypesFieldViewModel (options, editable);
			return new OptionsPageViewModel ("Business Types", new OptFieldViewModel[]
			{
				new CategoryLabelFieldViewModel ("Business Types"),
				businessTypesFieldViewModel
			}) { HeaderButtons = new[] { new HeaderButtonViewModel (ButtonTypeEnum.Add, businessTypesFieldViewModel.AddNew, editable) } };
		}

		static OptionsPageViewModel BuildTurnoverRangesPage (Common.Externals.Options options, bool editable, bool canEditCompanyOptions, IModifyOptionsModeController controller)
		{
			var fieldViewModel = new TurnoverRangesFieldViewModel (options, editable);


			return new OptionsPageViewModel ("Turnover Ranges", new OptFieldViewModel[]
			{
				new CategoryLabelFieldViewModel ("Turnover Ranges"),
				fieldViewModel
			}) { HeaderButtons = new[] { new HeaderButtonViewModel (ButtonTypeEnum.Add, fieldViewModel.AddNew, editable) } };
		}

		static OptionsPageViewModel BuildAuditRiskTypesPage (Common.Externals.Options options, bool editable, bool canEditCompanyOptions, IModifyOptionsModeController controller)
		{
			var fieldViewModel = new AuditRiskTypesFieldViewModel (options, editable);
			return new OptionsPageViewModel ("Audit Risk Types", new OptFieldViewModel[]
			{
				new CategoryLabelFieldViewModel ("Audit Risk Types"),
				fieldViewModel
			}) { HeaderButtons = new[] { new HeaderButtonViewModel (ButtonTypeEnum.Add, fieldViewModel.AddNew, editable) } };
		}

		/// <summary>
		/// AddNew is wrapped in a lambda here instead of passed as a method group; either way it
		/// runs on the same field view model when the button is pressed.
		/// </summary>
		static OptionsPageViewModel BuildAccountingSystems (Common.Externals.Options options, bool editable, bool canEditCompanyOptions, IModifyOptionsModeController controller)
		{
			var fieldViewModel = new AccountingSystemsFieldViewModel (options, editable);
			return new OptionsPageViewModel ("Accounting Systems", new OptFieldViewModel[]
			{
				new CategoryLabelFieldViewModel ("Accounting Systems"),
				fieldViewModel
			}) { HeaderButtons = new[] { new HeaderButtonViewModel (ButtonTypeEnum.Add, () => { fieldViewModel.AddNew ();}, editable) } };
		}

		/// <summary>
		/// Returns an empty array when ExtraGroups is null or empty, which adds no pages. A group
		/// qualifies when RestrictCategories is false and its restrictions are null, empty, or
		/// contain allowPMI or allowTotalAccountingSolutionExtraGroup. For example, restrictions
		/// {7} pass when allowPMI is 7, whatever the other code is. Each qualifying group becomes
		/// its own page titled with g.Title.
		/// </summary>
		static OptionsPageViewModel[] BuildCategoryExtrasPages (Common.Externals.Options options, bool editable, bool canEditCompanyOptions, 
			bool allowYourBusiness, bool allowYourTax, int allowPMI, int allowTotalAccountingSolutionExtraGroup, IModifyOptionsModeController controller)
		{
			if (options.ExtraGroups == null || options.ExtraGroups.Length == 0)
				return new OptionsPageViewModel[0];

			var groups = options.ExtraGroups
				.Where (g => !g.RestrictCategories && 
					(g.FeatureCodeRestrictions == null || 
						!g.FeatureCodeRestrictions.Any () ||
							g.FeatureCodeRestrictions.Contains (allowPMI) ||
							g.FeatureCodeRestrictions.Contains (allowTotalAccountingSolutionExtraGroup)));
			var list = new List<OptionsPageViewModel> ();
			foreach (var g in groups) {
				// False as the fourth argument separates these pages from the restricted groups
				// the tax page shows inline, which pass true with the same other arguments.
				list.Add (new OptionsPageViewModel (g.Title, new OptFieldViewModel[] {
						new CategoryLabelFieldViewModel (g.Title),
						new CategoryManagementFieldViewModel (g, controller, options, false, allowYourBusiness, editable)
					}));
			}

			return list.ToArray ();
		}

		/// <summary>
		/// Creates the page with null fields first so the header button can be set conditionally,
		/// then assigns Fields at the end. The page collects the restricted counterparts of other
		/// pages: service level collections with RestrictServiceLevels and extra groups with
		/// RestrictCategories.
		/// </summary>
		static OptionsPageViewModel BuildYourTaxPage (Common.Externals.Options options, bool editable, bool allowYourBusiness, IModifyOptionsModeController controller)
		{
			var page = new OptionsPageViewModel ("Your Tax", null);

			// The document and date pickers are locked through IsEnabled, while the percentage
			// fields use IsReadOnly, so both kinds follow editable.
			var fpaTemplateDocument = new DocumentPickerFieldViewModel ("Your Tax FPA Template", options.YourTaxFPATemplateDocumentId, true, 
				value => {
				options.YourTaxFPATemplateDocumentId = value;
			}) { IsEnabled = editable };

			// The setter casts the incoming value to int before storing it in
			// YourTaxDiscountPercentage.
			var discount = new PercentageFieldViewModel ("Discount Percentage", options.YourTaxDiscountPercentage, 
				value => {
				options.YourTaxDiscountPercentage = (int)value;
			}) { IsReadOnly = !editable };
			var bringInDate = new DateOptionFieldViewModel ("Discount Bring In Date", options.YourTaxDiscountBringInDate, 
				value => {
				options.YourTaxDiscountBringInDate = value;
			}) { IsEnabled = editable };
			var discountFee = new PercentageFieldViewModel ("Discount % Of Fee Paid Upfront", options.YourTaxDiscountPercentageOfFeePaidUpfront, 
				value => {
				options.YourTaxDiscountPercentageOfFeePaidUpfront = (int)value;
			}) { IsReadOnly = !editable };

			// Takes exactly the collections BuildServiceLevels leaves out. Only an edit field is
			// built over them here, with no choose field.
			var sCollections = options.ServiceLevelsCollections.Where (c => c.RestrictServiceLevels);
			var serviceLevels = new ServiceLevelsManagerViewModel (sCollections, editable);
			var serviceLevelsEditLevel = new ServiceLevelsEditLevelFieldViewModel (serviceLevels, allowYourBusiness);

			// Without allowYourBusiness the edit field is still listed, but the page has no Add
			// button.
			if (allowYourBusiness)
				page.HeaderButtons = new[] { new HeaderButtonViewModel (ButtonTypeEnum.Add, serviceLevelsEditLevel.AddNew, editable) };

			var fields = new List<OptFieldViewModel> ();
			fields.AddRange (new OptFieldViewModel[] {
				new CategoryLabelFieldViewModel ("Your Tax"),
				fpaTemplateDocument,
				discount,
				bringInDate,
				discountFee,
				serviceLevelsEditLevel
			});

			// ExtraGroups is checked for null here, as in BuildCategoryExtrasPages, so a missing
			// array adds no groups to this page.
			if (options.ExtraGroups != null) {
				// Only RestrictCategories groups are taken, and each becomes an inline field on
				// this page rather than a separate page.
				var gGoups = options.ExtraGroups.Where (g => g.RestrictCategories);
				foreach (var g in gGoups) {
					if (g.RestrictCategories)
						fields.Add (new CategoryManagementFieldViewModel (g, controller, options, true, allowYourBusiness, editable));
				}
			}
			// Fields is assigned last, after every conditional field has been appended.
			page.Fields = fields.ToArray ();

			return page;
		}

		/// <summary>
		/// A flat page of seven values, each written straight into the matching MortgageReference
		/// property. The template picker is locked with IsEnabled and the numeric fields with
		/// IsReadOnly when editable is false.
		/// </summary>
		static OptionsPageViewModel BuildMortgateReferencePage (Common.Externals.Options options, bool editable, bool canEditCompanyOptions, IModifyOptionsModeController controller)
		{
			var fpaTemplateDocument = new DocumentPickerFieldViewModel ("Mortgage Reference Template", options.MortgageReferenceFPATemplateDocumentId, true, 
				value => {
				options.MortgageReferenceFPATemplateDocumentId = value;
			}) { IsEnabled = editable };
			var priceLTV = new DoubleFieldViewModel ("Price As a Percentage Of Loan", options.MortgageReferencePriceAsPercentageOfLoan, 
				value => {
				options.MortgageReferencePriceAsPercentageOfLoan = value;
			}) { IsReadOnly = !editable };
			var minimumFee = new DoubleFieldViewModel ("Minimum Fee", options.MortgageReferenceMinimumFee, 
				value => {
				options.MortgageReferenceMinimumFee = value;
			}) { IsReadOnly = !editable };
			var maximumFee = new DoubleFieldViewModel ("Maximum Fee", options.MortgageReferenceMaximumFee, 
				value => {
				options.MortgageReferenceMaximumFee = value;
			}) { IsReadOnly = !editable };
			var standardServiceDiscount = new PercentageFieldViewModel ("Standard Service Discount", options.MortgageReferenceStandardServiceDiscount, 
				value => {
				options.MortgageReferenceStandardServiceDiscount = value;
			}) { IsReadOnly = !editable };
			var ltvThreshold = new PercentageFieldViewModel ("Loan To Value Adjustment Threshold", options.MortgageReferenceLtvAdjustmentThreshold, 
				value => {
				options.MortgageReferenceLtvAdjustmentThreshold = value;
			}) { IsReadOnly = !editable };
			var ltvAdjustment = new PercentageFieldViewModel ("Loan To Value Adjustment", options.MortgageReferenceLtvAdjustment, 
				value => {
				options.MortgageReferenceLtvAdjustment = value;
			}) { IsReadOnly = !editable };

			return new OptionsPageViewModel ("Mortgage Reference",
				new OptFieldViewModel[] {
					new CategoryLabelFieldViewModel ("Mortgage Reference"),
					fpaTemplateDocument,
					priceLTV,
					minimumFee,
					maximumFee,
					standardServiceDiscount,
					ltvThreshold,
					ltvAdjustment
				});
		}

		/// <summary>
		/// The page holds one confirm field. Confirming opens the print overlay, which calls
		/// PrintPriceLists on a worker thread and packs the returned pdf path and the out error
		/// into a Tuple.
		/// </summary>
		static OptionsPageViewModel BuildPrintPriceListPage (Common.Externals.Options options, IModifyOptionsModeController controller)
		{
			return new OptionsPageViewModel ("Print Price Lists",
				new OptFieldViewModel[] {
					new ConfirmActionFieldViewModel ("Please click below to print the price lists: ", () => 
						ShowPrintOverlay("Print Price Lists", () => {
						// The out argument overwrites this default, so error holds whatever the
						// controller assigned.
						var error = default (string);
						var pdf = controller.PrintPriceLists(out error);
						return new Tuple<string, string> (pdf, error);
					}))
				});
		}

		/// <summary>
		/// Built only when quoteNotDivisionOptions is set. It follows the price list pattern but
		/// calls PrintWorkings.
		/// </summary>
		static OptionsPageViewModel BuildPrintWorkingsPage (Common.Externals.Options options, IModifyOptionsModeController controller)
		{
			return new OptionsPageViewModel ("Print Workings",
				new OptFieldViewModel[] {
					new ConfirmActionFieldViewModel ("Please click below to print the workings: ", 
						() => ShowPrintOverlay("Print Workings", () => {
							var error = default (string);
							var pdf = controller.PrintWorkings(out error);
							return new Tuple<string, string>(pdf, error);
						}))
				});
		}

		/// <summary>
		/// Also limited to quoteNotDivisionOptions; it calls PrintProposal through the same
		/// overlay.
		/// </summary>
		static OptionsPageViewModel BuildPrintProposalPage (Common.Externals.Options options, IModifyOptionsModeController controller)
		{
			return new OptionsPageViewModel ("Print Proposal",
				new OptFieldViewModel[] {
					new ConfirmActionFieldViewModel ("Please click below to print the proposal: ",
						() => ShowPrintOverlay("Print Proposal", () => {
							var error = default (string);
							var pdf = controller.PrintProposal(out error);
							return new Tuple<string, string>(pdf, error);
						}))
				});
		}

		/// <summary>
		/// Each action becomes its own page with one confirm field, so confirmation happens on that
		/// page. The pages are returned in the order copy to division, copy to company, reset.
		/// </summary>
		static OptionsPageViewModel[] CreateDivisionButtons (Action copyCompanyOptionsToDivisionAction, Action copyDivisionToCompanyAction, Action resetCompanyOptionsToDefaultAction)
		{
			var buttons = new List<OptionsPageViewModel> ();

			buttons.Add (new OptionsPageViewModel ("Copy Company Options To Division", new[] {
				new ConfirmActionFieldViewModel ("Please confirm that you want to copy company options to division: ", copyCompanyOptionsToDivisionAction)
			}));

			buttons.Add (new OptionsPageViewModel ("Copy Division Options To Company", new[] {
				new ConfirmActionFieldViewModel ("Please confirm that you want to copy division options to company: ", copyDivisionToCompanyAction)
			}));

			buttons.Add (new OptionsPageViewModel ("Reset Company Options To Default", new[] {
				new ConfirmActionFieldViewModel ("Please confirm that you want to reset company options to default: ", resetCompanyOptionsToDefaultAction)
			}));

			return buttons.ToArray ();
		}

		/// <summary>
		/// An async void method, so callers get control back at the first await and cannot await
		/// it. With no key window it returns without showing anything. Otherwise it shows the popup
		/// at once, runs loadFile on the thread pool, waits a further 200 ms, then fills the popup
		/// with the path and error text.
		/// </summary>
		static async void ShowPrintOverlay (string title, Func<Tuple<string, string>> loadFile)
		{
			var mainWindow = NSApplication.SharedApplication.KeyWindow;
			if (mainWindow == null) {
				return;
			}

			var view = new PrintFilePopupView ();
			view.SetTitle (title);
			view.Show (mainWindow);
		
			var pdfPath = (string) null;
			var errorText = (string) null;
			try { 
				   // Task.Run keeps loadFile and its controller print call off the calling thread
				   // while the popup is already visible.
				   var t = await Task.Run (loadFile); 
				   // Adds a fixed 200 ms after generation finishes, however quickly loadFile
				   // returned.
				   await Task.Delay(200);
				   // The controller's print methods return the pdf path and give the error text
				   // through their out parameter, so Item1 is the pdf path and Item2 the error.
				   pdfPath = t.Item1; 
				   errorText = t.Item2;
			} catch (Exception) {
				// Any failure in generation leaves pdfPath null and shows the generic error text
				// instead of the controller's.
				errorText = Resources.Strings.TITLE_PDF_GENERATE_ERROR;
			}
			// The popup may have been closed while the file was generated; Setup is skipped when
			// IsShowwing reports false.
			if(view.IsShowwing ())
				view.Setup (pdfPath, errorText);
		}

		/// <summary>
		/// Changes options in place and returns nothing. It replaces null arrays with empty ones in
		/// the accounting systems and in the extra group, category and item tree, and leaves
		/// non-null arrays, even empty ones, as they are. A null AccountingSystems or ExtraGroups
		/// skips that branch entirely.
		/// </summary>
		public static void PreparePersistChanges (Common.Externals.Options options)
		{
			if (options.AccountingSystems != null) {
				foreach (var a in options.AccountingSystems) {
					if (a.AccountingDescriptions == null)
						a.AccountingDescriptions = new OptionsAccountingDescription[0];
				}
			}

			if (options.ExtraGroups != null) {
				foreach (var extraGroup in options.ExtraGroups) {
					// A group with null or empty Categories has nothing to fill, and the same
					// holds for a category with null or empty Items below.
					if (extraGroup.Categories == null || extraGroup.Categories.Length == 0)
						continue;
					foreach (var category in extraGroup.Categories) {
						if (category.Items == null || category.Items.Length == 0)
							continue;
						// Each item's three tables are checked separately, so an item with only
						// one null table has just that one replaced by an empty array.
						foreach (var item in category.Items) {
							if (item.MonthlyPayrollTableItems == null)
								item.MonthlyPayrollTableItems = new LookupTableItem[0];
							if (item.LookupTableItems == null)
								item.LookupTableItems = new LookupTableItem[0];
							if (item.WeeklyPayrollTableItems == null)
								item.WeeklyPayrollTableItems = new LookupTableItem[0];
						}
					}
				}
			}
		}
	}
}
