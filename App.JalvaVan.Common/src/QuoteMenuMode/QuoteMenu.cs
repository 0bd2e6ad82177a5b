/*
 * Builds and drives the quote menu for one client quote. It shows one priced panel for "Your
 * Business" and one for each other project (special project, mortgage reference or your tax), plus
 * an acceptance panel and a total panel with monthly and upfront rows.
 * ReturnTotalQuoteMenuPanelAndOutOtherPanels derives all panels and totals from the shared
 * TUQuotePage. Execute calls it when the menu opens, and PriceOptionQuotePanelChanged calls it
 * again after each toggle is written. Every change to the page is persisted through Save.
 * Navigation is not handled here: it goes to the completion callback as a ChangeModeResult,
 * sometimes with the affected panel. Throughout, a null panel Tag marks the Your Business panel,
 * and a non-null Tag holds the panel's OtherProject.
 */
using AF.Common;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;
using App.JalvaVan.Common.Pages;
using Lib.Common.Pages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.JalvaVan.Common.QuoteMenuMode
{
    public abstract class QuoteMenuPanel
    {
        public string ButtonTitle { get; internal set; }
        public string ButtonDescription { get; internal set; }
    }

    /// <summary>
    /// A menu button for one priced option. The controller fills Value as a per-month or an upfront
    /// amount, following the same flag that picks PaymentDescription. It leaves Tag null for Your
    /// Business and stores the OtherProject otherwise.
    /// </summary>
    public class PriceOptionQuoteMenuPanel : QuoteMenuPanel
    {
        public double Value { get; internal set; }
        public bool Selected { get; set; }
        public bool Enabled { get; set; }
        public object Tag { get; internal set; }
        public string PaymentDescription { get; internal set; }

        public PriceOptionQuoteMenuPanel(string title, string description, double value, bool selected, bool enabled, object tag, bool monthlyNotUpfrontPaymentMethod)
        {
            ButtonTitle = title;
            ButtonDescription = description;
            Value = value;
            Selected = selected;
            Enabled = enabled;
            Tag = tag;
            PaymentDescription = monthlyNotUpfrontPaymentMethod ? "Monthly" : "Upfront";
        }
    }

    public class AcceptedQuoteMenuPanel : QuoteMenuPanel
    {
        private const string _quoteAcceptedText = "Quote Accepted";

        public DateTime? Date { get; set; }

        public bool Selected { get; set; }
        public bool Enabled { get; private set; }

        public AcceptedQuoteMenuPanel(DateTime? date, bool enabled = true)
        {
            // DateTime.MinValue counts as no date. AcceptedQuotePanelChanged stores MinValue when
            // a quote is unaccepted, and such a date becomes null here, so Selected is false and
            // the description reads "Not accepted yet".
            Date = (date.HasValue && date.Value != DateTime.MinValue) ? date : null;
            Selected = Date.HasValue;
            // The date shows as a two-digit day, the full month name and a four-digit year,
            // formatted with the current culture.
            ButtonDescription = Date.HasValue ? Date.Value.ToString("dd MMMM yyyy") : "Not accepted yet";
            ButtonTitle = _quoteAcceptedText;
            Enabled = enabled;
        }
    }

    public class TotalQuoteMenuPanel : QuoteMenuPanel
    {
        public string FirstRowDetails { get; private set; }
        public double FirstRowValue { get; private set; }
        public string SecondRowDetails { get; private set; }
        public double SecondRowValue { get; private set; }

        public TotalQuoteMenuPanel(string title, string description, string firstRowDetails, double firstRowValue, string secondRowDetails, double secondRowValue)
        {
            ButtonTitle = title;
            ButtonDescription = description;
            FirstRowDetails = firstRowDetails;
            FirstRowValue = firstRowValue;
            SecondRowDetails = secondRowDetails;
            SecondRowValue = secondRowValue;

            SwitchRows();
        }

        private void SwitchRows()
        {
            // This promotes the second row when the first is empty, so the panel never shows a
            // blank first row above a filled one. For example, a first row of 0 and a second of
            // 120 become a first row of 120 with the second row's text, and an empty second row of
            // 0.
            if (FirstRowValue == 0 && SecondRowValue > 0)
            {
                FirstRowValue = SecondRowValue;
                FirstRowDetails = SecondRowDetails;
                SecondRowValue = 0;
                SecondRowDetails = string.Empty;
            }
        }
    }

    internal class QuoteMenuModeController : Lib.Common.Modes.ModeController<IQuoteMenuModeUserInterface>, IQuoteMenuModeController
    {
        /// <summary>
        /// These values go to the completion callback to tell the caller which mode to open next.
        /// </summary>
        public enum ChangeModeResult
        {
            PanelSelected = 0,
            NewSpecialProject = 1,
            Proposal = 2,
            ReturnToQuotes = 3,
            Options = 4,
            PanelsChanged = 5,
            NewMortgageReference = 6,
            NewYourTax = 7,
        }

        private ClientPage _clientPage;
        private TUQuotePage _tuQuotePage;
        private CountryInfoPage _countryInfoPage;
        private bool _allowOptions;
        private bool _allowYourBusiness;
        private bool _allowMRT;
        private bool _allowSpecialProject;
        private bool _allowYourTax;
        private bool _salesTaxRegistered;
        /// <summary>
        /// These codes are passed to TUQuotePage.QuoteUnRestricted, and its answer gates editing,
        /// enabling panels and offering new projects.
        /// </summary>
        private int[] _relevantQuotePageFeatureCodes;
        private bool _showDashboard;
        private Action<ChangeModeResult, PriceOptionQuoteMenuPanel> _complete;
        private readonly string _totalMonthlyText;
        private readonly string _totalUpfrontText;

        public QuoteMenuModeController(IApplication application, IApplicationInterface aI, ClientPage clientPage, TUQuotePage tuQuotePage, CountryInfoPage countryInfoPage, bool allowOptions, bool allowYourBusiness, bool allowMRT, bool allowSpecialProject, bool allowYourTax, bool salesTaxRegistered, int[] relevantQuotePageFeatureCodes, bool showDashboard, Action<ChangeModeResult, PriceOptionQuoteMenuPanel> complete) : base(application, aI)
        {
            _clientPage = clientPage;
            _tuQuotePage = tuQuotePage;
            _countryInfoPage = countryInfoPage;
            _allowOptions = allowOptions;
            _allowYourBusiness = allowYourBusiness;
            _allowMRT = allowMRT;
            _allowSpecialProject = allowSpecialProject;
            _allowYourTax = allowYourTax;
            _salesTaxRegistered = salesTaxRegistered;
            _relevantQuotePageFeatureCodes = relevantQuotePageFeatureCodes;
            _showDashboard = showDashboard;
            _complete = complete;
            // Both row labels are computed once, because they depend only on sales-tax
            // registration, which is fixed for this controller.
            _totalMonthlyText = App.JalvaVan.Common.Application.GetInvestmentLine(salesTaxRegistered, true);
            _totalUpfrontText = App.JalvaVan.Common.Application.GetInvestmentLine(salesTaxRegistered, false);
        }

        public override void Execute()
        {
            TotalQuoteMenuPanel totalPanel = ReturnTotalQuoteMenuPanelAndOutOtherPanels(out List<PriceOptionQuoteMenuPanel> panelList, out AcceptedQuoteMenuPanel acceptedPanel);

            List<string> newPanelOptions = new List<string>();
            bool unrestricted = QuoteUnRestricted();

            // A new project kind is offered only when it is allowed and the quote is unrestricted.
            // The strings must match the cases in NewPanelRequested.
            if (_allowSpecialProject && unrestricted)
                newPanelOptions.Add("Special Project");
            if (_allowMRT && unrestricted)
                newPanelOptions.Add("Mortgage Reference");
            if (_allowYourTax && unrestricted)
                newPanelOptions.Add("Your Tax");

            bool quoteUnRestricted = unrestricted;
            bool quoteEnabled = QuoteIsEnabled();

            // Panels whose Tag is null are counted, which in practice is the Your Business panel,
            // so the count is 0 or 1. The sales-tax suffix is passed only for registered clients.
            base.UI.Begin("Quotation For " + _clientPage.UITitle + " - " + _tuQuotePage.UIQuoteDate, _countryInfoPage.CurrencySymbol, _salesTaxRegistered ? _countryInfoPage.SalesTaxSuffix : string.Empty, _allowOptions, _showDashboard, panelList.ToArray(), panelList.Count(p => p.Tag == null), totalPanel, acceptedPanel, newPanelOptions.ToArray(), quoteUnRestricted, quoteEnabled);
            // A quote page with no path has never been written. Saving it here gives it a new path
            // through Save, so the quote exists on disk as soon as the menu opens.
            if (string.IsNullOrEmpty(_tuQuotePage.Path))
                Save();
        }

        public void EditComplete(PriceOptionQuoteMenuPanel[] panels)
        {
            // This compares the edited panel count with the stored projects, and any difference is
            // reported as a removal.
            bool otherProjectRemoved = panels.Count(p => p.Tag != null) != _tuQuotePage.GetOtherProjects().Length;
            // Each remaining project is rebuilt from its panel's Tag as a new object of its
            // concrete type, with its fields copied across. Any type other than the first two goes
            // through the YourTaxInternal branch.
            _tuQuotePage.SetOtherProjects(panels.Where(p => p.Tag != null).Select(p => new { p, o = (OtherProject)p.Tag }).Select(p =>
            {
                switch ((OtherProject.ProjectType)p.o.Type)
                {
                    case OtherProject.ProjectType.SpecialProject:
                        return (OtherProject)new SpecialProject(p.o.Id, (OtherProject.ProjectType)p.o.Type, ((SpecialProject)p.o).Description, ((SpecialProject)p.o).FixedPrice, p.o.MonthlyNotUpFront, p.o.Selected, p.o.Started);
                    case OtherProject.ProjectType.MortgageReference:
                        return (OtherProject)new MortgageReference(p.o.Id, p.o.Description, (OtherProject.ProjectType)p.o.Type, ((MortgageReference)p.o).AmountBorrowed, ((MortgageReference)p.o).ValueOfProperty, ((MortgageReference)p.o).FastTrack, p.o.MonthlyNotUpFront, p.o.Selected, p.o.Started);
                    case OtherProject.ProjectType.YourTaxInternal:
                    default:
                        return (OtherProject)new YourTaxInternal(p.o.Id, p.o.Description, (OtherProject.ProjectType)p.o.Type, ((YourTaxInternal)p.o).ServiceLevels, ((YourTaxInternal)p.o).ExtraCategories, ((YourTaxInternal)p.o).SelectedServiceLevelId, p.o.MonthlyNotUpFront, p.o.Selected, p.o.Started);
                }
            }).ToArray());
            // The page is saved before the callback runs. PanelsChanged, with no panel, is sent
            // only when the count changed.
            Save();
            if (otherProjectRemoved)
                _complete(ChangeModeResult.PanelsChanged, null);
        }

        public void NewPanelRequested(string panelName)
        {
            // Names that match none of the offered options are ignored.
            switch (panelName)
            {
                case "Special Project":
                    _complete(ChangeModeResult.NewSpecialProject, null);
                    break;
                case "Mortgage Reference":
                    _complete(ChangeModeResult.NewMortgageReference, null);
                    break;
                case "Your Tax":
                    _complete(ChangeModeResult.NewYourTax, null);
                    break;
                default:
                    break;
            }
        }

        public TotalQuoteMenuPanel PriceOptionQuotePanelChanged(PriceOptionQuoteMenuPanel panel)
        {
            // The method returns null when it hands the panel off to be opened. Otherwise it
            // returns a total recomputed after the change.
            TotalQuoteMenuPanel totalPanel = null;
            List<PriceOptionQuoteMenuPanel> dummyPanelList = new List<PriceOptionQuoteMenuPanel>();
            // && binds tighter than ||, so this catches an unstarted Your Business panel, or a
            // project panel whose project is not started. Such a panel is opened through
            // PanelSelected, and nothing is saved.
            if (panel.ButtonTitle == "Your Business" && !_tuQuotePage.YourBusinessStarted || panel.Tag != null && !((OtherProject)panel.Tag).Started)
            {
                _complete(ChangeModeResult.PanelSelected, panel);
            }
            else
            {
                AcceptedQuoteMenuPanel dummyAcceptedPanel;

                // The page is written only when the toggle actually differs from the stored
                // YourBusinessEnabled.
                if (panel.ButtonTitle == "Your Business" && panel.Selected != _tuQuotePage.YourBusinessEnabled)
                {
                    _tuQuotePage.YourBusinessEnabled = panel.Selected;
                    Save();
                }
                else
                {
                    // An unchanged Your Business panel also reaches this branch. Its Tag is null,
                    // so nothing is saved and only the total is recomputed.
                    if (panel.Tag != null)
                    {
                        var otherProjects = _tuQuotePage.GetOtherProjects();
                        // First throws unless a stored project still has the panel's Id. The Tag
                        // is then pointed at the instance from the array that is written back.
                        otherProjects.First(s => s.Id == ((OtherProject)panel.Tag).Id).Selected = panel.Selected;
                        panel.Tag = otherProjects.First(s => s.Id == ((OtherProject)panel.Tag).Id);
                        _tuQuotePage.SetOtherProjects(otherProjects);
                        Save();
                    }
                }
                // Only the total is used here. The recomputed panel list and acceptance panel are
                // discarded.
                totalPanel = ReturnTotalQuoteMenuPanelAndOutOtherPanels(out dummyPanelList, out dummyAcceptedPanel);
            }
            return totalPanel;
        }

        public AcceptedQuoteMenuPanel AcceptedQuotePanelChanged(AcceptedQuoteMenuPanel panel, ref bool enabled)
        {
            // A selected acceptance panel must carry a date. Otherwise this throws before anything
            // is stored.
            if (panel.Selected && !panel.Date.HasValue)
                throw new InvalidOperationException();

            if (panel.Selected)
                _tuQuotePage.QuoteAcceptedDate = panel.Date.Value;
            else
                _tuQuotePage.QuoteAcceptedDate = DateTime.MinValue;
            Save();
            // This is refreshed after the save so the UI can lock or unlock editing. It is true
            // only for an unaccepted, unrestricted quote.
            enabled = QuoteIsEnabled();
            // The returned panel is rebuilt from the stored date, so a MinValue comes back
            // unselected. It is enabled only when the quote is unrestricted.
            return new AcceptedQuoteMenuPanel(_tuQuotePage.QuoteAcceptedDate, QuoteUnRestricted());
        }

        public void PriceOptionQuotePanelSelected(PriceOptionQuoteMenuPanel panel)
        {
            _complete(ChangeModeResult.PanelSelected, panel);
        }

        public void TotalQuotePanelSelected()
        {
            _complete(ChangeModeResult.Proposal, null);
        }

        public void ShowQuotes()
        {
            _complete(ChangeModeResult.ReturnToQuotes, null);
        }

        public void ShowOptions()
        {
            _complete(ChangeModeResult.Options, null);
        }

        public void ShowDashboard()
        {
            if (_showDashboard)
                base.AI.ActivateApplication(base.AI.Applications[0]);
        }

        private void Save()
        {
            // A page without a path is written to a fresh path from TUQuotePage.NewPagePath. A
            // page with a path is written back in place.
            if (string.IsNullOrEmpty(_tuQuotePage.Path))
                _tuQuotePage.WriteQuotePageToDisk(base.Application, base.AI, _clientPage.UITitle, TUQuotePage.NewPagePath(AI, base.Application));
            else
                _tuQuotePage.WriteQuotePageToDisk(base.Application, base.AI, _clientPage.UITitle);
        }

        private TotalQuoteMenuPanel ReturnTotalQuoteMenuPanelAndOutOtherPanels(out List<PriceOptionQuoteMenuPanel> panelList, out AcceptedQuoteMenuPanel acceptedPanel)
        {
            List<PriceOptionQuoteMenuPanel> panels = new List<PriceOptionQuoteMenuPanel>();
            string yourBusinessDescription = "";
            string specialProjectDescription = "";
            string mortgageReferenceDescription = "";
            string yourTaxDescription = "";
            // Your Business appears when it is allowed or already started, so started work stays
            // visible after the feature is turned off.
            if (_allowYourBusiness || _tuQuotePage.YourBusinessStarted)
            {
                // With monthly payment, Value is the total divided by InvestmentMonths, rounded to
                // two places. For example, 1000 over 12 months gives 83.33. With upfront payment,
                // it is the total rounded to two places. The panel is enabled only while the quote
                // is unrestricted.
                panels.Add(new PriceOptionQuoteMenuPanel("Your Business", string.IsNullOrEmpty(_tuQuotePage.YourBusinessDescription) ? yourBusinessDescription : _tuQuotePage.YourBusinessDescription, _tuQuotePage.QuoteOptions.MonthlyNotUpfrontPaymentMethod ? Math.Round(_tuQuotePage.YourBusinessTotal / _tuQuotePage.QuoteOptions.InvestmentMonths, 2) : Math.Round(_tuQuotePage.YourBusinessTotal, 2), _tuQuotePage.YourBusinessEnabled, _tuQuotePage.QuoteUnRestricted(_relevantQuotePageFeatureCodes), null, _tuQuotePage.QuoteOptions.MonthlyNotUpfrontPaymentMethod));
            }
            // Each project gets a panel when its kind is allowed or the project is started. A
            // special project is priced with Price(null), and the other kinds with the quote
            // options. A monthly project's price is divided by InvestmentMonths. Projects that get
            // no panel return null and are filtered out.
            panels.AddRange(_tuQuotePage.GetOtherProjects().Select(o =>
            {
                switch ((OtherProject.ProjectType)o.Type)
                {
                    case OtherProject.ProjectType.SpecialProject:
                        SpecialProject special = (SpecialProject)o;
                        if (_allowSpecialProject || special.Started)
                            return new PriceOptionQuoteMenuPanel("Special Project", string.IsNullOrEmpty(special.Description) ? specialProjectDescription : special.Description, special.MonthlyNotUpFront ? special.Price(null) / _tuQuotePage.QuoteOptions.InvestmentMonths : special.Price(null), special.Selected, _tuQuotePage.QuoteUnRestricted(_relevantQuotePageFeatureCodes), special, special.MonthlyNotUpFront);
                        break;
                    case OtherProject.ProjectType.MortgageReference:
                        MortgageReference mortgage = (MortgageReference)o;
                        if (_allowMRT || mortgage.Started)
                            return new PriceOptionQuoteMenuPanel("Mortgage Reference", string.IsNullOrEmpty(mortgage.Description) ? mortgageReferenceDescription : mortgage.Description, mortgage.MonthlyNotUpFront ? mortgage.Price(_tuQuotePage.QuoteOptions) / _tuQuotePage.QuoteOptions.InvestmentMonths : mortgage.Price(_tuQuotePage.QuoteOptions), mortgage.Selected, _tuQuotePage.QuoteUnRestricted(_relevantQuotePageFeatureCodes), mortgage, mortgage.MonthlyNotUpFront);
                        break;
                    case OtherProject.ProjectType.YourTaxInternal:
                        YourTaxInternal yourTax = (YourTaxInternal)o;
                        if (_allowYourTax || yourTax.Started)
                            return new PriceOptionQuoteMenuPanel("Your Tax", string.IsNullOrEmpty(yourTax.Description) ? yourTaxDescription : yourTax.Description, yourTax.MonthlyNotUpFront ? yourTax.Price(_tuQuotePage.QuoteOptions) / _tuQuotePage.QuoteOptions.InvestmentMonths : yourTax.Price(_tuQuotePage.QuoteOptions), yourTax.Selected, _tuQuotePage.QuoteUnRestricted(_relevantQuotePageFeatureCodes), yourTax, yourTax.MonthlyNotUpFront);
                        break;
                    default:
                        break;
                }
                return null;
            }).Where(p => p != null));
            panelList = panels;
            acceptedPanel = new AcceptedQuoteMenuPanel(_tuQuotePage.QuoteAcceptedDate, QuoteUnRestricted());

            // The first row follows the quote's payment method, and the second row shows the other
            // method. Both totals use the same YourBusiness calls with false.
            double firstRowValue = _tuQuotePage.QuoteOptions.MonthlyNotUpfrontPaymentMethod ? _tuQuotePage.YourBusinessGetTotalMonthlyInvestment(false) : _tuQuotePage.YourBusinessGetTotalUpfrontInvestment(false);
            double secondRowValue = _tuQuotePage.QuoteOptions.MonthlyNotUpfrontPaymentMethod ? _tuQuotePage.YourBusinessGetTotalUpfrontInvestment(false) : _tuQuotePage.YourBusinessGetTotalMonthlyInvestment(false);
            // A row labels itself only when its value is above zero. For example, with monthly
            // payment, a monthly total of 0 and an upfront total of 500 give an unlabelled first
            // row of 0 and an upfront-labelled second row of 500. SwitchRows then moves 500 and
            // its label to the first row.
            return new TotalQuoteMenuPanel("Proposal", string.Empty, firstRowValue > 0 ? (_tuQuotePage.QuoteOptions.MonthlyNotUpfrontPaymentMethod ? _totalMonthlyText : _totalUpfrontText) : string.Empty, firstRowValue, secondRowValue > 0 ? (_tuQuotePage.QuoteOptions.MonthlyNotUpfrontPaymentMethod ? _totalUpfrontText : _totalMonthlyText) : string.Empty, secondRowValue);
        }

        private bool QuoteUnRestricted()
        {
            return _tuQuotePage.QuoteUnRestricted(_relevantQuotePageFeatureCodes);
        }

        private bool QuoteIsEnabled()
        {
            // Editing is enabled only when the quote is not accepted and the feature codes leave
            // it unrestricted.
            return (!_tuQuotePage.IsQuoteAccepted && QuoteUnRestricted());
        }
    }
}
