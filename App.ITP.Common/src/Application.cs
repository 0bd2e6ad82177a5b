/*
 * Runs the app as a chain of screens, each driven by a mode controller. Start loads the settings
 * pages from the host interface. The user then picks a client, then one of that client's
 * illustrations, then a menu that leads to the data entry, results, summary, pricing, proposal and
 * options screens. Every controller built here is given a callback on this class, and that
 * callback builds and enters the next controller through ChangeMode. The fields hold the loaded
 * settings pages, the chosen client page and the current illustration page, so the pages must be
 * loaded before a client is chosen, and a client before an illustration.
 */
using AF.Common;
using App.ITP.Common.DataEntryMode;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using App.ITP.Common.IllustrationMenuMode;
using App.ITP.Common.ModifyOptionsMode;
using App.ITP.Common.Pages;
using App.ITP.Common.PricingMode;
using App.ITP.Common.ProposalMode;
using App.ITP.Common.ResultsMode;
using App.ITP.Common.SummaryMode;
using App.ITP.Common.TaxCalculations;
using Lib.Common;
using Lib.Common.Externals;
using Lib.Common.Modes;
using Lib.Common.Pages;
using Lib.Common.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace App.ITP.Common {

    #region Application

    /// <summary>
    /// Entry point the host drives. The UI setter must run before GetEditions or Start, because
    /// both go through _uI. Start(aI) must run before anything that uses _aI.
    /// </summary>
    public class Application : IApplication, IITPApplication
    {

        #region Constants

        public static readonly Hint IllegalDividendHint = new Hint("Warning: Illegal Dividend", "Based on the data you have entered the dividend will be illegal.  Either change the numbers you have entered into the Data Entry section or use the slider bar on the Summary screen to alter the mix of salary and dividend.");
        /// <summary>
        /// The menu routing in IllustrationMenuResult compares panel button titles to these
        /// strings, so renaming one changes which screen a panel opens.
        /// </summary>
        public const string DataEntryTitle = "Data Entry";
        public const string ResultsTitle = "Results";
        public const string SummaryTitle = "Summary";
        public const string PricingTitle = "Pricing";
        public const string ProposalTitle = "Proposal";
        public const string FiveStarServiceName = "5 star";
        public const string FourStarServiceName = "4 star";
        public const string ThreeStarServiceName = "3 star";

        #endregion

        #region Fields

        /// <summary>
        /// The host interface arrives later through Start, and the UI through the UI setter.
        /// </summary>
        public Application()
        {
            _aI = null;
            _uI = null;
            _currentModeController = null;
        }

        /// <summary>
        /// Typed as the app-specific UI. The setter casts to it, so a UI that does not implement
        /// IITPUserInterface throws InvalidCastException on assignment.
        /// </summary>
        private IITPUserInterface _uI;
        private IApplicationInterface _aI;
        /// <summary>
        /// The controller whose screen is showing now. ChangeMode detaches its UI before it
        /// installs a replacement.
        /// </summary>
        private IModeController _currentModeController;

        /// <summary>
        /// Client chosen in ClientSelected. Later screens are built from it, and new illustrations
        /// take their client id and trading entity from it.
        /// </summary>
        private ClientPage _clientPage;
        /// <summary>
        /// Illustration being worked on. IllustrationSelected sets it, ClientSelected(null) clears
        /// it, and TaxCalculator reads its tax year.
        /// </summary>
        private ITPIllustrationPage _itpIllustrationPage;
        private CountryInfoPage _countryInfoPage;
        private AppGlobalInfoPage _appGlobalInfoPage;
        private CompanySettingsPage _companySettingsPage;
        /// <summary>
        /// Division settings loaded by LoadApplicationPages. New illustrations take their options
        /// and tax year from this page.
        /// </summary>
        private ITPDivisionSettingsPage _itpDivisionSettingsPage;
        /// <summary>
        /// Division- and company-level pages read by the previous SelectClient call. The next call
        /// compares against them to tell whether the stored settings changed.
        /// </summary>
        private ITPDivisionSettingsPage _divisionLevelSettingsPage;
        private ITPDivisionSettingsPage _companyLevelSettingsPage;
        private HMRCPage _hmrc;
        private ITPGlobalInfoPage _globalInfoPage;

        /// <summary>
        /// Maps ClientId to the number of non-deleted illustrations. SelectClient rebuilds it each
        /// time and DetailsProvider reads it.
        /// </summary>
        private Dictionary<string, int> _clientDetails;

        #endregion

        #region Public Interfaces

        /// <summary>
        /// Builds a Guid from the same literal on every call, so the id is constant.
        /// </summary>
        public Guid AppId
        {
            get { return new Guid("{AC3AEB9F-64E5-4B96-979F-6EDB3DF6D217}"); }
        }

        public IUserInterface UI
        {
            get { return _uI; }
            set { _uI = (IITPUserInterface)value; }
        }

        /// <summary>
        /// Returns a single edition. It is enabled when the feature codes contain 0, and the icon
        /// is requested with the opposite flag. For example, codes {3, 0} give enabled true and
        /// GetApplicationIcon(false), while an empty array gives enabled false and
        /// GetApplicationIcon(true).
        /// </summary>
        public Edition[] GetEditions(int[] featureCodes)
        {
            return new Edition[]
            {
                new Edition("ITP", "Show the tax savings and benefits of incorporating your client's business", featureCodes.Contains(0), _uI.GetApplicationIcon(!featureCodes.Contains(0)))
            };
        }

        /// <summary>
        /// _aI must be stored first because the private Start reads it. Starting the UI before that
        /// lets the alerts and the first mode show on a running UI.
        /// </summary>
        public void Start(IApplicationInterface aI)
        {
            _aI = aI;
            _uI.ShowAlert("Preparing your settings and data for use. Please wait a moment.");
            _uI.Start(this);
            Start();
        }

        /// <summary>
        /// After this, _aI is null, so Deactivated and any mode change need a new Start first.
        /// </summary>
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
        /// Evaluated on every access. It picks the lookup table whose Year equals the current
        /// illustration's tax year. If no table matches, it takes the last table in list order,
        /// whatever its year. It needs _itpIllustrationPage set and a non-empty LookupTable,
        /// because Last() throws on an empty sequence.
        /// </summary>
        private ITaxCalculator TaxCalculator
        {
            get
            {
                return
                
                
                    (_globalInfoPage.LookupTable.FirstOrDefault(table => table.Year == _itpIllustrationPage.HMRC.Year) ?? _globalInfoPage.LookupTable.Last()).TaxCalculator;
            }
        }

        /// <summary>
        /// Swaps the screen to a new controller. The old controller's UI is handed to _uI.LeaveMode
        /// and cleared. The new controller gets its UI from _uI.EnterMode and only then runs
        /// Execute, so Execute can rely on UI being set.
        /// </summary>
        private void ChangeMode<TModeUserInterface>(ModeController<TModeUserInterface> controller) where TModeUserInterface : class, IModeUserInterface
        {
            if (_currentModeController != null)
            {
                // The current controller is held only as IModeController, and its UI property type
                // depends on the generic argument, so the property is reached by reflection.
                PropertyInfo uIProperty = _currentModeController.GetType().GetProperty("UI");
                IModeUserInterface modeUserInterface = (IModeUserInterface)uIProperty.GetValue(_currentModeController);
                _uI.LeaveMode(modeUserInterface);
                // Clears the property so the old controller no longer holds the mode UI it has
                // left.
                uIProperty.SetValue(_currentModeController, null);
                _currentModeController = null;
            }
            _currentModeController = controller;
            // The "as" cast leaves UI null when EnterMode returns something other than
            // TModeUserInterface.
            controller.UI = _uI.EnterMode(controller) as TModeUserInterface;
            controller.Execute();
        }

        #endregion

        #region Start

        /// <summary>
        /// When the division settings page does not exist yet, the host is first asked to
        /// synchronise, passing an empty string list and the dashboard id, before the pages are
        /// read. Either way, the pages are then reloaded, documents are cached and the client list
        /// opens.
        /// </summary>
        private void Start()
        {
            if (!_aI.PageExists(this, ITPDivisionSettingsPage.GetDivisionPagePath()))
            {
                _uI.ShowAlert("Preparing your settings and data for use. Please wait a moment.");
                _aI.Synchronise(this, true, new string[] { }, new Guid[] { Utils.DashboardGuid });
                LoadApplicationPages();
                LoadApplicationPages();
                // LoadApplicationPages can return before reading the division page, so the field
                // may be null here.
                if (_itpDivisionSettingsPage != null)
                    CacheDocuments(_itpDivisionSettingsPage.IllustrationOptions);
                _uI.HideAlert();
            }

            _uI.ShowAlert("Updating your settings. Please wait a moment.");
            LoadApplicationPages();
            if (_itpDivisionSettingsPage != null)
                CacheDocuments(_itpDivisionSettingsPage.IllustrationOptions);
            _uI.HideAlert();
            // Passing false means the startup client list shows no "options updated" message.
            SelectClient(false);
        }

        /// <summary>
        /// Reads the settings pages into the fields, in order: country and global info, company
        /// settings, global info, tax data, then division settings. A missing company settings
        /// master, tax page or division master ends the method early. Fields after that point keep
        /// whatever the previous load left, which is null on the first load.
        /// </summary>
        private void LoadApplicationPages()
        {
            _countryInfoPage = _aI.PageRead<CountryInfoPage>(this, CountryInfoPage.GetPagePath());
            _appGlobalInfoPage = _aI.PageRead<AppGlobalInfoPage>(this, AppGlobalInfoPage.GetPagePath());
            
            _companySettingsPage = _aI.PageRead<CompanySettingsPage>(this, CompanySettingsPage.GetPagePath());
            // A missing local company settings page is created from the master page. The new page
            // is written and then read back, so the field holds the stored page.
            if (_companySettingsPage == null)
            {
                CompanySettingsPage companySettingsMasterPage = _aI.PageRead<CompanySettingsPage>(this, CompanySettingsPage.GetMasterPagePath());
                if (companySettingsMasterPage == null)
                    return;
                _aI.PageWrite(this, CompanySettingsPage.GetPagePath(), new CompanySettingsPage(companySettingsMasterPage), "Company Settings");
                _companySettingsPage = _aI.PageRead<CompanySettingsPage>(this, CompanySettingsPage.GetPagePath());
            }
            
            // A missing global info page is replaced by a new empty page instead of null, so later
            // code can read its lookup tables.
            _globalInfoPage = _aI.PageRead<ITPGlobalInfoPage>(this, ITPGlobalInfoPage.GetPagePath()) ?? new ITPGlobalInfoPage();
            // The tax data is read only from its master path.
            _hmrc = _aI.PageRead<HMRCPage>(this, HMRCPage.GetMasterPagePath());
            if (_hmrc == null)
                return;

            _itpDivisionSettingsPage = _aI.PageRead<ITPDivisionSettingsPage>(this, ITPDivisionSettingsPage.GetDivisionPagePath());
            // When no division page exists, one is seeded. If there is no company-level page
            // either, the division and company pages are both written from the division master. If
            // a company page exists, the division page is copied from it.
            if (_itpDivisionSettingsPage == null)
            {
                ITPDivisionSettingsPage divisionMasterPage = _aI.PageRead<ITPDivisionSettingsPage>(this, ITPDivisionSettingsPage.GetMasterPagePath());
                if (divisionMasterPage == null)
                {
                    return;
                }

                ITPDivisionSettingsPage companyPage = _aI.PageRead<ITPDivisionSettingsPage>(this, ITPDivisionSettingsPage.GetCompanyPagePath());
                if (companyPage == null)
                {
                    _aI.PageWrite(this, ITPDivisionSettingsPage.GetDivisionPagePath(), new ITPDivisionSettingsPage(divisionMasterPage), ITPDivisionSettingsPage.GetSummary(true));
                    _aI.PageWrite(this, ITPDivisionSettingsPage.GetCompanyPagePath(), new ITPDivisionSettingsPage(divisionMasterPage), ITPDivisionSettingsPage.GetSummary(false));
                }

                // Only reached when a company page existed before this method. The PageExists
                // check avoids overwriting a division page that is already stored.
                if (companyPage != null && !_aI.PageExists(this, ITPDivisionSettingsPage.GetDivisionPagePath()))
                {
                    _aI.PageWrite(this, ITPDivisionSettingsPage.GetDivisionPagePath(), new ITPDivisionSettingsPage(companyPage),
                                        ITPDivisionSettingsPage.GetSummary(true));
                }

                // Read back so the field holds whatever was written to the division path.
                _itpDivisionSettingsPage = _aI.PageRead<ITPDivisionSettingsPage>(this, ITPDivisionSettingsPage.GetDivisionPagePath());

            }
        }

        /// <summary>
        /// Rebuilds the per-client illustration counts and compares the stored settings with the
        /// previous snapshot. It then opens client selection with this class's details, selection
        /// and options callbacks.
        /// </summary>
        private void SelectClient(bool shouldDisplayUpdateMessage)
        {
            _clientDetails = new Dictionary<string, int>();
            // Reads every illustration page to count them, so the cost grows with the number of
            // stored illustrations.
            List<ITPIllustrationPage> iPs = ITPIllustrationPage.GetPagePaths(_aI, this)
                .Select(t => _aI.PageRead<ITPIllustrationPage>(this, t)).Where(p => !p.Deleted).ToList();
            foreach (ITPIllustrationPage iP in iPs)
            {
                // Counting example: non-deleted pages with client ids A, A, B give {A: 2, B: 1}.
                if (_clientDetails.ContainsKey(iP.ClientId))
                    _clientDetails[iP.ClientId] += 1;
                else
                    _clientDetails.Add(iP.ClientId, 1);
            }

            string errorMessage = "";
            ITPDivisionSettingsPage divisionLevelSettingsPage = _aI.PageRead<ITPDivisionSettingsPage>(this, ITPDivisionSettingsPage.GetDivisionPagePath());
            ITPDivisionSettingsPage companyLevelSettingsPage = _aI.PageRead<ITPDivisionSettingsPage>(this, ITPDivisionSettingsPage.GetCompanyPagePath());
            // The comparison runs only when asked and when earlier snapshots exist. The first call
            // after start has null snapshots, so it never reports a change.
            if (shouldDisplayUpdateMessage && _divisionLevelSettingsPage != null && _companyLevelSettingsPage != null)
            {
                if (!_divisionLevelSettingsPage.Equals(divisionLevelSettingsPage))
                    errorMessage += "Your ITP Division Options have been updated.\n";
                if (!_companyLevelSettingsPage.Equals(companyLevelSettingsPage))
                    errorMessage += "Your ITP Company Options have been updated.\n";
            }
            // The snapshots are always replaced, so a change is reported once and not again on the
            // next call.
            _divisionLevelSettingsPage = divisionLevelSettingsPage;
            _companyLevelSettingsPage = companyLevelSettingsPage;

            ChangeMode(new ClientSelectionModeController(this, _aI, true, DetailsProvider, ClientSelected, true,
                errorMessage, ClientOptionsProvider, new[]
                                                       {
                                                           CompanySettingsPage.GetPagePath(),
                                                           ITPDivisionSettingsPage.GetCompanyPagePath(),
                                                           ITPDivisionSettingsPage.GetDivisionPagePath()
                                                       }, null));
        }

        /// <summary>
        /// Clients with no entry count as 0, and the plural depends on the count. For example, 0
        /// gives "0 illustrations", 1 gives "1 illustration" and 2 gives "2 illustrations".
        /// </summary>
        private string DetailsProvider(ClientPage clientPage)
        {
            int illustrationCount = 0;
            if (_clientDetails.ContainsKey(clientPage.ClientId))
                illustrationCount = _clientDetails[clientPage.ClientId];
            return illustrationCount + " illustration" + (illustrationCount != 1 ? "s" : "");
        }

        /// <summary>
        /// Opens the client-level options screen from the loaded settings pages. It needs
        /// _appGlobalInfoPage loaded, because it reads PelbeVelDomain from it.
        /// </summary>
        private void ClientOptionsProvider()
        {
            ChangeMode(new ModifyOptionsModeController(this, _aI,
                                                       _companySettingsPage, 
                                                       _countryInfoPage, _itpDivisionSettingsPage, _hmrc, _globalInfoPage, _appGlobalInfoPage.PelbeVelDomain, ClientsModeOptionsResult));
        }

        /// <summary>
        /// Back reloads the pages, re-caches the division documents and returns to the client list.
        /// Reload reloads the pages and reopens the options screen on the fresh data. Any other
        /// result leaves the options screen in place.
        /// </summary>
        private void ClientsModeOptionsResult(ModifyOptionsModeController.ChangeModeResult changeModeResult)
        {
            switch (changeModeResult)
            {
                case ModifyOptionsModeController.ChangeModeResult.Back:
                    LoadApplicationPages();
                    CacheDocuments(_itpDivisionSettingsPage.IllustrationOptions);
                    SelectClient(false);
                    break;
                case ModifyOptionsModeController.ChangeModeResult.Reload:
                    LoadApplicationPages();
                    ClientOptionsProvider();
                    break;
            }
        }

        #endregion Start

        #region Illustrations

        #region ClientPage Selected

        /// <summary>
        /// A non-null page opens that client's illustration list. Null returns to the client list
        /// after reloading the settings, with the update check enabled.
        /// </summary>
        private void ClientSelected(ClientPage clientPage)
        {
            if (clientPage != null)
            {
                _clientPage = clientPage;

                // Builds one selection item per illustration of this client. The date is shown in
                // local time as "d MMMM yyyy". The completed flag is set only when
                // ProposalCompletedDate holds a value other than DateTime.MinValue. The tag reads
                // "IA " plus the accepted date as "d MMM yyyy", or is empty when no accepted date
                // is set. Deleted pages are filtered out after the items are built.
                var selectionItems =
                    ITPIllustrationPage.GetPagePaths(_aI, this)
                        .Select(t => _aI.PageRead<ITPIllustrationPage>(this, t))
                        .Where(t => t.ClientId == clientPage.ClientId).Select(
                            t => new SelectionItem<QuotePage>(t,
                                                              p => ((ITPIllustrationPage)p).SectionsCompleted,
                                                              p =>
                                                              p.LocalDateTime.ToLocalTime().ToString("d MMMM yyyy"),
                                                              p =>
                                                              ((ITPIllustrationPage)p).ProposalCompletedDate.
                                                                  HasValue
                                                              &&
                                                              ((ITPIllustrationPage)p).
                                                                  ProposalCompletedDate.Value !=
                                                              DateTime.MinValue, null,
                                                              p =>
                                                              ((ITPIllustrationPage)p).
                                                                  SelectionGroup,
                                                              p =>
                                                              (((ITPIllustrationPage)p).
                                                                   IllustrationAcceptedDate ?? DateTime.MinValue) ==
                                                              DateTime.MinValue
                                                                  ? ""
                                                                  :
                                                              "IA " +
                                                              ((ITPIllustrationPage)p).
                                                                  IllustrationAcceptedDate.Value.ToString(
                                                                      "d MMM yyyy"))).Where(q => !q.Item.Deleted).ToList();

                ChangeMode(new
                               QuoteSelectionModeController(
                               this, _aI,
                               "Illustrations For " + clientPage.UITitle, true,
                               selectionItems, IllustrationSelected));
            }
            else
            {
                // Drops the current illustration so nothing from the previous client carries over.
                // SelectClient(true) then reports any settings change found in the reloaded pages.
                LoadApplicationPages();
                _itpIllustrationPage = null;
                SelectClient(true);
            }
        }

        #endregion

        #region Illustration Selected

        /// <summary>
        /// New with a null page creates and saves a new illustration. New with an existing page
        /// reuses it, which is how every "Menu" callback returns to the illustration menu.
        /// Duplicate asks for a tax year and saves a copy. Back returns to the client list.
        /// </summary>
        private void IllustrationSelected(QuoteSelectionModeController.CompleteResult result, QuotePage quotePage)
        {
            switch (result)
            {
                case QuoteSelectionModeController.CompleteResult.New:
                    if (quotePage == null)
                    {
                        // A new illustration takes the chosen client's id and trading entity, an
                        // empty project, options from the division settings through Copy(), and
                        // the tax year those settings select. It is written to a new page path
                        // straight away.
                        _itpIllustrationPage = new ITPIllustrationPage(_clientPage.ClientId, _clientPage.TradingEntity);
                        _itpIllustrationPage.Project = new InternalProject();

                        _itpIllustrationPage.Options = _itpDivisionSettingsPage.IllustrationOptions.Copy();
                        _itpIllustrationPage.HMRC = _itpDivisionSettingsPage.GetSelectedHMRCYear(_hmrc, _globalInfoPage);

                        _aI.PageWrite(this, ITPIllustrationPage.NewPagePath(),
                                      _itpIllustrationPage, _itpIllustrationPage.GetSummary(_clientPage));
                    }
                    else
                    {
                        _itpIllustrationPage = (ITPIllustrationPage)quotePage;
                        // An existing illustration carries its own options, so its documents are
                        // cached again before its menu opens.
                        CacheDocuments(_itpIllustrationPage.Options);
                    }
                    // TaxCalculator is read here, after _itpIllustrationPage is set, so it matches
                    // this illustration's tax year.
                    ChangeMode(new IllustrationMenuModeController(this, _aI, _clientPage, _countryInfoPage,
                                                                      _itpIllustrationPage, TaxCalculator, true,
                                                                      IllustrationMenuResult));
                    break;
                case QuoteSelectionModeController.CompleteResult.Duplicate:
                    // "Exact Copy" has a null tag, which keeps the original tax year. Every other
                    // option carries an available tax year whose defaults are applied to the copy.
                    var options = new List<DuplicateOption>() { new DuplicateOption("Exact Copy", null) };
                    options.AddRange(_globalInfoPage.GetAvailableYears(_hmrc).Select(hmrcYear => new DuplicateOption("Restore To " + hmrcYear.Year + " Defaults", hmrcYear)));

                    // The callback runs when the user answers, not during this call. It builds the
                    // copy, writes it to a new page path, and reopens the list so the copy
                    // appears.
                    _uI.AskUser("Select Tax Year", options.ToArray(), duplicateOption =>
                        {
                            var duplicate = new ITPIllustrationPage((ITPIllustrationPage)quotePage);
                            if (duplicateOption.Tag != null)
                                duplicate.HMRC = (HMRCYear)duplicateOption.Tag;

                            if (quotePage != null)
                                _aI.PageWrite(this, ITPIllustrationPage.NewPagePath(),
                                duplicate, duplicate.GetSummary(_clientPage));

                            ClientSelected(_clientPage);
                        });
                    break;
                case QuoteSelectionModeController.CompleteResult.Back:
                    SelectClient(false);
                    break;
            }
        }

        /// <summary>
        /// PanelSelected opens the screen whose title matches the panel's button title, and a title
        /// matching none of them does nothing. ReturnToIllustrations reopens the list. Options
        /// opens the illustration-level options screen. Only PanelSelected reads panel, so the
        /// other cases accept null.
        /// </summary>
        private void IllustrationMenuResult(IllustrationMenuModeController.ChangeModeResult result,
                                            IIllustrationMenuPanel panel)
        {
            switch (result)
            {
                case IllustrationMenuModeController.ChangeModeResult.PanelSelected:
                    if (panel.ButtonTitle == DataEntryTitle)
                    {
                        ChangeMode(new DataEntryModeController(this, _aI, _clientPage, _countryInfoPage,
                                                               _itpIllustrationPage,
                                                               DataEntryResult));
                    }
                    else if (panel.ButtonTitle == ResultsTitle)
                    {
                        ChangeMode(new ResultModeController(this, _aI, _clientPage, _countryInfoPage, _itpIllustrationPage, TaxCalculator, ResultModeResult));
                    }
                    else if (panel.ButtonTitle == SummaryTitle)
                    {
                        ChangeMode(new SummaryModeController(this, _aI, _countryInfoPage, _clientPage, _itpIllustrationPage, _itpIllustrationPage.SummaryInput, TaxCalculator, SummaryResult));
                    }
                    else if (panel.ButtonTitle == PricingTitle)
                    {
                        ChangeMode(new PricingModeController(this, _aI, _countryInfoPage, _clientPage, _itpIllustrationPage, TaxCalculator, PricingComplete));
                    }
                    else if (panel.ButtonTitle == ProposalTitle)
                    {
                        ChangeMode(new ProposalModeController(this, _aI, _clientPage, _countryInfoPage, _companySettingsPage, _itpIllustrationPage, TaxCalculator, ProposalComplete));
                    }
                    break;
                case IllustrationMenuModeController.ChangeModeResult.ReturnToIllustrations:
                    ClientSelected(_clientPage);
                    break;
                case IllustrationMenuModeController.ChangeModeResult.Options:
                    ChangeMode(new ModifyOptionsModeController(this, _aI,
                                                               _companySettingsPage, 
                                                                _countryInfoPage, _clientPage, _itpIllustrationPage, TaxCalculator, _appGlobalInfoPage.PelbeVelDomain, IllustrationMenuOptionsComplete));
                    break;
            }
        }

        /// <summary>
        /// Back re-caches the illustration's options, which may have changed, and reopens the menu
        /// for the same illustration. Reload reloads the pages and reopens the options screen
        /// through IllustrationMenuResult with a null panel.
        /// </summary>
        private void IllustrationMenuOptionsComplete(ModifyOptionsModeController.ChangeModeResult changeModeResult)
        {
            switch (changeModeResult)
            {
                case ModifyOptionsModeController.ChangeModeResult.Back:
                    CacheDocuments(_itpIllustrationPage.Options);
                    IllustrationSelected(QuoteSelectionModeController.CompleteResult.New, _itpIllustrationPage);
                    break;
                case ModifyOptionsModeController.ChangeModeResult.Reload:
                    LoadApplicationPages();
                    IllustrationMenuResult(IllustrationMenuModeController.ChangeModeResult.Options, null);
                    break;
            }
        }

        /// <summary>
        /// Menu reopens the menu through IllustrationSelected with the current, non-null page, so
        /// no new illustration is created. The other results move straight to the next screen.
        /// </summary>
        private void DataEntryResult(DataEntryModeController.ChangeModeResult changeModeResult)
        {
            switch (changeModeResult)
            {
                case DataEntryModeController.ChangeModeResult.Menu:
                    IllustrationSelected(QuoteSelectionModeController.CompleteResult.New, _itpIllustrationPage);
                    break;
                case DataEntryModeController.ChangeModeResult.Results:
                    ChangeMode(new ResultModeController(this, _aI, _clientPage, _countryInfoPage, _itpIllustrationPage, TaxCalculator, ResultModeResult));
                    break;
                case DataEntryModeController.ChangeModeResult.Summary:
                    ChangeMode(new SummaryModeController(this, _aI, _countryInfoPage, _clientPage, _itpIllustrationPage, _itpIllustrationPage.SummaryInput, TaxCalculator, SummaryResult));
                    break;
            }
        }

        /// <summary>
        /// Same routing pattern as DataEntryResult. Menu goes back through IllustrationSelected,
        /// and the other cases enter the named screen.
        /// </summary>
        private void ResultModeResult(ResultModeController.ChangeModeResult changeModeResult)
        {
            switch (changeModeResult)
            {
                case ResultModeController.ChangeModeResult.Menu:
                    IllustrationSelected(QuoteSelectionModeController.CompleteResult.New, _itpIllustrationPage);
                    break;
                case ResultModeController.ChangeModeResult.DataEntry:
                    ChangeMode(new DataEntryModeController(this, _aI, _clientPage, _countryInfoPage, _itpIllustrationPage,
                                                           DataEntryResult));
                    break;
                case ResultModeController.ChangeModeResult.Summary:
                    ChangeMode(new SummaryModeController(this, _aI, _countryInfoPage, _clientPage, _itpIllustrationPage, _itpIllustrationPage.SummaryInput, TaxCalculator, SummaryResult));
                    break;
            }
        }

        /// <summary>
        /// Menu goes back to the menu, and DataEntry or Pricing switch screens. Any other result
        /// leaves the summary screen showing.
        /// </summary>
        private void SummaryResult(SummaryModeController.ChangeModeResult changeModeResult)
        {
            switch (changeModeResult)
            {
                case SummaryModeController.ChangeModeResult.Menu:
                    IllustrationSelected(QuoteSelectionModeController.CompleteResult.New, _itpIllustrationPage);
                    break;
                case SummaryModeController.ChangeModeResult.DataEntry:
                    ChangeMode(new DataEntryModeController(this, _aI, _clientPage, _countryInfoPage,
                                                               _itpIllustrationPage,
                                                               DataEntryResult));
                    break;
                case SummaryModeController.ChangeModeResult.Pricing:
                    ChangeMode(new PricingModeController(this, _aI, _countryInfoPage, _clientPage, _itpIllustrationPage, TaxCalculator, PricingComplete));
                    break;
            }
        }

        /// <summary>
        /// Only Menu is handled. Any other result leaves the pricing screen in place.
        /// </summary>
        private void PricingComplete(PricingModeController.ChangeModeResult changeModeResult)
        {
            if (changeModeResult == PricingModeController.ChangeModeResult.Menu)
            {
                IllustrationSelected(QuoteSelectionModeController.CompleteResult.New, _itpIllustrationPage);
            }
        }

        /// <summary>
        /// Only Menu is handled, returning to the menu for the same illustration.
        /// </summary>
        private void ProposalComplete(ProposalModeController.ChangeModeResult changeModeResult)
        {
            if (changeModeResult == ProposalModeController.ChangeModeResult.Menu)
            {
                IllustrationSelected(QuoteSelectionModeController.CompleteResult.New, _itpIllustrationPage);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Passes the options' 32 document IDs to the host as one array. A document ID added to
        /// IllustrationOptions is cached only if it is also listed here.
        /// </summary>
        private void CacheDocuments(IllustrationOptions options)
        {
            _aI.SetCachedDocuments(this, new[]
            {
                options.FiveStarCapDocumentID, options.FiveStarLegalDocumentID,
                options.FourStarCapDocumentID, options.FourStarLegalDocumentID,
                options.ThreeStarCapDocumentID, options.ThreeStarLegalDocumentID,
                options.GoodwillDocumentId, options.ShortReportDocumentID,
                options.LiabilityTimelineDocumentID, options.OptionalExtrasDocumentID,
                options.WorkingsSelfEmployedFirstPartDocumentID, options.WorkingsSelfEmployedSecondPartDocumentID,
                        options.WorkingsSelfEmployedThirdPartDocumentID,  options.WorkingsSalaryRouteFirstPartDocumentID,
                options.WorkingsSalaryRouteSecondPartDocumentID,  options.WorkingsSalaryRouteThirdPartDocumentID,
                options.WorkingsDividendRouteFirstPartDocumentID,  options.WorkingsDividendRouteSecondPartDocumentID,
                        options.WorkingsDividendRouteThirdPartDocumentID,  options.WorkingsYourRouteFirstPartDocumentID,
                options.WorkingsYourRouteSecondPartDocumentID,  options.WorkingsYourRouteThirdPartDocumentID,
                options.WorkingsGoodwillFirstPartDocumentID,  options.WorkingsGoodwillSecondPartDocumentID,
                        options.WorkingsGoodwillThirdPartDocumentID, options.GoodwillReportDocumentID,
                options.LongReportBringInPartnerDocumentID,  options.LongReportNoActionDocumentID,
                options.LongReportDocumentID, options.FPADocumentID, 
                options.DirectDebitDocumentID, options.StandingOrderDocumentID
            }
                );
        }
        #endregion
    }

}
