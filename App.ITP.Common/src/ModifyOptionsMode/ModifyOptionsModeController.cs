/*
 * Runs an options screen in one of two modes, chosen by the constructor that is used: editing
 * division settings, where only the division settings page is held, or editing one illustration,
 * where the illustration page, client page and tax calculator are held. Execute builds the first
 * menu tree through UpdateProvider. When UpdateProvider is called with an edited tree, it
 * validates the tree, copies its values into the shared Options and HMRCOptions objects, persists
 * them through Save and rebuilds the tree. In illustration mode the menu offers PDF reports and
 * workings built from cached templates. In division mode it offers restore and copy actions that
 * report Reload through the completion callback.
 */
using AF.Common;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.ProposalMode;
using App.ITP.Common.TaxCalculations;
using Lib.Common.Externals;
using Lib.Common.OptionsTool;
using Lib.Common.Pages;
using Lib.Common.PDF;
using ALib = AF.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ITPGlobalInfoPage = App.ITP.Common.Pages.ITPGlobalInfoPage;
using ITPIllustrationPage = App.ITP.Common.Pages.ITPIllustrationPage;
using Lib.Common.OptionsTool.Items;

namespace App.ITP.Common.ModifyOptionsMode
{
    /// <summary>
    /// Which of _illustrationPage and _itpDivisionSettingsPage is non-null decides the mode
    /// everywhere below. The first constructor leaves the illustration page null, and the second
    /// leaves the division settings page null.
    /// </summary>
    internal class ModifyOptionsModeController : CalculateTaxModeController<IModifyOptionsModeUserInterface>, IModifyOptionsModeController
    {
        /// <summary>
        /// Passed to the completion callback: Back when the user leaves through ShowPrevious, and
        /// Reload after a restore or copy has rewritten stored settings pages.
        /// </summary>
        public enum ChangeModeResult
        {
            Back,
            Reload
        }

        private readonly CountryInfoPage _countryInfoPage;
        private readonly CompanySettingsPage _companySettingsPage;
        /// <summary>
        /// Set only by the division settings constructor. It is null in illustration mode.
        /// </summary>
        private readonly ITPDivisionSettingsPage _itpDivisionSettingsPage;
        /// <summary>
        /// Set only by the illustration constructor. It is null in division mode, which is what
        /// HmrcOptionsEnabled and the menu layout test.
        /// </summary>
        private readonly ITPIllustrationPage _illustrationPage;
        /// <summary>
        /// Tax year data of the illustration, used by every report builder. It is never assigned in
        /// division mode, so it stays null there.
        /// </summary>
        private readonly HMRCYear _hmrc;
        /// <summary>
        /// Holds the editable HMRC rows shown under the HMRC menu item. Save reads the resulting
        /// year back from it.
        /// </summary>
        private readonly HMRCOptions _hmrcOptions;
        /// <summary>
        /// Called once an action finishes, so the owner can go back or reload the screen.
        /// </summary>
        private readonly Action<ChangeModeResult> _complete;
        private readonly ClientPage _clientPage;
        private readonly string _pelbeVelDomain;
        /// <summary>
        /// The editable option rows shared between the menu tree and Save. UpdateProvider replaces
        /// its lists in place, and Save turns it into an IllustrationOptions.
        /// </summary>
        private readonly Options _options;

        /// <summary>
        /// Division settings mode. The base class gets no tax calculator, because no reports are
        /// built in this mode.
        /// </summary>
        public ModifyOptionsModeController(ALib.IApplication application, ALib.IApplicationInterface aI, CompanySettingsPage companySettingsPage,
            CountryInfoPage countryInfo, ITPDivisionSettingsPage itpDivisionSettingsPage, HMRCPage masterHMRCPage,
            ITPGlobalInfoPage globalInfoPage, string pelbeVelDomain, Action<ChangeModeResult> complete)
            : base(application, aI, null)
        {
            _companySettingsPage = companySettingsPage;
            _countryInfoPage = countryInfo;
            _itpDivisionSettingsPage = itpDivisionSettingsPage;
            // Kept explicitly null so that HmrcOptionsEnabled is false when it is read further
            // down in this constructor.
            _illustrationPage = null;
            _complete = complete;
            _pelbeVelDomain = pelbeVelDomain;
            // Bank details can be edited only in this mode, and input rows are always enabled
            // because there is no read-only illustration here.
            _options = new Options(itpDivisionSettingsPage.IllustrationOptions, companySettingsPage,
                _countryInfoPage.CurrencySymbol, allowEditingOfBankDetails: true, inputRowsEnabled: true);
            // The selected year and the list of years come from the master HMRC page and the
            // global info page, so the tax year row offers every available year.
            var selectedHMRCYear = itpDivisionSettingsPage.GetSelectedHMRCYear(masterHMRCPage, globalInfoPage);
            var hmrcYears = globalInfoPage.GetAvailableYears(masterHMRCPage);
            // HmrcOptionsEnabled is read here once, as a value, so the HMRC rows are disabled in
            // this mode.
            _hmrcOptions = new HMRCOptions(
                selectedHMRCYear,
                hmrcYears,
                _countryInfoPage.CurrencySymbol,
                HmrcOptionsEnabled);
        }

