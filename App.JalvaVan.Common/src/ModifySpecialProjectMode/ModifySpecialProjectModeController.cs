using System;
using System.Linq;
using AF.Common;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Pages;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.JalvaVan.Common.ModifySpecialProjectMode
{
    /// <summary>
    /// Mode controller for adding or editing one special project on a quote page; it writes the
    /// quote page to disk only when a project was added or changed.
    /// </summary>
    internal class ModifySpecialProjectModeController : ModeController<IModifySpecialProjectModeUserInterface>, IModifySpecialProjectModeController
    {
        private SpecialProject _specialProject;
        private SpecialProject _originalSpecialProject;
        private string _uiTitle;

        private TUQuotePage _tuQuotePage;
        private CountryInfoPage _countryInfoPage;
        private bool _salesTaxRegistered;
        private bool _showDashboard;
        private Action _complete;

        public ModifySpecialProjectModeController(IApplication application, IApplicationInterface aI, SpecialProject specialProject, string uiTitle, TUQuotePage tuQuotePage, CountryInfoPage countryInfoPage, bool salesTaxRegistered, bool showDashboard, Action complete) : base(application, aI)
        {
            _specialProject = specialProject;
            _uiTitle = uiTitle;

            _tuQuotePage = tuQuotePage;
            _countryInfoPage = countryInfoPage;
            _salesTaxRegistered = salesTaxRegistered;
            _showDashboard = showDashboard;
            _complete = complete;
        }

        public override void Execute()
        {
            // A null project means add mode: a new project is created for the quote page instead
            // of editing an existing one.
            if (_specialProject == null)
            {
                _specialProject = (SpecialProject)App.JalvaVan.Common.Application.CreateOtherProject(OtherProject.ProjectType.SpecialProject, _tuQuotePage, true);
            }
            else
            {
                // Snapshot taken before Started and Selected are forced on, so ModifyComplete can
                // tell whether anything changed. It stays null in add mode.
                _originalSpecialProject = new SpecialProject(_specialProject.Id, (OtherProject.ProjectType)_specialProject.Type, _specialProject.Description, _specialProject.FixedPrice, _specialProject.MonthlyNotUpFront, _specialProject.Selected, _specialProject.Started);

                if (!_specialProject.Started)
                {
                    _specialProject.Selected = true;
                    _specialProject.Started = true;
                }
            }

            var months = _tuQuotePage.QuoteOptions.InvestmentMonths;
            // Pluralises the month count, e.g. 1 gives "1 month" and 12 gives "12 months".
            var note = "Your investment will be over " + months.ToString() + " month" + (months == 1 ? "" : "s");

            UI.Begin("Special Project - " + _uiTitle + " - " + _tuQuotePage.UIQuoteDate, _salesTaxRegistered ? _countryInfoPage.SalesTaxSuffix : string.Empty, _countryInfoPage.CurrencySymbol, note, _showDashboard, _specialProject, TotalProvider, TagLineVisibleProvider, InvestmentLineProvider, !_tuQuotePage.IsQuoteAccepted);
        }

        /// <summary>
        /// Adds the project when its Id is not yet on the quote, otherwise copies the edited
        /// fields onto the stored project, then always runs the completion callback.
        /// </summary>
        public void ModifyComplete(SpecialProject specialProject)
        {
            var changesMade = false;
            var existingOtherProjects = _tuQuotePage.GetOtherProjects().ToList();

            if (!_tuQuotePage.GetSpecialProjects().Any(o => o.Id == specialProject.Id))
            {
                existingOtherProjects.Add(specialProject);
                changesMade = true;
            }
            else
            {
                foreach (SpecialProject sp in existingOtherProjects.Where(o => o.Id == specialProject.Id))
                {
                    // The stored project may be the very object the screen edited, so it is
                    // compared with the snapshot taken before editing.
                    if (!sp.Equals(_originalSpecialProject) || !specialProject.Equals(_originalSpecialProject))
                    {
                        sp.Description = specialProject.Description;
                        sp.FixedPrice = specialProject.FixedPrice;
                        sp.MonthlyNotUpFront = specialProject.MonthlyNotUpFront;
                        sp.Started = specialProject.Started;
                        sp.Selected = specialProject.Selected;
                        changesMade = true;
                    }
                }
            }

            if (changesMade)
            {
                _tuQuotePage.SetOtherProjects(existingOtherProjects.ToArray());
                _tuQuotePage.WriteQuotePageToDisk(Application, AI, _uiTitle);
            }

            _complete();
        }

        public void ShowDashboard()
        {
            if (_showDashboard)
                AI.ActivateApplication(AI.Applications[0]);
        }

        private double TotalProvider(SpecialProject specialProject)
        {
            var price = specialProject.Price(_tuQuotePage.QuoteOptions);
            // A monthly price is the total divided by the investment months.
            return specialProject.MonthlyNotUpFront ? price / _tuQuotePage.QuoteOptions.InvestmentMonths : price;
        }

        private bool TagLineVisibleProvider(SpecialProject specialProject)
        {
            return specialProject.MonthlyNotUpFront;
        }

        private string InvestmentLineProvider(SpecialProject specialProject)
        {
            return App.JalvaVan.Common.Application.GetInvestmentLine(_salesTaxRegistered, specialProject.MonthlyNotUpFront);
        }
    }
}
