/*
 * Runs the screen for editing one mortgage reference on a quote page. Execute either creates a new
 * reference or copies the one it was given and marks it selected and started. It then hands the
 * reference to the UI with three callbacks that supply the total, the tag line visibility and the
 * investment line. The UI then calls ModifyComplete with the edited reference. That method adds
 * the reference to the page's other projects or updates the matching one, writes the page only
 * when something changed, and always invokes the completion callback. Execute must run before
 * ModifyComplete, since the update compares against the copy taken there.
 */
using System;
using System.Linq;

namespace App.JalvaVan.Common.ModifyMortgageReferenceMode
{
    internal class ModifyMortgageReferenceModeController : Lib.Common.Modes.ModeController<IModifyMortgageReferenceModeUserInterface>, IModifyMortgageReferenceModeController
    {
        /// <summary>
        /// The reference being edited; null when the screen should create a new one in Execute,
        /// after which it holds the object handed to the UI.
        /// </summary>
        private App.JalvaVan.Common.Externals.MortgageReference _mortgageReference;
        /// <summary>
        /// Copy of the reference as it was passed in; stays null when Execute creates a new
        /// reference. ModifyComplete compares stored records against it.
        /// </summary>
        private App.JalvaVan.Common.Externals.MortgageReference _originalmortgageReference;
        private string _uiTitle;

        private App.JalvaVan.Common.Pages.TUQuotePage _tuQuotePage;
        private Lib.Common.Pages.CountryInfoPage _countryInfoPage;
        private bool _salesTaxRegistered;
        private bool _showDashboard;
        private Action _complete;

        public ModifyMortgageReferenceModeController(AF.Common.IApplication application, AF.Common.IApplicationInterface aI, App.JalvaVan.Common.Externals.MortgageReference mortgageReference, string uiTitle, App.JalvaVan.Common.Pages.TUQuotePage tuQuotePage, Lib.Common.Pages.CountryInfoPage countryInfoPage, bool salesTaxRegistered, bool showDashboard, Action complete) : base(application, aI)
        {
            _mortgageReference = mortgageReference;
            _uiTitle = uiTitle;

            _tuQuotePage = tuQuotePage;
            _countryInfoPage = countryInfoPage;
            _salesTaxRegistered = salesTaxRegistered;
            _showDashboard = showDashboard;
            _complete = complete;
        }

        #region Lib.Common.Modes.ModeController

        public override void Execute()
        {

            if (_mortgageReference == null)
            {

                // A newly created reference is not yet among the page's mortgage references, so
                // ModifyComplete takes the add path for it.
                _mortgageReference = (App.JalvaVan.Common.Externals.MortgageReference)App.JalvaVan.Common.Application.CreateOtherProject(App.JalvaVan.Common.Externals.OtherProject.ProjectType.MortgageReference, _tuQuotePage, true);

            }
            else
            {

                // A separate object keeps the values from before the flags below are set and
                // before the UI edits the reference.
                _originalmortgageReference = new App.JalvaVan.Common.Externals.MortgageReference(_mortgageReference.Id, _mortgageReference.Description, (App.JalvaVan.Common.Externals.OtherProject.ProjectType)_mortgageReference.Type, _mortgageReference.AmountBorrowed, _mortgageReference.ValueOfProperty,_mortgageReference.FastTrack, _mortgageReference.MonthlyNotUpFront, _mortgageReference.Selected, _mortgageReference.Started);

                // Set your business project as started, if you are not modifying a started project (preserve existing state if you are trying to modify an existing project)
                if (!_mortgageReference.Started)
                {
                    _mortgageReference.Selected = true;
                    _mortgageReference.Started = true;
                }

            }

            // Example: 1 investment month gives "over 1 month", and 12 gives "over 12 months".
            var months = _tuQuotePage.QuoteOptions.InvestmentMonths;
            var note = "Your investment will be over " + months.ToString() + " month" + (months == 1 ? "" : "s");

            // The sales tax suffix is passed only for registered users, and the last argument
            // tells the screen whether the quote is still unaccepted.
            base.UI.Begin("Mortgage Reference - " + _uiTitle + " - " + _tuQuotePage.UIQuoteDate, _salesTaxRegistered ? _countryInfoPage.SalesTaxSuffix : string.Empty, _countryInfoPage.CurrencySymbol, note, _showDashboard, _mortgageReference, TotalProvider, TagLineVisibleProvider, InvestmentLineProvider, !_tuQuotePage.IsQuoteAccepted);
        }

        #endregion

        public void ModifyComplete(App.JalvaVan.Common.Externals.MortgageReference mortgageReference)
        {
            var changesMade = false;
            var existingOtherProjects = _tuQuotePage.GetOtherProjects().ToList();

            // Matching is by Id against the page's mortgage references, so a reference already on
            // the page is updated in place rather than added a second time.
            if (!_tuQuotePage.GetMortgageReferences().Any(o => o.Id == mortgageReference.Id))
            {
                // Add this record
                existingOtherProjects.Add(mortgageReference);
                changesMade = true;

            }
            else
            {
                // Find and update this record
                foreach (App.JalvaVan.Common.Externals.MortgageReference mr in existingOtherProjects.Where(o => o.Id == mortgageReference.Id))
                {
                    // Determine if any changes have been made, if so save to document
                    if (!mr.Equals(_originalmortgageReference))
                    {
                        // Only these fields are copied; the stored record keeps its own Id and
                        // Type.
                        mr.Description = mortgageReference.Description;
                        mr.AmountBorrowed = mortgageReference.AmountBorrowed;
                        mr.ValueOfProperty = mortgageReference.ValueOfProperty;
                        mr.FastTrack = mortgageReference.FastTrack;
                        mr.MonthlyNotUpFront = mortgageReference.MonthlyNotUpFront;
                        mr.Started = mortgageReference.Started;
                        mr.Selected = mortgageReference.Selected;
                        changesMade = true;
                    }
                }
            }


            if (changesMade)
            {
                // The whole list, including any added reference, replaces the page's other
                // projects before the page is written.
                _tuQuotePage.SetOtherProjects(existingOtherProjects.ToArray());
                Extensions.WriteQuotePageToDisk(_tuQuotePage, Application, AI, _uiTitle);
            }


            // Called on every path, so the caller regains control even when nothing was saved.
            _complete();
        }

        public void ShowDashboard()
        {
            if (_showDashboard)
            {
                // Activates the first application in the interface's list; nothing happens when
                // the dashboard was not offered.
                AI.ActivateApplication(AI.Applications[0]);
            }
        }

        /// <summary>
        /// Example: a price of 1200 over 12 investment months shows 100 when paid monthly and 1200
        /// when paid upfront.
        /// </summary>
        private double TotalProvider(App.JalvaVan.Common.Externals.MortgageReference mortgageReference)
        {
            var newPrice = mortgageReference.Price(_tuQuotePage.QuoteOptions);

            return mortgageReference.MonthlyNotUpFront ? newPrice / _tuQuotePage.QuoteOptions.InvestmentMonths : newPrice;
        }

        private bool TagLineVisibleProvider(App.JalvaVan.Common.Externals.MortgageReference mortgageReference)
        {
            return mortgageReference.MonthlyNotUpFront;
        }

        private string InvestmentLineProvider(App.JalvaVan.Common.Externals.MortgageReference mortgageReference)
        {

            var t = App.JalvaVan.Common.Application.GetInvestmentLine(_salesTaxRegistered, mortgageReference.MonthlyNotUpFront);

            return t;
        }

    }
}
