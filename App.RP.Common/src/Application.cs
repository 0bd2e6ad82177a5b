/*
 * Runs the RP application: starting it synchronises pages on first use, loads the settings pages
 * and seeds any missing ones from company or master copies, registers the template documents as
 * cached, and opens the client list. Each mode controller is created with one of this class's
 * methods as its completion callback. That method picks the next controller and passes it to
 * ChangeMode, so only one mode is active at a time. The client, illustration and settings page
 * fields are the state these callbacks share, and later modes read them. _clientPage must
 * therefore be set before any illustration mode runs, and _clientDetails must be filled before the
 * client list asks DetailsProvider for a count.
 */
using AF.Common;
using App.RP.Common.Internal;
using App.RP.Common.ModifyEntryDataMode;
using App.RP.Common.ModifyOptionsMode;
using App.RP.Common.Pages;
using App.RP.Common.ShowCustomSolutionMode;
using App.RP.Common.ShowIllustrationMode;
using App.RP.Common.ShowPricesMode;
using App.RP.Common.ShowProposalMode;
using App.RP.Common.ShowYourSolutionMode;
using Lib.Common.Externals;
using Lib.Common.Modes;
using Lib.Common.Pages;
using Lib.Common.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace App.RP.Common
{
    /// <summary>
    /// Entry object of the RP (Remuneration Planning) application. It loads and seeds the
    /// settings pages, caches the template documents and moves between the modes one at a time:
    /// clients, illustrations, the illustration screen and from there data entry, your solutions,
    /// custom solution, prices, proposal and options.
    /// </summary>
    public class Application : IApplication, IRPApplication
    {
        #region Fields

        /// <summary>
        /// Every reference starts null, so the UI property must be set before GetEditions or Start
        /// is called, because both use _uI directly.
        /// </summary>
        public Application()
        {
            _aI = null;
            _uI = null;
            _currentModeController = null;
        }

        /// <summary>
        /// Set only through the UI property, whose explicit cast throws InvalidCastException when
        /// the value is a non-null user interface that does not implement IRPUserInterface.
        /// </summary>
        private IRPUserInterface _uI;
        private IApplicationInterface _aI;
        /// <summary>
        /// Replaced only in ChangeMode; IllustrationResult also reads it to tell which screen the
        /// user was on when Prices was chosen.
        /// </summary>
        private IModeController _currentModeController;

        /// <summary>
        /// Set in ClientSelected when a real client is chosen; IsSoleTrader, IllustrationSummary
        /// and the illustration modes read it, so they work only after a client has been picked.
        /// </summary>
        private ClientPage _clientPage;
        /// <summary>
        /// Set when an illustration is loaded or created, and cleared when a null client sends the
        /// user back to a reloaded client list.
        /// </summary>
        private IllustrationPage _illustrationPage;
        private CountryInfoPage _countryInfoPage;
        private AppGlobalInfoPage _appGlobalInfoPage;
        private CompanySettingsPage _companySettingsPage;
        private RPGlobalInfoPage _rpGlobalInfoPage;
        /// <summary>
        /// The HMRC master page; its HMRCYears array is indexed by a tax year index when
        /// illustrations are created or duplicated.
        /// </summary>
        private HMRCPage _hmrc;
        private RPDivisionSettingsPage _divisionSettingsPage;

        /// <summary>
        /// Maps each client id to its number of non-deleted illustrations; it is rebuilt from
        /// storage on every SelectClient.
        /// </summary>
        private Dictionary<string, int> _clientDetails;

        #endregion

        #region Public Interfaces

        public Guid AppId
        {
            // A new Guid is built on each read, but it always has the same value, so the id stays
            // stable.
            get { return new Guid("{499EC31B-0C10-4B71-99BD-75A4ED589936}"); }
        }

        public IUserInterface UI
        {
            get { return _uI; }
            set { _uI = (IRPUserInterface)value; }
        }

        /// <summary>
        /// One edition, enabled when feature code 0 is present.
        /// </summary>
        public Edition[] GetEditions(int[] featureCodes)
        {
            // Example: feature codes {0, 5} give an enabled edition with the normal icon, while
            // {5} alone gives a disabled edition with the disabled icon.
            return new Edition[]
            {
                new Edition("RP", "Compare the ways owner managers can take profit out of their company and price your advice", featureCodes.Contains(0), _uI.GetApplicationIcon(!featureCodes.Contains(0)))
            };
        }

        public void Start(IApplicationInterface aI)
        {
            // _aI is stored before the UI starts and before the private Start runs, because Start
            // calls _aI.PageExists straight away.
            _aI = aI;
            _uI.ShowAlert("Preparing your settings and data for use. Please wait a moment.");
            _uI.Start(this);
            Start();
        }

        public void Stop()
        {
            // After Stop, _aI stays null until Start is called again.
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
            // Hands the deactivation back to the application interface, passing this application
            // as the one deactivated.
            _aI.DeactivateApplication(this);
        }

        /// <summary>
        /// The outgoing mode's UI is detached before the new controller gets its UI and runs.
        /// </summary>
        private void ChangeMode<TModeUserInterface>(ModeController<TModeUserInterface> controller) where TModeUserInterface : class, IModeUserInterface
        {
            // Nothing needs detaching on the very first mode change, when no controller has run
            // yet.
            if (_currentModeController != null)
            {
                // The outgoing controller's UI is fetched by reflection because its user interface
                // type argument is not known here.
                PropertyInfo uIProperty = _currentModeController.GetType().GetProperty("UI");
                IModeUserInterface modeUserInterface = (IModeUserInterface)uIProperty.GetValue(_currentModeController);
                _uI.LeaveMode(modeUserInterface);
                // Clearing the property leaves the old controller without a mode UI once it has
                // been handed back through LeaveMode.
                uIProperty.SetValue(_currentModeController, null);
                _currentModeController = null;
            }
            // The new controller is recorded before Execute runs, so any callback raised during
            // Execute already sees it as current.
            _currentModeController = controller;
            // Because of the 'as' cast, a UI from EnterMode that is not a TModeUserInterface
            // becomes null instead of throwing.
            controller.UI = _uI.EnterMode(controller) as TModeUserInterface;
            controller.Execute();
        }

        #endregion

        #region Start

        /// <summary>
        /// On the first run (no division settings yet) the pages are synchronised from the server
        /// first. Every start then reloads the pages and caches the documents again.
        /// </summary>
        private void Start()
        {
            // The missing division settings page acts as the first-run marker for this user.
            if (!_aI.PageExists(this, RPDivisionSettingsPage.GetPagePath()))
            {
                _uI.ShowAlert("Preparing your settings and data for use. Please wait a moment.");
                _aI.Synchronise(this, true, new string[] { }, new Guid[] { Utils.DashboardGuid });
                _uI.HideAlert();
            }

            _uI.ShowAlert("Updating your settings. Please wait a moment.");
            // When LoadApplicationPages returns early, _divisionSettingsPage can still be null,
            // and then no documents are cached here.
            LoadApplicationPages();
            if (_divisionSettingsPage != null)
                CacheDocuments(_divisionSettingsPage.QuoteOptions);
            _uI.HideAlert();
            SelectClient();
        }

        /// <summary>
        /// Reads the settings pages. Company settings and the division's RP settings are seeded on
        /// first use: company settings from the master page, the division from the company page
        /// or else the master page, which falls back to the built-in defaults. Without an HMRC
        /// master page the division settings are not loaded.
        /// </summary>
        private void LoadApplicationPages()
        {
            _countryInfoPage = _aI.PageRead<CountryInfoPage>(this, CountryInfoPage.GetPagePath());
            _appGlobalInfoPage = _aI.PageRead<AppGlobalInfoPage>(this, AppGlobalInfoPage.GetPagePath());

            _companySettingsPage = _aI.PageRead<CompanySettingsPage>(this, CompanySettingsPage.GetPagePath());
            if (_companySettingsPage == null)
            {
                CompanySettingsPage companySettingsMasterPage = _aI.PageRead<CompanySettingsPage>(this, CompanySettingsPage.GetMasterPagePath());
                // This early return leaves _rpGlobalInfoPage, _hmrc and _divisionSettingsPage
                // holding their previous values, which are null on the first start.
                if (companySettingsMasterPage == null)
                    return;
                // A copy of the master is written and then read back, so the field holds the page
                // as it was stored.
                _aI.PageWrite(this, CompanySettingsPage.GetPagePath(), new CompanySettingsPage(companySettingsMasterPage), "Company Settings");
                _companySettingsPage = _aI.PageRead<CompanySettingsPage>(this, CompanySettingsPage.GetPagePath());
            }

            _rpGlobalInfoPage = _aI.PageRead<RPGlobalInfoPage>(this, RPGlobalInfoPage.GetPagePath());
            _hmrc = _aI.PageRead<HMRCPage>(this, HMRCPage.GetMasterPagePath());
            if (_hmrc == null)
                return;

            _divisionSettingsPage = _aI.PageRead<RPDivisionSettingsPage>(this, RPDivisionSettingsPage.GetPagePath());
            if (_divisionSettingsPage == null)
            {
                RPDivisionSettingsPage companyPage = _aI.PageRead<RPDivisionSettingsPage>(this, RPDivisionSettingsPage.GetCompanyPagePath());
                if (companyPage == null)
                {
                    // The built-in defaults are used only when no master page can be read.
                    RPDivisionSettingsPage masterPage = _aI.PageRead<RPDivisionSettingsPage>(this, RPDivisionSettingsPage.GetMasterPagePath()) ?? RPDivisionSettingsPage.DefaultMasterPage();
                    _aI.PageWrite(this, RPDivisionSettingsPage.GetCompanyPagePath(), new RPDivisionSettingsPage(masterPage), "RP options for your company");
                    // The division page is seeded from the same master the company page was just
                    // copied from, so it is not read again.
                    companyPage = masterPage;
                }
                _aI.PageWrite(this, RPDivisionSettingsPage.GetPagePath(), new RPDivisionSettingsPage(companyPage), "RP options for your division");
                _divisionSettingsPage = _aI.PageRead<RPDivisionSettingsPage>(this, RPDivisionSettingsPage.GetPagePath());
            }
        }

        private string PelbeVelDomain
        {
            // Gives an empty string when the global info page could not be read.
            get { return _appGlobalInfoPage != null ? _appGlobalInfoPage.PelbeVelDomain : string.Empty; }
        }

        /// <summary>
        /// Counts the illustrations of each client, then shows the client list.
        /// </summary>
        private void SelectClient()
        {
            _clientDetails = new Dictionary<string, int>();
            // Example: illustrations belonging to clients A, A and B give {A: 2, B: 1}.
            foreach (IllustrationPage page in ReadIllustrations())
            {
                if (_clientDetails.ContainsKey(page.ClientId))
                    _clientDetails[page.ClientId] += 1;
                else
                    _clientDetails.Add(page.ClientId, 1);
            }

            // DetailsProvider, ClientSelected and ClientOptionsProvider are the callbacks through
            // which the client list calls back into this class.
            ChangeMode(new ClientSelectionModeController(this, _aI, true, DetailsProvider, ClientSelected, true, string.Empty, ClientOptionsProvider,
                new[]
                {
                    CompanySettingsPage.GetPagePath(),
                    RPDivisionSettingsPage.GetCompanyPagePath(),
                    RPDivisionSettingsPage.GetPagePath()
                }, null));
        }

        private List<IllustrationPage> ReadIllustrations()
        {
            // Every stored path is read again on each call, and both unreadable (null) and deleted
            // illustrations are dropped.
            return IllustrationPage.GetPagePaths(_aI, this)
                .Select(path => _aI.PageRead<IllustrationPage>(this, path))
                .Where(page => page != null && !page.Deleted).ToList();
        }

        /// <summary>
        /// For example 0 gives "0 illustrations" and 1 gives "1 illustration".
        /// </summary>
        private string DetailsProvider(ClientPage clientPage)
        {
            int illustrationCount = 0;
            // Clients with no illustrations have no entry in the dictionary, so they keep the
            // count of 0.
            if (_clientDetails.ContainsKey(clientPage.ClientId))
                illustrationCount = _clientDetails[clientPage.ClientId];
            return illustrationCount + " illustration" + (illustrationCount != 1 ? "s" : "");
        }

        /// <summary>
        /// The division options, opened from the client list.
        /// </summary>
        private void ClientOptionsProvider()
        {
            // This overload edits the division options. ShowQuoteOptions uses the other one with
            // the client and illustration, and both report to OptionsResult.
            ChangeMode(new ModifyOptionsModeController(this, _aI, _countryInfoPage, _rpGlobalInfoPage, _companySettingsPage, _hmrc, _divisionSettingsPage,
                true, PelbeVelDomain, _rpGlobalInfoPage.SoftwareGuideDocumentID, OptionsResult));
        }

        /// <summary>
        /// Leaving the options reloads the pages and caches the documents the edited options name.
        /// A reload result reopens the options at the same level.
        /// </summary>
        private void OptionsResult(OptionsChangeModeResult result)
        {
            switch (result)
            {
                case OptionsChangeModeResult.ReturnToClients:
                    LoadApplicationPages();
                    // Caching runs after the reload so it uses the division options as they are
                    // now stored.
                    CacheDocuments(_divisionSettingsPage.QuoteOptions);
                    SelectClient();
                    break;
                case OptionsChangeModeResult.ReturnToIllustration:
                    // Going back to the illustration caches that illustration's own options
                    // instead of the division's.
                    CacheDocuments(_illustrationPage.QuoteOptions);
                    ShowIllustration();
                    break;
                case OptionsChangeModeResult.ReloadDefaults:
                case OptionsChangeModeResult.ReloadGlobal:
                    LoadApplicationPages();
                    ClientOptionsProvider();
                    break;
                case OptionsChangeModeResult.ReloadIllustration:
                    // Reopens the illustration-level options without reloading the settings pages.
                    ShowQuoteOptions();
                    break;
            }
        }

        #endregion

        #region Illustrations

        /// <summary>
        /// A null client means the list was synchronised or left: the pages are reloaded and the
        /// client list shown again.
        /// </summary>
        private void ClientSelected(ClientPage clientPage)
        {
            if (clientPage == null)
            {
                LoadApplicationPages();
                _illustrationPage = null;
                SelectClient();
                return;
            }

            _clientPage = clientPage;
            // Only this client's illustrations are listed. An accepted illustration gets the label
            // "IA " followed by its accepted date as day, short month name and year, and its
            // proposal counts as completed when the completed date is set to anything other than
            // DateTime.MinValue.
            var selectionItems = ReadIllustrations()
                .Where(page => page.ClientId == clientPage.ClientId)
                .Select(page => new SelectionItem<QuotePage>(page,
                    p => ((IllustrationPage)p).IllustrationTitle,
                    p => ((IllustrationPage)p).UIQuoteDate,
                    p => ((IllustrationPage)p).ProposalCompletedDate.HasValue && ((IllustrationPage)p).ProposalCompletedDate.Value != DateTime.MinValue,
                    null,
                    p => ((IllustrationPage)p).SelectionGroup,
                    p => ((IllustrationPage)p).QuoteNotAccepted ? "" : "IA " + ((IllustrationPage)p).QuoteAcceptedDate.Value.ToString("d MMM yyyy")))
                .ToList();

            // Completion of the illustration list comes back through IllustrationSelected.
            ChangeMode(new QuoteSelectionModeController(this, _aI, "Illustrations For " + clientPage.UITitle, true, selectionItems, IllustrationSelected));
        }

        private bool IsSoleTrader
        {
            // An exact, case-sensitive match on the client's trading entity.
            get { return _clientPage.TradingEntity == "Sole Trader"; }
        }

        /// <summary>
        /// LoadQuote with no page starts a new illustration from the division options and the
        /// division's tax year, written at once so it shows in the list.
        /// </summary>
        private void IllustrationSelected(QuoteSelectionModeController.CompleteResult result, QuotePage quotePage)
        {
            switch (result)
            {
                case QuoteSelectionModeController.CompleteResult.LoadQuote:
                    if (quotePage == null)
                    {
                        var quoteOptions = _divisionSettingsPage.QuoteOptions;
                        // The division's DefaultTaxYearIndex picks which HMRC year the new
                        // illustration uses.
                        var page = new IllustrationPage(_clientPage.ClientId, quoteOptions, _hmrc.HMRCYears[quoteOptions.DefaultTaxYearIndex], IsSoleTrader);
                        page.TradingEntity = _clientPage.TradingEntity;
                        var path = IllustrationPage.NewPagePath(_aI, this);
                        _aI.PageWrite(this, path, page, IllustrationSummary());
                        // Read back, so the page holds its stored path and summary.
                        _illustrationPage = _aI.PageRead<IllustrationPage>(this, path) ?? page;
                    }
                    else
                    {
                        // An existing illustration is taken as chosen from the list, with no read
                        // from storage.
                        _illustrationPage = (IllustrationPage)quotePage;
                    }
                    // The documents named by the chosen illustration's options are cached before
                    // its screen opens.
                    CacheDocuments(_illustrationPage.QuoteOptions);
                    ShowIllustration();
                    break;
                case QuoteSelectionModeController.CompleteResult.DuplicateQuote:
                    DuplicateIllustration((IllustrationPage)quotePage);
                    break;
                case QuoteSelectionModeController.CompleteResult.ReturnToClients:
                    SelectClient();
                    break;
            }
        }

        /// <summary>
        /// The user picks "Exact Copy", which keeps the illustration's rates, or a tax year, whose
        /// HMRC rates and engine the copy then uses. The list is shown again with the copy in it.
        /// </summary>
        private void DuplicateIllustration(IllustrationPage original)
        {
            if (original == null)
                return;
            // Example: 3 tax years and 2 HMRC years give years = 2, so the choices are "Exact
            // Copy" plus the first two "Restore To ... Defaults" entries.
            int years = Math.Min(_rpGlobalInfoPage.TaxYears.Length, _hmrc.HMRCYears.Length);
            var options = new List<string> { "Exact Copy" };
            options.AddRange(_rpGlobalInfoPage.TaxYears.Take(years).Select(year => "Restore To " + year + " Defaults"));

            _uI.AskUser("Select Tax Year", options.ToArray(), index =>
            {
                IllustrationPage duplicate;
                // Index 0 is "Exact Copy", and any negative index is also treated as an exact
                // copy.
                if (index <= 0)
                {
                    duplicate = new IllustrationPage(original, original.HMRCYear);
                }
                else
                {
                    // Choice k (k ≥ 1) maps to HMRC year k − 1, because the tax year entries
                    // follow "Exact Copy" in the same order as HMRCYears.
                    duplicate = new IllustrationPage(original, _hmrc.HMRCYears[index - 1]);
                    // The options are read, changed and assigned back through the setter, so the
                    // duplicate stores the new default tax year index.
                    var quoteOptions = duplicate.QuoteOptions;
                    quoteOptions.DefaultTaxYearIndex = index - 1;
                    duplicate.QuoteOptions = quoteOptions;
                }
                _aI.PageWrite(this, IllustrationPage.NewPagePath(_aI, this), duplicate, IllustrationSummary());
                // Reopening the client's list rereads the illustrations from storage, which brings
                // in the page just written.
                ClientSelected(_clientPage);
            });
        }

        private string IllustrationSummary()
        {
            // Used as the summary whenever an illustration page is written.
            return "RP illustration for " + _clientPage.UITitle;
        }

        private void ShowIllustration()
        {
            // The illustration screen reports its choices back through IllustrationResult.
            ChangeMode(new ShowIllustrationModeController(this, _aI, _countryInfoPage, _rpGlobalInfoPage, _clientPage, _illustrationPage, IllustrationResult));
        }

        private void ShowQuoteOptions()
        {
            ChangeMode(new ModifyOptionsModeController(this, _aI, _countryInfoPage, _rpGlobalInfoPage, _companySettingsPage, _clientPage, _illustrationPage,
                PelbeVelDomain, _rpGlobalInfoPage.SoftwareGuideDocumentID, OptionsResult));
        }

        /// <summary>
        /// Every mode of an illustration reports here. Prices are worked out from the solutions
        /// of the screen they were opened from: Your Solutions gives the preset solutions, Custom
        /// Solution the custom one, and anywhere else keeps the illustration's last choice.
        /// </summary>
        private void IllustrationResult(IIllustrationChangeModeResult result, IllustrationMenuPanel panel)
        {
            switch (result)
            {
                case IIllustrationChangeModeResult.PanelSelected:
                    // When no panel is given, the current mode stays as it is.
                    if (panel == null)
                        break;
                    switch (panel.PanelType)
                    {
                        case IllustrationMenuPanelType.DataEntry:
                            ChangeMode(new ModifyEntryDataModeController(this, _aI, _countryInfoPage, _illustrationPage, IsSoleTrader, IllustrationResult));
                            break;
                        case IllustrationMenuPanelType.YourSolution:
                            ChangeMode(new ShowYourSolutionModeController(this, _aI, _countryInfoPage, _rpGlobalInfoPage, _illustrationPage, IllustrationResult));
                            break;
                        case IllustrationMenuPanelType.CustomSolution:
                            ChangeMode(new ShowCustomSolutionModeController(this, _aI, _countryInfoPage, _rpGlobalInfoPage, _illustrationPage, IllustrationResult));
                            break;
                        case IllustrationMenuPanelType.Prices:
                            // This must be worked out before ChangeMode replaces
                            // _currentModeController. Example: coming from Proposal with
                            // IsFromYourSolutions set gives true.
                            bool isFromSolutions = _currentModeController is ShowYourSolutionModeController ||
                                                   (!(_currentModeController is ShowCustomSolutionModeController) && _illustrationPage.IsFromYourSolutions);
                            ChangeMode(new ShowPricesModeController(this, _aI, _countryInfoPage, _rpGlobalInfoPage, _illustrationPage, isFromSolutions, IllustrationResult));
                            break;
                        case IllustrationMenuPanelType.Proposal:
                            ChangeMode(new ShowProposalModeController(this, _aI, _countryInfoPage, _rpGlobalInfoPage, _companySettingsPage, _clientPage, _illustrationPage, IllustrationResult));
                            break;
                    }
                    break;
                case IIllustrationChangeModeResult.ReturnToIllustration:
                    ShowIllustration();
                    break;
                case IIllustrationChangeModeResult.ReturnToIllustrations:
                    // Goes back to the illustration list of the same client.
                    ClientSelected(_clientPage);
                    break;
                case IIllustrationChangeModeResult.Options:
                    ShowQuoteOptions();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Registers every template document the options name, and the software guide, as cached.
        /// </summary>
        private void CacheDocuments(QuoteOptions options)
        {
            // Unset ids (0) and repeats are dropped, so {12, 0, 12, 7} registers {12, 7}; the
            // software guide counts as 0 when the global info page is missing.
            _aI.SetCachedDocuments(this, new[]
            {
                options.FPALargeDocumentID, options.FPASmallDocumentID,
                options.RPAdvancedDocumentID, options.RPPremiumPlusDocumentID, options.RPPremiumDocumentID,
                options.RPPremiumSmallDocumentID, options.RPStandardDocumentID, options.RPValueDocumentID,
                options.RPShowWorkingsDocumentID, options.RPYourResultsDocumentID,
                options.AlphaIndexFirstDocumentID, options.AlphaIndexSecondDocumentID, options.AlphaIndexThirdDocumentID,
                options.BonusFirstDocumentID, options.BonusSecondDocumentID, options.BonusThirdDocumentID,
                options.DividendFirstDocumentID, options.DividendSecondDocumentID, options.DividendThirdDocumentID,
                options.InterestFirstDocumentID, options.InterestSecondDocumentID, options.InterestThirdDocumentID,
                options.DirectDebitDocumentID, options.StandingOrderDocumentID,
                _rpGlobalInfoPage != null ? _rpGlobalInfoPage.SoftwareGuideDocumentID : 0
            }.Where(id => id != 0).Distinct().ToArray());
        }
    }
}