        /// <summary>
        /// Illustration mode. The tax calculator and client page feed the report and workings
        /// builders below.
        /// </summary>
        public ModifyOptionsModeController(ALib.IApplication application, ALib.IApplicationInterface aI, CompanySettingsPage companySettingsPage,
            CountryInfoPage countryInfo, ClientPage clientPage, ITPIllustrationPage illustrationPage, ITaxCalculator taxCalculator,
            string pelbeVelDomain, Action<ChangeModeResult> complete)
            : base(application, aI, taxCalculator)
        {
            _companySettingsPage = companySettingsPage;
            _countryInfoPage = countryInfo;
            _itpDivisionSettingsPage = null;
            _illustrationPage = illustrationPage;
            // _illustrationPage is assigned before this line, so HmrcOptionsEnabled further down
            // sees it and evaluates to the illustration's read-only flag inverted.
            _hmrc = _illustrationPage.HMRC;
            _clientPage = clientPage;
            _complete = complete;
            _pelbeVelDomain = pelbeVelDomain;
            // Bank details are not editable here, and input rows follow the illustration's
            // read-only flag: read-only gives inputRowsEnabled false.
            _options = new Options(_illustrationPage.Options, companySettingsPage,
                _countryInfoPage.CurrencySymbol, allowEditingOfBankDetails: false, inputRowsEnabled: !_illustrationPage.ReadOnly);
            // The year list holds only the illustration's own year, so the tax year row cannot
            // switch to another year.
            _hmrcOptions = new HMRCOptions(
                _hmrc,
                new[] { _hmrc },
                _countryInfoPage.CurrencySymbol,
                HmrcOptionsEnabled);
        }

        /// <summary>
        /// Starts the screen with the menu tree built by UpdateProvider(null). With null input the
        /// update error is always empty, so it is not checked.
        /// </summary>
        public override void Execute()
        {
            var title = "Options";
            // The hint URL ends with an empty documentid parameter and carries the current session
            // token.
            var urlForHints = _pelbeVelDomain + @"/account/logon?token=" + AI.UserSessionToken + "&mode=1&documentid=";
            string updateError;
            UI.Begin(title, _countryInfoPage.CurrencySymbol, urlForHints, UpdateProvider(null, out updateError));
        }

        /// <summary>
        /// Saves the pending edits first, then reports Back to the owner.
        /// </summary>
        public void ShowPrevious()
        {
            SaveAndReturn(ChangeModeResult.Back);
        }

        /// <summary>
        /// Saves, then switches to the first application in the list without calling the completion
        /// callback.
        /// </summary>
        public void ShowDashboard()
        {
            Save();
            AI.ActivateApplication(AI.Applications[0]);
        }

        /// <summary>
        /// True only in illustration mode when the illustration is not read-only. It is read once
        /// at construction time to enable or disable the HMRC rows.
        /// </summary>
        private bool HmrcOptionsEnabled => (_illustrationPage != null && !_illustrationPage.ReadOnly);

