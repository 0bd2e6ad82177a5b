/*
 * Runs the client list mode: Execute works out a default country, then starts the UI with a
 * provider that reads every client page, a factory for blank new clients and the user's show-all
 * preference. The UI calls back to add, edit and delete pages through AI. Selecting a client
 * finishes the mode through the completion callback, but only for clients that pass the optional
 * trading entity filter, which the item provider also hands to each list item. Synchronise also
 * finishes the mode, with null.
 */
using System;
using System.Collections.Generic;
using AF.Common;
using Lib.Common.Pages;
using Lib.Common.Selection;
using System.Linq;

namespace Lib.Common.Modes
{
    public class ClientSelectionModeController : ModeController<IClientSelectionModeUserInterface>, IClientSelectionModeController
    {
        private bool _showDashboard;
        private Func<ClientPage, string> _detailsProvider;
        private Action<ClientPage> _complete;
        private bool _showOptions;
        private string _selectClientMessage;
        private Action _optionsProvider;
        private string[] _forceOverwitePaths;
        private string[] _tradingEntityTypes;

        public ClientSelectionModeController(IApplication application, IApplicationInterface aI, bool showDashboard, Func<ClientPage, string> detailsProvider, Action<ClientPage> complete, bool showOptions, string selectClientMessage, Action optionsProvider,string[] forceOverwritePaths,string[] tradingEntityTypes) : base(application, aI)
        {
            _showDashboard = showDashboard;
            _detailsProvider = detailsProvider;
            _complete = complete;
            _showOptions = showOptions;
            _selectClientMessage = selectClientMessage;
            _optionsProvider = optionsProvider;
            _forceOverwitePaths = forceOverwritePaths;
            // Stored lower-cased so the checks in ItemSelected and ItemProvider can compare
            // against lower-cased trading entities; null becomes an empty array, which means every
            // client passes.
            _tradingEntityTypes = tradingEntityTypes == null ? new string[0] : tradingEntityTypes.Select(s => s.ToLowerInvariant()).ToArray();
        }

        public override void Execute()
        {
            // Stays empty when the countries page cannot be read, so new clients then start with
            // no country.
            string defaultCountry = "";
            CountriesPage countriesPage = AI.PageRead<CountriesPage>(Application, CountriesPage.GetPagePath());
            if (countriesPage != null)
                defaultCountry = countriesPage.Names[countriesPage.Ids.Select((i, x) => new { Index = x, Id = i }).Single(p => p.Id == AI.UserCountryId).Index];
            // The factory gives each new client a fresh Guid id, empty strings for the text fields
            // and the default country.
            UI.Begin(ItemProvider, ClientPage.GetSelectionSchemaItems(AI, Application),
                     () => new SelectionItem<ClientPage>(new ClientPage { ClientId = Guid.NewGuid().ToString(), Name = "", Address1 = "", Address2 = "", Address3 = "", Town = "", Postcode = "", County = "", Country = defaultCountry, Latitude = "", Longitude = "" }, p => p.UITitle, _detailsProvider), 
                     AI.UserPreferences.ClientSelectionShowAll, _showOptions, _showDashboard, _selectClientMessage);
        }

        #region IClientSelectionModeController implementation

        public void ItemAdded(ClientPage item)
        {
            // New clients get a newly generated page path; edits below write back to the item's
            // existing Path.
            AI.PageWrite(Application, ClientPage.NewPagePath(AI, Application), item, "Client '" + item.UITitle + "'");
        }

        public void ItemEdited(ClientPage item)
        {
            AI.PageWrite(Application, item.Path, item, "Client '" + item.UITitle + "'");
        }

        public void ItemDeleted(ClientPage item)
        {
            AI.PageDelete(Application, item.Path);
        }

        public void ItemSelected(ClientPage item)
        {
            // Example: filter ["company"] accepts a client whose TradingEntity is "Company"; for
            // "Partnership" nothing happens and the mode stays open.
            if (_tradingEntityTypes.Length == 0 || _tradingEntityTypes.Contains(item.TradingEntity.ToLower()))
            _complete(item);
        }

        public void SetShowAllValue(bool value)
        {
            // Read-modify-write: the whole preferences page is assigned back through
            // AI.UserPreferences after changing the one flag.
            UserPreferencesPage userPreferences = AI.UserPreferences;
            userPreferences.ClientSelectionShowAll = value;
            AI.UserPreferences = userPreferences;
        }
        #endregion



        public void ShowOptions()
        {
            _optionsProvider();
        }

        public void ShowDashboard()
        {
            // Does nothing unless the dashboard was enabled; otherwise it activates the first
            // entry of AI.Applications.
            if (_showDashboard)
                AI.ActivateApplication(AI.Applications[0]);
        }

        public void Synchronise()
        {
            AI.Synchronise(Application, false, _forceOverwitePaths, new[] { Utils.DashboardGuid });
            // Completes with null rather than a client once synchronising returns.
            _complete(null);
        }

        public void Logout()
        {
          AI.Logout();
        }

        private IList<SelectionItem<ClientPage>> ItemProvider()
        {
            // Every client page is read before deleted ones are dropped, and the list is sorted by
            // Name; the last argument applies the same trading entity test as ItemSelected.
            return
              ClientPage.GetPagePaths(AI, Application).Select(
                s =>
                new SelectionItem<ClientPage>
                  (AI.PageRead<ClientPage>(Application, s), p => p.UITitle, _detailsProvider, null,
                   page => _tradingEntityTypes.Length == 0 || _tradingEntityTypes.Contains(page.TradingEntity.ToLower())))
                                           .Where(s=>!s.Item.Deleted)
                                           .OrderBy(s => s.Item.Name)
                                           .ToList();
        }


    }
}
