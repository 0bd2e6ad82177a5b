using AF.Common;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;
using App.JalvaVan.Common.ModifyMortgageReferenceMode;
using App.JalvaVan.Common.ModifyOptionsMode;
using App.JalvaVan.Common.ModifySpecialProjectMode;
using App.JalvaVan.Common.ModifyYourBusinessProjectMode;
using App.JalvaVan.Common.ModifyYourTaxMode;
using App.JalvaVan.Common.Pages;
using App.JalvaVan.Common.ProposalMode;
using App.JalvaVan.Common.QuoteMenuMode;
using App.JalvaVan.Common.ShowExtrasMode;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;
using Lib.Common.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace App.JalvaVan.Common
{
    #region Application

    /// <summary>
    /// Entry object for the Time's Up! application. It moves between modes one at a time through
    /// ChangeMode, and it holds the settings pages that LoadApplicationPages reads, which every
    /// mode controller is given.
    /// </summary>
    public class Application : IApplication, IJalvaVanApplication
    {
        #region Constants

        /// <summary>
        /// Feature codes of the logged-in user for this application. Code 0 makes the edition
        /// available. The quote-page codes (Your Tax, PMI and the two Total Accounting Solution
        /// codes) are the ones that FeatureCodeRestrictions in the quote options name, and a quote
        /// keeps the ones it was made with.
        /// </summary>
        private const int _featureCodeLicensed = 0;
        private const int _featureCodeYourBusiness = 2;
        private const int _featureCodeSpecialProject = 3;
        private const int _featureCodeMortgageReference = 4;
        internal const int YourTaxFeatureCode = 5;
        private const int _featureCodePMI = 6;
        private const int _featureCodeTotalAccountingSolutionServiceLevel = 7;
        private const int _featureCodeTotalAccountingSolutionExtraGroup = 8;
        private const int _featureCodeEditCompanyOptions = 9;
        private const int _featureCodeNoSBInterface = 10;
        /// <summary>
        /// The int "allow" values passed to the options screen are the feature code itself when
        /// the user has it, and this value, which no restriction list holds, when not.
        /// </summary>
        private const int _featureCodeNotAllowed = -1;

        private const string _divisionSettingsSummary = "Time's Up! options for your division";
        private const string _companySettingsSummary = "Time's Up! options for your company";

        #endregion

        #region Fields

        public Application()
        {
            _aI = null;
            _uI = null;
            _currentModeController = null;
        }

        private IJalvaVanUserInterface _uI;
        private IApplicationInterface _aI;
        private IModeController _currentModeController;
        private int[] _featureCodes = new int[0];

        private ClientPage _clientPage;
        private TUQuotePage _tuQuotePage;
        private CountryInfoPage _countryInfoPage;
        private AppGlobalInfoPage _appGlobalInfoPage;
        private CompanySettingsPage _companySettingsPage;
        private TUGlobalInfoPage _tuGlobalInfoPage;
        private TUDivisionSettingsPage _tuDivisionSettingsPage;
        private byte[] _divisionLevelSettings;
        private byte[] _companyLevelSettings;

        private Dictionary<string, int> _clientDetails;

        #endregion

        #region Public Interfaces

        public Guid AppId
        {
            // The dashboard opens this application by this id when its auto-launch code is set.
            get { return new Guid("{1E7F6FF2-555D-4060-B101-416C705E057D}"); }
        }

        public IUserInterface UI
        {
            get { return _uI; }
            set { _uI = (IJalvaVanUserInterface)value; }
        }

        public Edition[] GetEditions(int[] featureCodes)
        {
            return new Edition[]
            {
                new Edition("Time's Up!", "Quote your client for their business accounts, special projects, mortgage references and tax returns", featureCodes.Contains(_featureCodeLicensed), _uI.GetApplicationIcon(!featureCodes.Contains(_featureCodeLicensed)))
            };
        }

        public void Start(IApplicationInterface aI)
        {
            _aI = aI;
            _uI.ShowAlert("Preparing your settings and data for use. Please wait a moment.");
            _uI.Start(this);
            Start();
        }

        public void Stop()
        {
            _uI.Stop();
            _aI = null;
        }

        public void Show()
        {
            _uI.Show();
        }

        public void Hide()
        {
            _uI.Hide();
        }

        public void Deactivated()
        {
            _aI.DeactivateApplication(this);
        }

        /// <summary>
        /// Copies an object graph field by field, private fields included, so the types with
        /// internal setters or getters (QuoteOptions, YourTaxInternal.ServiceLevels) copy whole.
        /// Shared references stay shared within the copy.
        /// </summary>
        public static object DeepCopy(object o)
        {
            return DeepCopy(o, new Dictionary<object, object>(new ReferenceComparer()));
        }

        /// <summary>
        /// A new other project for the quote, not yet added to it. A Your Tax project takes copies
        /// of the quote's Your Tax service levels and extra categories. The flag marks the project
        /// selected and started, as a project the user has opened.
        /// </summary>
        internal static OtherProject CreateOtherProject(OtherProject.ProjectType projectType, TUQuotePage tuQuotePage, bool selectedAndStarted)
        {
            var id = Guid.NewGuid().ToString();
            var monthlyNotUpFront = tuQuotePage.QuoteOptions.MonthlyNotUpfrontPaymentMethod;
            switch (projectType)
            {
                case OtherProject.ProjectType.SpecialProject:
                    return new SpecialProject(id, projectType, string.Empty, 0, monthlyNotUpFront, selectedAndStarted, selectedAndStarted);
                case OtherProject.ProjectType.MortgageReference:
                    return new MortgageReference(id, string.Empty, projectType, 0, 0, false, monthlyNotUpFront, selectedAndStarted, selectedAndStarted);
                case OtherProject.ProjectType.YourTaxInternal:
                    var serviceLevelCollection = tuQuotePage.QuoteOptions.ServiceLevelCollections.FirstOrDefault(c => c.CollectionType == (int)OptionsServiceLevelCollection.CollectionTypes.YourTax);
                    var extraGroup = tuQuotePage.QuoteOptions.ExtraGroups.FirstOrDefault(g => g.GroupType == (int)OptionsExtraGroup.GroupTypes.YourTax);
                    return new YourTaxInternal(id, string.Empty, projectType,
                        serviceLevelCollection != null && serviceLevelCollection.ServiceLevels != null ? serviceLevelCollection.ServiceLevels : new OptionsServiceLevel[0],
                        extraGroup != null && extraGroup.Categories != null ? extraGroup.Categories.Where(c => c.Items != null).ToArray() : new OptionsExtraCategory[0],
                        null, monthlyNotUpFront, selectedAndStarted, selectedAndStarted);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// The words shown beside a total, e.g. "Your monthly investment excluding sales tax".
        /// </summary>
        public static string GetInvestmentLine(bool salesTaxRegistered, bool monthlyNotUpfront)
        {
            return "Your " + (monthlyNotUpfront ? "monthly" : "upfront") + " investment" + (salesTaxRegistered ? " excluding sales tax" : string.Empty);
        }

        /// <summary>
        /// Only one mode is active at a time. The outgoing mode's UI is detached before the new
        /// controller gets its UI and runs.
        /// </summary>
        private void ChangeMode<TModeUserInterface>(ModeController<TModeUserInterface> controller) where TModeUserInterface : class, IModeUserInterface
        {
            if (_currentModeController != null)
            {
                // Every controller keeps a public property named "UI".
                PropertyInfo uIProperty = _currentModeController.GetType().GetProperty("UI");
                IModeUserInterface modeUserInterface = (IModeUserInterface)uIProperty.GetValue(_currentModeController);
                _uI.LeaveMode(modeUserInterface);
                uIProperty.SetValue(_currentModeController, null);
                _currentModeController = null;
            }
            _currentModeController = controller;
            controller.UI = _uI.EnterMode(controller) as TModeUserInterface;
            controller.Execute();
        }

        #endregion

        #region Feature Codes

        private bool AllowYourBusiness { get { return _featureCodes.Contains(_featureCodeYourBusiness); } }
        private bool AllowSpecialProject { get { return _featureCodes.Contains(_featureCodeSpecialProject); } }
        private bool AllowMRT { get { return _featureCodes.Contains(_featureCodeMortgageReference); } }
        private bool AllowYourTax { get { return _featureCodes.Contains(YourTaxFeatureCode); } }
        private bool CanEditCompanyOptions { get { return _featureCodes.Contains(_featureCodeEditCompanyOptions); } }
        private bool NoSBInterfaceEnabled { get { return _featureCodes.Contains(_featureCodeNoSBInterface); } }
        private int AllowPMI { get { return AllowedFeatureCode(_featureCodePMI); } }
        private int AllowTotalAccountingSolutionServiceLevel { get { return AllowedFeatureCode(_featureCodeTotalAccountingSolutionServiceLevel); } }
        private int AllowTotalAccountingSolutionExtraGroup { get { return AllowedFeatureCode(_featureCodeTotalAccountingSolutionExtraGroup); } }

        /// <summary>
        /// The user's codes among those that restrict parts of the quote options.
        /// </summary>
        private int[] RelevantQuotePageFeatureCodes
        {
            get
            {
                return new[] { YourTaxFeatureCode, _featureCodePMI, _featureCodeTotalAccountingSolutionServiceLevel, _featureCodeTotalAccountingSolutionExtraGroup }
                    .Where(c => _featureCodes.Contains(c)).ToArray();
            }
        }

        private int AllowedFeatureCode(int featureCode)
        {
            return _featureCodes.Contains(featureCode) ? featureCode : _featureCodeNotAllowed;
        }

        private bool SalesTaxRegistered
        {
            get { return _companySettingsPage != null && _companySettingsPage.SalesTaxRegistered; }
        }

        /// <summary>
        /// The Time's Up! page names its own domain; the application-wide one is used without it.
        /// </summary>
        private string PelbeVelDomain
        {
            get
            {
                if (_tuGlobalInfoPage != null && !string.IsNullOrEmpty(_tuGlobalInfoPage.PelbeVelDomain))
                    return _tuGlobalInfoPage.PelbeVelDomain;
                return _appGlobalInfoPage != null ? _appGlobalInfoPage.PelbeVelDomain : string.Empty;
            }
        }

        #endregion

        #region Start

        /// <summary>
        /// The first run is detected by the missing division settings page. In that case it
        /// synchronises with the server (dashboard excluded) and loads and caches before the normal
        /// update pass.
        /// </summary>
        private void Start()
        {
            _featureCodes = _aI.GetFeatures(this) ?? new int[0];

            if (!_aI.PageExists(this, TUDivisionSettingsPage.GetPagePath()))
            {
                _uI.ShowAlert("Preparing your settings and data for use. Please wait a moment.");
                _aI.Synchronise(this, true, new string[] { }, new Guid[] { Utils.DashboardGuid });
                LoadApplicationPages();
                if (_tuDivisionSettingsPage != null)
                    CacheDocuments(_tuDivisionSettingsPage.QuoteOptions);
                _uI.HideAlert();
            }

            _uI.ShowAlert("Updating your settings. Please wait a moment.");
            LoadApplicationPages();
            if (_tuDivisionSettingsPage != null)
                CacheDocuments(_tuDivisionSettingsPage.QuoteOptions);
            _uI.HideAlert();
            SelectClient(false);
        }

        /// <summary>
        /// Reads the settings pages into fields, seeding the company settings and the division
        /// options from the master pages the first time, and brings the division options up to
        /// the latest page version.
        /// </summary>
        private void LoadApplicationPages()
        {
            _countryInfoPage = _aI.PageRead<CountryInfoPage>(this, CountryInfoPage.GetPagePath());
            _appGlobalInfoPage = _aI.PageRead<AppGlobalInfoPage>(this, AppGlobalInfoPage.GetPagePath());
            _tuGlobalInfoPage = _aI.PageRead<TUGlobalInfoPage>(this, TUGlobalInfoPage.GetPagePath());

            _companySettingsPage = _aI.PageRead<CompanySettingsPage>(this, CompanySettingsPage.GetPagePath());
            if (_companySettingsPage == null)
            {
                CompanySettingsPage companySettingsMasterPage = _aI.PageRead<CompanySettingsPage>(this, CompanySettingsPage.GetMasterPagePath());
                if (companySettingsMasterPage == null)
                    return;
                _aI.PageWrite(this, CompanySettingsPage.GetPagePath(), new CompanySettingsPage(companySettingsMasterPage), "Company Settings");
                _companySettingsPage = _aI.PageRead<CompanySettingsPage>(this, CompanySettingsPage.GetPagePath());
            }

            _tuDivisionSettingsPage = _aI.PageRead<TUDivisionSettingsPage>(this, TUDivisionSettingsPage.GetPagePath());
            // A missing division page is made from the company page if one exists, otherwise from
            // the master page, which then seeds the company page too.
            if (_tuDivisionSettingsPage == null)
            {
                TUDivisionSettingsPage companyPage = _aI.PageRead<TUDivisionSettingsPage>(this, TUDivisionSettingsPage.GetCompanyPagePath());
                if (companyPage == null)
                {
                    TUDivisionSettingsPage divisionMasterPage = _aI.PageRead<TUDivisionSettingsPage>(this, TUDivisionSettingsPage.GetMasterPagePath());
                    if (divisionMasterPage == null)
                        return;
                    _aI.PageWrite(this, TUDivisionSettingsPage.GetPagePath(), new TUDivisionSettingsPage(divisionMasterPage), _divisionSettingsSummary);
                    _aI.PageWrite(this, TUDivisionSettingsPage.GetCompanyPagePath(), new TUDivisionSettingsPage(divisionMasterPage), _companySettingsSummary);
                }
                else
                {
                    _aI.PageWrite(this, TUDivisionSettingsPage.GetPagePath(), new TUDivisionSettingsPage(companyPage), _divisionSettingsSummary);
                }
                _tuDivisionSettingsPage = _aI.PageRead<TUDivisionSettingsPage>(this, TUDivisionSettingsPage.GetPagePath());
            }

            UpdateDivisionSettingsPage();
        }

        private void UpdateDivisionSettingsPage()
        {
            if (_tuDivisionSettingsPage == null || _tuDivisionSettingsPage.QuoteOptions == null)
                return;
            // The options are upgraded in place, so they are assigned back to mark them for saving.
            QuoteOptions quoteOptions = _tuDivisionSettingsPage.QuoteOptions;
            if (UpdatePage.UpdatePageVersionAndOptions(_tuDivisionSettingsPage, quoteOptions, YourTaxFeatureCode))
            {
                _tuDivisionSettingsPage.QuoteOptions = quoteOptions;
                _aI.PageWrite(this, TUDivisionSettingsPage.GetPagePath(), _tuDivisionSettingsPage, _divisionSettingsSummary);
            }
        }

        /// <summary>
        /// Counts the non-deleted quotes for each client, then shows client selection. If
        /// shouldDisplayUpdateMessage is true, it also reports option pages that changed since the
        /// previous snapshot.
        /// </summary>
        private void SelectClient(bool shouldDisplayUpdateMessage)
        {
            _clientDetails = new Dictionary<string, int>();
            foreach (TUQuotePage quotePage in ReadQuotePages())
            {
                if (_clientDetails.ContainsKey(quotePage.ClientId))
                    _clientDetails[quotePage.ClientId] += 1;
                else
                    _clientDetails.Add(quotePage.ClientId, 1);
            }

            string errorMessage = "";
            byte[] divisionLevelSettings = ReadPageContent<TUDivisionSettingsPage>(TUDivisionSettingsPage.GetPagePath());
            byte[] companyLevelSettings = ReadPageContent<TUDivisionSettingsPage>(TUDivisionSettingsPage.GetCompanyPagePath());
            if (shouldDisplayUpdateMessage && _divisionLevelSettings != null && _companyLevelSettings != null)
            {
                if (divisionLevelSettings == null || !_divisionLevelSettings.SequenceEqual(divisionLevelSettings))
                    errorMessage += "Your Time's Up! Division Options have been updated.\n";
                if (companyLevelSettings == null || !_companyLevelSettings.SequenceEqual(companyLevelSettings))
                    errorMessage += "Your Time's Up! Company Options have been updated.\n";
            }
            _divisionLevelSettings = divisionLevelSettings;
            _companyLevelSettings = companyLevelSettings;

            // Clients whose trading entity has no price in the division options cannot be quoted.
            string[] tradingEntityTypes = _tuDivisionSettingsPage != null && _tuDivisionSettingsPage.QuoteOptions != null && _tuDivisionSettingsPage.QuoteOptions.TradingEntities != null
                ? _tuDivisionSettingsPage.QuoteOptions.TradingEntities.Select(t => t.Name).ToArray()
                : null;

            ChangeMode(new ClientSelectionModeController(this, _aI, true, DetailsProvider, ClientSelected, true,
                errorMessage, ClientOptionsProvider, new[]
                                                       {
                                                           CompanySettingsPage.GetPagePath(),
                                                           TUDivisionSettingsPage.GetCompanyPagePath(),
                                                           TUDivisionSettingsPage.GetPagePath()
                                                       }, tradingEntityTypes));
        }

        private byte[] ReadPageContent<T>(string path) where T : Page, new()
        {
            T page = _aI.PageRead<T>(this, path);
            return page != null ? page.Serialise() : null;
        }

        private List<TUQuotePage> ReadQuotePages()
        {
            return TUQuotePage.GetPagePaths(_aI, this).Select(p => _aI.PageRead<TUQuotePage>(this, p)).Where(p => p != null && !p.Deleted).ToList();
        }

        /// <summary>
        /// For example, 0 gives "0 quotes", 1 gives "1 quote" and 3 gives "3 quotes".
        /// </summary>
        private string DetailsProvider(ClientPage clientPage)
        {
            int quoteCount = 0;
            if (_clientDetails.ContainsKey(clientPage.ClientId))
                quoteCount = _clientDetails[clientPage.ClientId];
            return quoteCount + " quote" + (quoteCount != 1 ? "s" : "");
        }

        private void ClientOptionsProvider()
        {
            if (_tuDivisionSettingsPage == null)
                return;
            ChangeMode(new ModifyOptionsModeController(this, _aI, _companySettingsPage, _countryInfoPage, _tuDivisionSettingsPage, null,
                CanEditCompanyOptions, PelbeVelDomain, RelevantQuotePageFeatureCodes, AllowYourBusiness, AllowYourTax, AllowMRT, AllowSpecialProject,
                AllowPMI, AllowTotalAccountingSolutionServiceLevel, AllowTotalAccountingSolutionExtraGroup, true, NoSBInterfaceEnabled, ClientsModeOptionsResult));
        }

        /// <summary>
        /// The options screen has already put its options into the division page in memory and
        /// writes that page in the background, so the page is not read back here.
        /// </summary>
        private void ClientsModeOptionsResult(ModifyOptionsModeController.ChangeModeResult changeModeResult, bool documentChanged)
        {
            if (changeModeResult == ModifyOptionsModeController.ChangeModeResult.Return)
            {
                if (documentChanged)
                    CacheDocuments(_tuDivisionSettingsPage.QuoteOptions);
                SelectClient(false);
            }
            else
            {
                CopyOptions(changeModeResult);
                CacheDocuments(_tuDivisionSettingsPage.QuoteOptions);
                ClientOptionsProvider();
            }
        }

        /// <summary>
        /// Division to company writes the division options as the company options. Company to
        /// division gives the division page in memory a copy of the company options and writes it.
        /// Company to default writes the master options as the company options.
        /// </summary>
        private void CopyOptions(ModifyOptionsModeController.ChangeModeResult changeModeResult)
        {
            switch (changeModeResult)
            {
                case ModifyOptionsModeController.ChangeModeResult.ReloadDivisionToCompany:
                    _aI.PageWrite(this, TUDivisionSettingsPage.GetCompanyPagePath(), new TUDivisionSettingsPage(_tuDivisionSettingsPage), _companySettingsSummary);
                    break;
                case ModifyOptionsModeController.ChangeModeResult.ReloadCompanyToDivision:
                    TUDivisionSettingsPage companyPage = _aI.PageRead<TUDivisionSettingsPage>(this, TUDivisionSettingsPage.GetCompanyPagePath())
                        ?? _aI.PageRead<TUDivisionSettingsPage>(this, TUDivisionSettingsPage.GetMasterPagePath());
                    if (companyPage != null)
                    {
                        _tuDivisionSettingsPage.QuoteOptions = (QuoteOptions)DeepCopy(companyPage.QuoteOptions);
                        _tuDivisionSettingsPage.PageVersion = companyPage.PageVersion;
                        _aI.PageWrite(this, TUDivisionSettingsPage.GetPagePath(), _tuDivisionSettingsPage, _divisionSettingsSummary);
                        UpdateDivisionSettingsPage();
                    }
                    break;
                case ModifyOptionsModeController.ChangeModeResult.ReloadCompanyToDefault:
                    TUDivisionSettingsPage masterPage = _aI.PageRead<TUDivisionSettingsPage>(this, TUDivisionSettingsPage.GetMasterPagePath());
                    if (masterPage != null)
                        _aI.PageWrite(this, TUDivisionSettingsPage.GetCompanyPagePath(), new TUDivisionSettingsPage(masterPage), _companySettingsSummary);
                    break;
            }
        }

        #endregion Start

        #region Quotes

        /// <summary>
        /// A null clientPage comes back from a synchronise. Pages are then reloaded and the client
        /// list is shown with the update check turned on.
        /// </summary>
        private void ClientSelected(ClientPage clientPage)
        {
            if (clientPage != null)
            {
                _clientPage = clientPage;

                // Each item is named by the sections started, dated in local time, ticked once a
                // proposal was made, grouped by calendar year, and marked "QA" with the date once
                // the quote is accepted.
                var selectionItems = ReadQuotePages()
                    .Where(q => q.ClientId == clientPage.ClientId)
                    .Select(q => new SelectionItem<QuotePage>(q,
                        p => ((TUQuotePage)p).SectionsCompleted,
                        p => ((TUQuotePage)p).UIQuoteDate,
                        p => ((TUQuotePage)p).ProposalCompletedDate.HasValue && ((TUQuotePage)p).ProposalCompletedDate.Value != DateTime.MinValue,
                        null,
                        p => ((TUQuotePage)p).SelectionGroup,
                        p => ((TUQuotePage)p).IsQuoteAccepted ? "QA " + ((TUQuotePage)p).QuoteAcceptedDate.Value.ToString("d MMM yyyy") : ""))
                    .ToList();

                ChangeMode(new QuoteSelectionModeController(this, _aI, "Quotes For " + clientPage.UITitle, true, selectionItems, QuoteSelected));
            }
            else
            {
                LoadApplicationPages();
                if (_tuDivisionSettingsPage != null)
                    CacheDocuments(_tuDivisionSettingsPage.QuoteOptions);
                _tuQuotePage = null;
                SelectClient(true);
            }
        }

        /// <summary>
        /// LoadQuote with a null page makes a new quote from the division options; the quote menu
        /// writes it on entry. An existing quote is brought up to the latest page version and its
        /// own documents are cached.
        /// </summary>
        private void QuoteSelected(QuoteSelectionModeController.CompleteResult result, QuotePage quotePage)
        {
            switch (result)
            {
                case QuoteSelectionModeController.CompleteResult.LoadQuote:
                    if (quotePage == null)
                    {
                        if (_tuDivisionSettingsPage == null)
                            return;
                        _tuQuotePage = new TUQuotePage(_clientPage.ClientId, _clientPage.YearEnd ?? DateTime.MinValue, _clientPage.TradingEntity,
                            (QuoteOptions)DeepCopy(_tuDivisionSettingsPage.QuoteOptions), RelevantQuotePageFeatureCodes, UpdatePage.LatestPageVersion);
                    }
                    else
                    {
                        _tuQuotePage = (TUQuotePage)quotePage;
                        UpdateQuotePage();
                        CacheDocuments(_tuQuotePage.QuoteOptions);
                    }
                    ShowQuoteMenu();
                    break;
                case QuoteSelectionModeController.CompleteResult.DuplicateQuote:
                    if (quotePage != null)
                    {
                        var duplicate = new TUQuotePage((TUQuotePage)quotePage);
                        duplicate.WriteQuotePageToDisk(this, _aI, _clientPage.UITitle, TUQuotePage.NewPagePath(_aI, this));
                    }
                    // The quote list is rebuilt, so the duplicate appears in it.
                    ClientSelected(_clientPage);
                    break;
                case QuoteSelectionModeController.CompleteResult.ReturnToClients:
                    SelectClient(false);
                    break;
            }
        }

        private void UpdateQuotePage()
        {
            bool updated = false;
            QuoteOptions quoteOptions = _tuQuotePage.QuoteOptions;
            if (quoteOptions != null && UpdatePage.UpdatePageVersionAndOptions(_tuQuotePage, quoteOptions, YourTaxFeatureCode))
            {
                _tuQuotePage.QuoteOptions = quoteOptions;
                updated = true;
            }
            if (_tuQuotePage.QuoteFeatureCodes != null && _tuQuotePage.UpdateQuoteFeatures(RelevantQuotePageFeatureCodes))
                updated = true;
            if (updated)
                _tuQuotePage.WriteQuotePageToDisk(this, _aI, _clientPage.UITitle);
        }

        private void ShowQuoteMenu()
        {
            ChangeMode(new QuoteMenuModeController(this, _aI, _clientPage, _tuQuotePage, _countryInfoPage, true,
                AllowYourBusiness, AllowMRT, AllowSpecialProject, AllowYourTax, SalesTaxRegistered, RelevantQuotePageFeatureCodes, true, QuoteMenuResult));
        }

        /// <summary>
        /// A selected panel is routed by its tag: none for Your Business, otherwise the other
        /// project it shows.
        /// </summary>
        private void QuoteMenuResult(QuoteMenuModeController.ChangeModeResult result, PriceOptionQuoteMenuPanel panel)
        {
            switch (result)
            {
                case QuoteMenuModeController.ChangeModeResult.PanelSelected:
                    if (panel == null)
                        break;
                    if (panel.Tag == null)
                        ShowYourBusiness();
                    else if (panel.Tag is SpecialProject)
                        ShowSpecialProject((SpecialProject)panel.Tag);
                    else if (panel.Tag is MortgageReference)
                        ShowMortgageReference((MortgageReference)panel.Tag);
                    else if (panel.Tag is YourTaxInternal)
                        ShowYourTax((YourTaxInternal)panel.Tag);
                    break;
                case QuoteMenuModeController.ChangeModeResult.NewSpecialProject:
                    ShowSpecialProject(null);
                    break;
                case QuoteMenuModeController.ChangeModeResult.NewMortgageReference:
                    ShowMortgageReference(null);
                    break;
                case QuoteMenuModeController.ChangeModeResult.NewYourTax:
                    ShowYourTax(null);
                    break;
                case QuoteMenuModeController.ChangeModeResult.Proposal:
                    ChangeMode(new ProposalModeController(this, _aI, _clientPage, _tuQuotePage, _countryInfoPage, _companySettingsPage, true, ShowQuoteMenu));
                    break;
                case QuoteMenuModeController.ChangeModeResult.ReturnToQuotes:
                    ClientSelected(_clientPage);
                    break;
                case QuoteMenuModeController.ChangeModeResult.Options:
                    QuoteOptionsProvider();
                    break;
                case QuoteMenuModeController.ChangeModeResult.PanelsChanged:
                    ShowQuoteMenu();
                    break;
            }
        }

        private void ShowYourBusiness()
        {
            ChangeMode(new ModifyYourBusinessProjectModeController(this, _aI, _clientPage, _tuQuotePage, _countryInfoPage, _companySettingsPage,
                SalesTaxRegistered, RelevantQuotePageFeatureCodes, true, YourBusinessResult));
        }

        private void YourBusinessResult(ModifyYourBusinessProjectModeController.ChangeModeResult changeModeResult)
        {
            switch (changeModeResult)
            {
                case ModifyYourBusinessProjectModeController.ChangeModeResult.QuoteMenu:
                    ShowQuoteMenu();
                    break;
                case ModifyYourBusinessProjectModeController.ChangeModeResult.ShowExtras:
                    // Leaving the extras goes back to Your Business, which shows the chosen group.
                    ChangeMode(new ShowExtrasModeController(this, _aI, _tuQuotePage, _clientPage.UITitle, RelevantQuotePageFeatureCodes, true, ShowYourBusiness));
                    break;
            }
        }

        private void ShowSpecialProject(SpecialProject specialProject)
        {
            ChangeMode(new ModifySpecialProjectModeController(this, _aI, specialProject, _clientPage.UITitle, _tuQuotePage, _countryInfoPage, SalesTaxRegistered, true, ShowQuoteMenu));
        }

        private void ShowMortgageReference(MortgageReference mortgageReference)
        {
            ChangeMode(new ModifyMortgageReferenceModeController(this, _aI, mortgageReference, _clientPage.UITitle, _tuQuotePage, _countryInfoPage, SalesTaxRegistered, true, ShowQuoteMenu));
        }

        private void ShowYourTax(YourTaxInternal yourTax)
        {
            ChangeMode(new ModifyYourTaxModeController(this, _aI, yourTax, _clientPage.UITitle, _tuQuotePage, _countryInfoPage, SalesTaxRegistered, true, ShowQuoteMenu));
        }

        private void QuoteOptionsProvider()
        {
            ChangeMode(new ModifyOptionsModeController(this, _aI, _companySettingsPage, _countryInfoPage, _tuQuotePage, _clientPage,
                CanEditCompanyOptions, PelbeVelDomain, RelevantQuotePageFeatureCodes, AllowYourBusiness, AllowYourTax, AllowMRT, AllowSpecialProject,
                AllowPMI, AllowTotalAccountingSolutionServiceLevel, AllowTotalAccountingSolutionExtraGroup, true, NoSBInterfaceEnabled, QuoteMenuOptionsResult));
        }

        /// <summary>
        /// The options screen has put the edited options into the quote in memory. The quote is
        /// repriced and written unless it is accepted, and the documents its options name are
        /// cached when one of them changed.
        /// </summary>
        private void QuoteMenuOptionsResult(ModifyOptionsModeController.ChangeModeResult changeModeResult, bool documentChanged)
        {
            if (!_tuQuotePage.IsQuoteAccepted)
            {
                ModifyYourBusinessProjectModeController.UpdateYourBusinessTotal(_tuQuotePage);
                _tuQuotePage.WriteQuotePageToDisk(this, _aI, _clientPage.UITitle);
            }
            if (documentChanged)
                CacheDocuments(_tuQuotePage.QuoteOptions);

            if (changeModeResult == ModifyOptionsModeController.ChangeModeResult.Return)
            {
                ShowQuoteMenu();
            }
            else
            {
                CopyOptions(changeModeResult);
                QuoteOptionsProvider();
            }
        }

        #endregion

        #region Documents

        /// <summary>
        /// Registers every document id named in the options as cached: the FPA, payment and print
        /// templates, and the documents of trading entities, accounting systems, service levels
        /// and extra items.
        /// </summary>
        private void CacheDocuments(QuoteOptions options)
        {
            if (options == null)
                return;
            var documentIds = new List<int>
            {
                options.SpecialProjectFPATemplateDocumentId, options.DirectDebitTemplateDocumentId,
                options.StandingOrderTemplateDocumentId, options.PrintPriceListsTemplateDocumentId,
                options.PrintWorkingsTemplateDocumentId, options.MortgageReferenceFPATemplateDocumentId,
                options.YourTaxFPATemplateDocumentId
            };
            if (options.TradingEntities != null)
                documentIds.AddRange(options.TradingEntities.Select(t => t.FPADocumentId));
            if (options.AccountingSystems != null)
                documentIds.AddRange(options.AccountingSystems.Select(a => a.RelatedDocumentId));
            if (options.ServiceLevelCollections != null)
                documentIds.AddRange(options.ServiceLevelCollections.Where(c => c.ServiceLevels != null).SelectMany(c => c.ServiceLevels).Select(l => l.RelatedDocumentId));
            if (options.ExtraGroups != null)
                documentIds.AddRange(options.ExtraGroups.Where(g => g.Categories != null).SelectMany(g => g.Categories).Where(c => c.Items != null).SelectMany(c => c.Items).Select(i => i.RelatedDocumentId));
            // Zero means no document.
            _aI.SetCachedDocuments(this, documentIds.Where(i => i != 0).Distinct().ToArray());
        }

        #endregion

        #region Deep Copy

        private static object DeepCopy(object o, Dictionary<object, object> copies)
        {
            if (o == null)
                return null;
            Type type = o.GetType();
            if (type.IsPrimitive || type.IsEnum || o is string || o is decimal || o is DateTime || o is Guid || o is TimeSpan || o is Delegate || o is Type)
                return o;

            object copy;
            if (copies.TryGetValue(o, out copy))
                return copy;

            if (type.IsArray)
            {
                var array = (Array)o;
                var arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                copies.Add(o, arrayCopy);
                for (int i = 0; i < array.Length; i++)
                    arrayCopy.SetValue(DeepCopy(array.GetValue(i), copies), i);
                return arrayCopy;
            }

            copy = FormatterServices.GetUninitializedObject(type);
            copies.Add(o, copy);
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, DeepCopy(field.GetValue(o), copies));
            }
            return copy;
        }

        private class ReferenceComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        #endregion
    }

    #endregion
}