        /// <summary>
        /// With null input it only builds the menu tree from the current Options and HMRCOptions.
        /// With an edited tree it first reads values back by fixed item positions of the first
        /// group: 0 HMRC, 1 prices, 2 goodwill, 3 optional extras, 4 templates, 5 bank details.
        /// That order must match the list built further down. Any validation message is returned
        /// through updateError.
        /// </summary>
        public LHSGroup[] UpdateProvider(LHSGroup[] lhsGroups, out string updateError)
        {
            updateError = string.Empty;
            if (lhsGroups != null)
            {
                // A null or empty category array under Optional Extras sets the first message.
                if (((LHSWithRowsMenuItem)lhsGroups[0].Items[3]).Groups == null
                    || ((LHSWithRowsMenuItem)lhsGroups[0].Items[3]).Groups.Length == 0)
                {
                    updateError = "You must have at least one Optional Extra category!";
                }

                // Categories that are present but hold no rows at all override the message. For
                // example, two empty categories give "at least one Optional Extra item".
                if (((LHSWithRowsMenuItem)lhsGroups[0].Items[3]).Groups != null
                    && !((LHSWithRowsMenuItem)lhsGroups[0].Items[3]).Groups.SelectMany(group => group.Rows).Any())
                {
                    updateError = "You must have at least one Optional Extra item!";
                }

                // Edits are copied into the shared option objects only when neither check failed.
                // Otherwise the previous values stay in place.
                if (string.IsNullOrEmpty(updateError))
                {
                    _hmrcOptions.Update(((LHSWithRowsMenuItem)lhsGroups[0].Items[0]).Groups);
                    // SelectMany flattens the rows of every group under the item into one array,
                    // in group order.
                    _options.PriceOptionsList = ((LHSWithRowsMenuItem)lhsGroups[0].Items[1]).Groups.SelectMany(group => group.Rows).ToArray();
                    _options.GoodwillPlanningOptionsList = ((LHSWithRowsMenuItem)lhsGroups[0].Items[2]).Groups.SelectMany(group => group.Rows).ToArray();
                    // Optional extras and bank details keep their grouping, because their menu
                    // items are rebuilt from groups rather than from flat rows.
                    _options.OptionalExtraGroups = ((LHSWithRowsMenuItem)lhsGroups[0].Items[3]).Groups;
                    _options.TemplatesList = ((LHSWithRowsMenuItem)lhsGroups[0].Items[4]).Groups.SelectMany(group => group.Rows).ToArray();
                    _options.BankDetailsList = ((LHSWithRowsMenuItem)lhsGroups[0].Items[5]).Groups;
                }

                // Runs whether or not validation passed. After a failure it persists the values
                // held before this call.
                Save();
            }

            // A copy of the goodwill rows, so removing an entry below does not change the stored
            // list.
            var goodwillSubMenuItems = _options.GoodwillPlanningOptionsList.ToList();
            var value = _options.PlanningOptionsOnGoodwill.Options.FindSelected().Value;
            string hint;
            // The hint text depends on which of the three possible goodwill planning values is
            // selected. The first and second are matched by index, and anything else gets the
            // advanced-planning text.
            if (value == IllustrationOptions.PossiblePlanningOptionsOnGoodwill[0])
            {
                hint =
                    "Sell Goodwill to the new limited company on incorporation and " +
                    "the director/shareholders then draw on the proceeds from the sale " +
                    "over a period of time form their directors’ loan accounts.\n\n" +
                    "This option  will compare the possible savings of incurring Capital " +
                    "Gains Tax (without the Benefit of Entrepreneurs Relief – Autumn 2014 " +
                    "Statement) against either taking the same amount as the Goodwill " +
                    "figure as a dividend or salary (You chose whether dividends or salary are more " +
                    "applicable in the option appearing below).";
            }
            else if (value == IllustrationOptions.PossiblePlanningOptionsOnGoodwill[1])
            {
                hint =
                    "Defer the gain in a future sale, by rolling over the gain either " +
                    "into the base value of the assets using gift relief (s165 TCGA 1992) " +
                    "or into the new company shares using incorporation tax relief (s162 TCGA 1992).\n\n" +
                    "This option  will show the possible Capital Gains Tax deferred into the future, providing an immediate cash flow saving to your client.";
            }
            else
            {
                hint =
                    "Advanced planning, which can cover a number of planning options " +
                    "to reduce the possible Capital Gains Tax, from a simple investing " +
                    "in an EIS company and rolling over the Taxable Gain to other options. " +
                    "Further details are included in the Incorporation Tax System.\n\n" +
                    "This option  will show the possible saving by undertaking some planning. " +
                    "The planning can range from simply saving Capital Gains Tax to providing " +
                    "cash available. Depending upon the planning undertaken, the tax savings could be " +
                    "as much as the tax liability of taking the same Goodwill value as salary or dividend (whichever you select).";
            }

            // The hint title is the selected value itself.
            _options.PlanningOptionsOnGoodwill.Hint = new Lib.Common.Hint(_options.PlanningOptionsOnGoodwill.Options.FindSelected().Value, hint);
            // When the selected value is exactly this literal text, the row that compares goodwill
            // with salary or dividends is removed from the menu copy only.
            if (_options.PlanningOptionsOnGoodwill.Options.FindSelected().Value == "Defer gain to realise in a future sale")
                goodwillSubMenuItems.Remove(_options.CompareGoodwillWithSalaryOrDividend);

            // The tax year row sits alone in the first group, and the trailing true is passed only
            // to that group.
            LHSMenuGroup[] hmrcOptions =
            {
                new LHSMenuGroup("General Options", new LabelRow[] { _hmrcOptions.TaxYear }, true),
                new LHSMenuGroup("", _hmrcOptions.GeneralOptionsListSecondPart),
                new LHSMenuGroup("Income Tax Data", _hmrcOptions.IncomeTaxList),
                new LHSMenuGroup("Corporation Tax", _hmrcOptions.CorporationTaxList),
                new LHSMenuGroup("Capital Gains Tax", _hmrcOptions.CapitalGainsTaxList),
                new LHSMenuGroup("Car / Van Business mileage rate", _hmrcOptions.CarAndVanList),
                new LHSMenuGroup("National Insurance", _hmrcOptions.NICList)
            };

            // Editing is allowed in division mode and in illustration mode unless the illustration
            // is read-only.
            bool allowedToEdit = _illustrationPage == null || !_illustrationPage.ReadOnly;
            // The tax year row is disabled only for a read-only illustration. In other cases its
            // Enabled flag is left as HMRCOptions set it.
            if (_illustrationPage != null && !allowedToEdit)
                _hmrcOptions.TaxYear.Enabled = allowedToEdit;
            LHSGroup[] lhsList;
            // The six items of the General group must keep this order, because the read-back at
            // the top of the method indexes them by position.
            var lhsGroupItems = new List<LHSGroup>
            {
                new LHSGroup(
                    "General",
                    new[]
                    {
                        new LHSWithRowsMenuItem("HMRC", hmrcOptions),
                        new LHSWithRowsMenuItem(
                            "Edit Prices",
                            new[]
                            {
                                new LHSMenuGroup("", new LabelRow[] { _options.StandingOrderOrDirectDebit }),
                                new LHSMenuGroup(new[] { "", "Percentages", "Minimum Charge", "Document" }, _options.PriceOptionsList)
                            }),
                        new LHSWithRowsMenuItem("Goodwill Planning Options", goodwillSubMenuItems.ToArray()),
                        new LHSWithRowsMenuItem(
                            "Optional Extras",
                            _options.OptionalExtraGroups.Select(group => new LHSMenuGroup(group)).ToArray(),
                            new[] { "Name", "Price" },
                            true,
                            allowedToEdit,
                            allowedToEdit,
                            allowedToEdit),
                        new LHSWithRowsMenuItem("Edit Templates", _options.TemplatesList),
                        new LHSWithRowsMenuItem("Edit Bank Details", _options.BankDetailsList)
                    })
            };

            // Division mode only: adds the accountant's details editor.
            if (_illustrationPage == null)
            {
                lhsGroupItems.Add(
                    new LHSGroup(
                        new LHSWithRowsMenuItem("Accountant's Details", _options.AccountantDetails(AI))));
            }

            // Illustration mode: adds report printing. Division mode: adds restore and copy
            // buttons instead.
            if (_itpDivisionSettingsPage == null && _illustrationPage != null)
            {
                lhsGroupItems.Add(
                    new LHSGroup(
                        "Reports to print after meeting",
                        new LHSDocumentMenuItem(
                            "Goodwill Report",
                            "Please click below to print the goodwill report:",
                            "PRINT",
                            GetGoodwillDocument),
                        new LHSDocumentMenuItem(
                            "Comprehensive Report",
                            "Please click below to print the comprehensive report:",
                            "PRINT",
                            GetReportDocument),
                        new LHSDocumentMenuItem(
                            "Workings",
                            "Press the appropriate button to generate a detailed working " +
                            "sheet for the data entered",
                            new[]
                            {
                                ITPUtils.GetTradingEntity(TaxCalculator,
                                _illustrationPage.Project.Partners),
                                "Limited company - salary",
                                "Limited company - dividends",
                                "Limited company - combination",
                                "Goodwill comparison"
                            },
                            new DocumentHelper.DocumentFunction<string>[]
                            {
                                GetSelfEmployedDocument, // indices are important
                                GetSalaryDocument,
                                GetDividendsDocument,
                                GetYourRouteDocument,
                                GetGoodwillComparisonDocument
                            })));
            }
            else
            {
                // Each button element carries a title, a description and the handler that runs
                // when it is pressed.
                lhsGroupItems.Add(new LHSGroup(
                    new[]
                    {
                        new LHSMultipleButtonsMenuItem(
                            "Restore Options",
                            new LHSMultipleButtonsMenuItemElement(
                                "Restore ITP defaults",
                                "Restore the default prices and other Optional Extras as recommended by GARMETRO",
                                RestoreGARMETRODefaults)),
                        new LHSMultipleButtonsMenuItem(
                            "Copy Options",
                            new LHSMultipleButtonsMenuItemElement(
                                "Copy ITP Company Options To Division",
                                "Copy the price and other Optional Extras from your Company to your Division",
                                CopyCompanyToDivision),
                            new LHSMultipleButtonsMenuItemElement(
                                "Copy ITP Division Options To Company",
                                "Copy the price and other Optional Extras from your Division to your Company",
                                CopyDivisionToCompany))
                    }));
            }

            lhsList = lhsGroupItems.ToArray();
            return lhsList;
        }
        /// <summary>
        /// Reads the master default page and the stored company page, copies the master
        /// illustration options onto the company page and writes it back. The in-memory division
        /// page is not touched, so the owner is asked to reload.
        /// </summary>
        private void RestoreGARMETRODefaults()
        {
            var defaultValues = AI.PageRead<Pages.ITPDivisionSettingsPage>(Application, Pages.ITPDivisionSettingsPage.GetMasterPagePath());
            var companyPage = AI.PageRead<Pages.ITPDivisionSettingsPage>(Application, Pages.ITPDivisionSettingsPage.GetCompanyPagePath());
            // Only IllustrationOptions is replaced. All other data on the company page keeps its
            // stored values.
            companyPage.IllustrationOptions = defaultValues.IllustrationOptions;
            AI.PageWrite(Application, companyPage.Path, companyPage, Pages.ITPDivisionSettingsPage.GetSummary(false));
            _complete(ChangeModeResult.Reload);
        }

        /// <summary>
        /// Copies the stored company settings page over the stored division page and then asks for
        /// a reload, so that the screen shows the new values.
        /// </summary>
        private void CopyCompanyToDivision()
        {
            // The copy constructor builds a new page object from the freshly read company page
            // before it is written to the division path.
            AI.PageWrite(Application,
                Pages.ITPDivisionSettingsPage.GetDivisionPagePath(),
                new ITPDivisionSettingsPage(AI.PageRead<Pages.ITPDivisionSettingsPage>(Application, Pages.ITPDivisionSettingsPage.GetCompanyPagePath())),
                Pages.ITPDivisionSettingsPage.GetSummary(false));
            _complete(ChangeModeResult.Reload);
        }

        /// <summary>
        /// Writes a copy of the in-memory division page to the company path. Its options reflect
        /// the last Save, which each non-null UpdateProvider call runs.
        /// </summary>
        private void CopyDivisionToCompany()
        {
            AI.PageWrite(Application, Pages.ITPDivisionSettingsPage.GetCompanyPagePath(), new ITPDivisionSettingsPage(_itpDivisionSettingsPage),
                Pages.ITPDivisionSettingsPage.GetSummary(true));
            _complete(ChangeModeResult.Reload);
        }

        /// <summary>
        /// Builds the goodwill workings PDF from three cached templates: one opening part, one part
        /// per partner, and a closing part only when there are several partners. For example, three
        /// partners give 1 + 3 + 1 = 5 templates, and one partner gives 2.
        /// </summary>
        private string GetGoodwillComparisonDocument(out string error)
        {
            var firstPartOption = _illustrationPage.Options.WorkingsGoodwillFirstPartDocumentID;
            var secondPartOption = _illustrationPage.Options.WorkingsGoodwillSecondPartDocumentID;
            var thirdPartOption = _illustrationPage.Options.WorkingsGoodwillThirdPartDocumentID;
            // Each template ID is turned into a locally cached file path. An empty path means the
            // file is not cached.
            var firstDocPath = AI.GetCachedDocumentFile(firstPartOption);
            var secondDocPath = AI.GetCachedDocumentFile(secondPartOption);
            var thirdDocPath = AI.GetCachedDocumentFile(thirdPartOption);
            // All three templates must be cached, even the third one, which is used only for
            // several partners. On failure the error is set and an empty path is returned.
            if (string.IsNullOrEmpty(firstDocPath) || string.IsNullOrEmpty(secondDocPath) || string.IsNullOrEmpty(thirdDocPath))
            {
                error = "The Workings - Goodwill document is not currently cached!";
                return string.Empty;
            }

            error = string.Empty;
            var tool = UI.CreatePDFTool();
            var templates = new List<TemplateDocument>
            {
                new TemplateDocument(firstDocPath, ProposalModeControllerFieldReplacer.GetWorkingsGoodwillFirstPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator))
            };

            var selectedProject = _illustrationPage.SelectedProject;
            // One second-part template per partner. The last argument tells the field replacer
            // whether the project has more than one partner.
            templates.AddRange(selectedProject.Partners.Select(partner => new TemplateDocument(secondDocPath,
                ProposalModeControllerFieldReplacer.GetWorkingsGoodwillSecondPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator,
                    partner,
                    selectedProject.Partners.Length > 1))));

            // The closing part is added only for two or more partners.
            if (selectedProject.Partners.Length > 1)
            {
                templates.Add(new TemplateDocument(
                    thirdDocPath,
                    ProposalModeControllerFieldReplacer.GetWorkingsGoodwillThirdPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator)));
            }

            // Merges the filled templates in list order into one document and returns its path.
            var path = tool.CreateDocument("Workings - Goodwill", templates.ToArray(), false);
            return path;
        }

        /// <summary>
        /// Same three-part build as the goodwill workings, using the combination route templates
        /// and field replacers.
        /// </summary>
        private string GetYourRouteDocument(out string error)
        {
            var firstPartOption = _illustrationPage.Options.WorkingsYourRouteFirstPartDocumentID;
            var secondPartOption = _illustrationPage.Options.WorkingsYourRouteSecondPartDocumentID;
            var thirdPartOption = _illustrationPage.Options.WorkingsYourRouteThirdPartDocumentID;
            var firstDocPath = AI.GetCachedDocumentFile(firstPartOption);
            var secondDocPath = AI.GetCachedDocumentFile(secondPartOption);
            var thirdDocPath = AI.GetCachedDocumentFile(thirdPartOption);
            if (string.IsNullOrEmpty(firstDocPath) || string.IsNullOrEmpty(secondDocPath) || string.IsNullOrEmpty(thirdDocPath))
            {
                error = "The Workings - Combination document is not currently cached!";
                return string.Empty;
            }

            error = string.Empty;
            var tool = UI.CreatePDFTool();
            var templates = new List<TemplateDocument>
            {
                new TemplateDocument(firstDocPath, ProposalModeControllerFieldReplacer.GetWorkingsYourRouteFirstPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator))
            };

            var selectedProject = _illustrationPage.SelectedProject;
            templates.AddRange(selectedProject.Partners.Select(partner => new TemplateDocument(secondDocPath,
                ProposalModeControllerFieldReplacer.GetWorkingsYourRouteSecondPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator,
                    partner,
                    selectedProject.Partners.Length > 1))));

            if (selectedProject.Partners.Length > 1)
            {
                templates.Add(new TemplateDocument(
                    thirdDocPath,
                    ProposalModeControllerFieldReplacer.GetWorkingsYourRouteThirdPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator)));
            }

            var path = tool.CreateDocument("Workings - Combination", templates.ToArray(), false);
            return path;
        }

        /// <summary>
        /// Same three-part build, using the dividend route templates and field replacers.
        /// </summary>
        private string GetDividendsDocument(out string error)
        {
            var firstPartOption = _illustrationPage.Options.WorkingsDividendRouteFirstPartDocumentID;
            var secondPartOption = _illustrationPage.Options.WorkingsDividendRouteSecondPartDocumentID;
            var thirdPartOption = _illustrationPage.Options.WorkingsDividendRouteThirdPartDocumentID;
            var firstDocPath = AI.GetCachedDocumentFile(firstPartOption);
            var secondDocPath = AI.GetCachedDocumentFile(secondPartOption);
            var thirdDocPath = AI.GetCachedDocumentFile(thirdPartOption);
            if (string.IsNullOrEmpty(firstDocPath) || string.IsNullOrEmpty(secondDocPath) || string.IsNullOrEmpty(thirdDocPath))
            {
                error = "The Workings - Dividend route document is not currently cached!";
                return string.Empty;
            }

            error = string.Empty;
            var tool = UI.CreatePDFTool();
            var templates = new List<TemplateDocument>
            {
                new TemplateDocument(firstDocPath, ProposalModeControllerFieldReplacer.GetWorkingsDividendRouteFirstPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator))
            };

            var selectedProject = _illustrationPage.SelectedProject;
            templates.AddRange(selectedProject.Partners.Select(partner => new TemplateDocument(secondDocPath,
                ProposalModeControllerFieldReplacer.GetWorkingsDividendRouteSecondPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator,
                    partner,
                    selectedProject.Partners.Length > 1))));

            if (selectedProject.Partners.Length > 1)
            {
                templates.Add(new TemplateDocument(
                    thirdDocPath,
                    ProposalModeControllerFieldReplacer.GetWorkingsDividendRouteThirdPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator)));
            }

            var path = tool.CreateDocument("Workings - Dividend Route", templates.ToArray(), false);
            return path;
        }

        /// <summary>
        /// Same three-part build, using the salary route templates and field replacers.
        /// </summary>
        private string GetSalaryDocument(out string error)
        {
            var firstPartOption = _illustrationPage.Options.WorkingsSalaryRouteFirstPartDocumentID;
            var secondPartOption = _illustrationPage.Options.WorkingsSalaryRouteSecondPartDocumentID;
            var thirdPartOption = _illustrationPage.Options.WorkingsSalaryRouteThirdPartDocumentID;
            var firstDocPath = AI.GetCachedDocumentFile(firstPartOption);
            var secondDocPath = AI.GetCachedDocumentFile(secondPartOption);
            var thirdDocPath = AI.GetCachedDocumentFile(thirdPartOption);
            if (string.IsNullOrEmpty(firstDocPath) || string.IsNullOrEmpty(secondDocPath) || string.IsNullOrEmpty(thirdDocPath))
            {
                error = "The Workings - Salary route document is not currently cached!";
                return string.Empty;
            }

            error = string.Empty;
            var tool = UI.CreatePDFTool();
            var templates = new List<TemplateDocument>
            {
                new TemplateDocument(firstDocPath, ProposalModeControllerFieldReplacer.GetWorkingsSalaryRouteFirstPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator))
            };

            var selectedProject = _illustrationPage.SelectedProject;
            templates.AddRange(selectedProject.Partners.Select(partner => new TemplateDocument(secondDocPath,
                ProposalModeControllerFieldReplacer.GetWorkingsSalaryRouteSecondPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator,
                    partner,
                    selectedProject.Partners.Length > 1))));

            if (selectedProject.Partners.Length > 1)
            {
                templates.Add(new TemplateDocument(
                    thirdDocPath,
                    ProposalModeControllerFieldReplacer.GetWorkingsSalaryRouteThirdPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator)));
            }

            var path = tool.CreateDocument("Workings - Salary Route", templates.ToArray(), false);
            return path;
        }

        /// <summary>
        /// Same three-part build for the unincorporated route. Its title and error text use the
        /// trading entity name computed from the project's partners.
        /// </summary>
        private string GetSelfEmployedDocument(out string error)
        {
            var firstPartOption = _illustrationPage.Options.WorkingsSelfEmployedFirstPartDocumentID;
            var secondPartOption = _illustrationPage.Options.WorkingsSelfEmployedSecondPartDocumentID;
            var thirdPartOption = _illustrationPage.Options.WorkingsSelfEmployedThirdPartDocumentID;
            var firstDocPath = AI.GetCachedDocumentFile(firstPartOption);
            var secondDocPath = AI.GetCachedDocumentFile(secondPartOption);
            var thirdDocPath = AI.GetCachedDocumentFile(thirdPartOption);
            if (string.IsNullOrEmpty(firstDocPath) || string.IsNullOrEmpty(secondDocPath) || string.IsNullOrEmpty(thirdDocPath))
            {
                // The entity name here matches the label shown for index 0 of the workings menu.
                error = "The Workings - " + ITPUtils.GetTradingEntity(TaxCalculator, _illustrationPage.Project.Partners) + " document is not currently cached!";
                return string.Empty;
            }

            error = string.Empty;
            var tool = UI.CreatePDFTool();
            var templates = new List<TemplateDocument>
            {
                new TemplateDocument(firstDocPath, ProposalModeControllerFieldReplacer.GetWorkingsSelfEmloyedFirstPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator))
            };

            var selectedProject = _illustrationPage.SelectedProject;
            templates.AddRange(selectedProject.Partners.Select(partner => new TemplateDocument(secondDocPath,
                ProposalModeControllerFieldReplacer.GetWorkingsSelfEmloyedSecondPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator,
                    partner,
                    selectedProject.Partners.Length > 1))));

            if (selectedProject.Partners.Length > 1)
            {
                templates.Add(new TemplateDocument(
                    thirdDocPath,
                    ProposalModeControllerFieldReplacer.GetWorkingsSelfEmloyedThirdPartReplacementFields(AI,
                    _illustrationPage,
                    _hmrc,
                    _countryInfoPage,
                    _clientPage,
                    TaxCalculator)));
            }

            var path = tool.CreateDocument("Workings - " + ITPUtils.GetTradingEntity(TaxCalculator, _illustrationPage.Project.Partners), templates.ToArray(), false);
            return path;
        }

        /// <summary>
        /// Builds the single-template goodwill report. The template ID is taken from the division
        /// page when one is held and from the illustration otherwise.
        /// </summary>
        private string GetGoodwillDocument(out string error)
        {
            // In illustration mode the division page is null, so the illustration's own options
            // supply the ID.
            var docID = _itpDivisionSettingsPage != null
                ? _itpDivisionSettingsPage.IllustrationOptions.GoodwillReportDocumentID
                : _illustrationPage.Options.GoodwillReportDocumentID;
            var docPath = AI.GetCachedDocumentFile(docID);
            if (string.IsNullOrEmpty(docPath))
            {
                error = "The Goodwill Report document is not currently cached!";
                return string.Empty;
            }

            error = string.Empty;
            var tool = UI.CreatePDFTool();
            var path = tool.CreateDocument("Goodwill Report",
                new[]
                {
                    new TemplateDocument(docPath,
                        ProposalModeControllerFieldReplacer.GetGoodwillReportReplacementFields(AI,
                            _illustrationPage,
                            _hmrc,
                            _countryInfoPage,
                            _clientPage,
                            TaxCalculator))
                },
                        false);
            return path;
        }

        /// <summary>
        /// Picks one of three comprehensive report templates. If the adjusted route's potential
        /// saving exceeds the HMRC TaxDiff value, the long report is used without asking. Otherwise
        /// the user is asked whether to show a family member brought in as a partner. For example,
        /// a saving of 5000 against TaxDiff 3000 skips the question, while 2000 asks it.
        /// </summary>
        private string GetReportDocument(out string error)
        {
            var selectedProject = _illustrationPage.SelectedProject;
            // The adjusted route is computed from the default route and the illustration's
            // SalaryPer input. Its PotentialTaxSaving drives the template choice.
            var defaultRoute = TaxCalculator.CalculateDefaultRoute(selectedProject, _clientPage, _hmrc);
            var adjustedRoute = TaxCalculator.CalculateAdjustedRoute(selectedProject, defaultRoute, _hmrc, _illustrationPage.SummaryInput.SalaryPer);
            var docPath = "";
            var userResponse = false;
            // Starts unsignalled. Both branches set it once docPath, and in the question branch
            // also userResponse, have been assigned.
            var lockEvent = new ManualResetEvent(false);
            // The comparison is strict, so a saving exactly equal to TaxDiff leads to the
            // question.
            if (adjustedRoute.PotentialTaxSaving > _hmrc.TaxDiff)
            {
                var docID = _itpDivisionSettingsPage != null
                ? _itpDivisionSettingsPage.IllustrationOptions.LongReportDocumentID
                : _illustrationPage.Options.LongReportDocumentID;
                docPath = AI.GetCachedDocumentFile(docID);
                lockEvent.Set();
            }
            else
            {
                // The callback writes the captured locals docPath and userResponse. A yes picks
                // the bring-in-partner template, a no picks the no-action template.
                UI.AskUser("Would you like the report to show possible savings by taking on a family member as a partner?",
                    b =>
                    {
                        userResponse = b;
                        if (b)
                        {
                            var docIDBringPartner = _itpDivisionSettingsPage != null
                                ? _itpDivisionSettingsPage.IllustrationOptions.LongReportBringInPartnerDocumentID
                                : _illustrationPage.Options.LongReportBringInPartnerDocumentID;
                            docPath = AI.GetCachedDocumentFile(docIDBringPartner);
                        }
                        else
                        {
                            var docIDNoAction = _itpDivisionSettingsPage != null
                                ? _itpDivisionSettingsPage.IllustrationOptions.LongReportNoActionDocumentID
                                : _illustrationPage.Options.LongReportNoActionDocumentID;
                            docPath = AI.GetCachedDocumentFile(docIDNoAction);
                        }

                        lockEvent.Set();
                    });
            }

            // Blocks until the event is set, so docPath and userResponse are read only after they
            // have been assigned.
            lockEvent.WaitOne();
            if (string.IsNullOrEmpty(docPath))
            {
                error = "The Comprehensive Report document is not currently cached!";
                return string.Empty;
            }

            error = string.Empty;
            var tool = UI.CreatePDFTool();
            string path;
            // Repeats the earlier comparison with the same values, so the field set always matches
            // the template chosen above: case one for the long report, case three after a yes,
            // case two after a no.
            if (adjustedRoute.PotentialTaxSaving > _hmrc.TaxDiff)
            {
                path = tool.CreateDocument("Comprehensive Report",
                    new[]
                    {
                        new TemplateDocument(docPath,
                            ProposalModeControllerFieldReplacer.GetLongReportCaseOneReplacementFields(AI,
                                _illustrationPage,
                                _hmrc,
                                _countryInfoPage,
                                _clientPage,
                                TaxCalculator))
                    },
                    false);
            }
            else if (userResponse)
            {
                // The user answered yes, so the bring-in-partner template gets the case three
                // fields.
                path = tool.CreateDocument("Comprehensive Report",
                    new[]
                    {
                        new TemplateDocument(docPath,
                            ProposalModeControllerFieldReplacer.GetLongReportCaseThreeReplacementFields(AI,
                                _illustrationPage,
                                _hmrc,
                                _countryInfoPage,
                                _clientPage,
                                TaxCalculator))
                    },
                    false);
            }
            else
            {
                // The user answered no, so the no-action template gets the case two fields.
                path = tool.CreateDocument("Comprehensive Report",
                    new[]
                    {
                        new TemplateDocument(docPath,
                            ProposalModeControllerFieldReplacer.GetLongReportCaseTwoReplacementFields(AI,
                                _illustrationPage,
                                _hmrc,
                                _countryInfoPage,
                                _clientPage,
                                TaxCalculator))
                    },
                    false);
            }

            return path;
        }

        /// <summary>
        /// Persists first, so the owner acting on the result sees the saved pages.
        /// </summary>
        private void SaveAndReturn(ChangeModeResult result)
        {
            Save();
            _complete(result);
        }

        /// <summary>
        /// Writes the current options to the page that matches the mode, then always rewrites the
        /// company settings page with the five bank fields from the shared options.
        /// </summary>
        private void Save()
        {
            // A new IllustrationOptions is built from the editable options on each save and
            // assigned to the target page.
            var options = new IllustrationOptions(_options);
            // Illustration mode stores the options and the HMRC year object itself. Division mode
            // stores only the selected year.
            if (_illustrationPage != null)
            {
                _illustrationPage.Options = options;
                _illustrationPage.HMRC = _hmrcOptions.GetHMRCYear;
                AI.PageWrite(Application, _illustrationPage.Path, _illustrationPage, _illustrationPage.GetSummary(_clientPage));
            }
            else
            {
                // This branch relies on the division page being present, which holds whenever the
                // illustration page is null.
                _itpDivisionSettingsPage.IllustrationOptions = options;
                _itpDivisionSettingsPage.SelectedTaxYear = _hmrcOptions.Year;
                AI.PageWrite(Application, _itpDivisionSettingsPage.Path, _itpDivisionSettingsPage, ITPDivisionSettingsPage.GetSummary(true));
            }

            // Runs in both modes, even though bank details are editable only in division mode.
            _companySettingsPage.BankAccountName = _options.BankAccountName.Value;
            _companySettingsPage.BankAccountNumber = _options.BankAccountNumber.Value;
            _companySettingsPage.BankAddress = _options.BankAddress.Value;
            _companySettingsPage.BankName = _options.BankName.Value;
            _companySettingsPage.BankSortCode = _options.BankSortCode.Value;
            AI.PageWrite(Application, _companySettingsPage.Path, _companySettingsPage, "Company Settings");
        }
    }
}
