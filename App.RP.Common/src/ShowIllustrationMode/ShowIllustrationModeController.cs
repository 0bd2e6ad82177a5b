using System;
using System.Collections.Generic;
using System.Linq;
using AF.Common;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations;
using Lib.Common.Pages;

namespace App.RP.Common.ShowIllustrationMode
{
    /// <summary>
    /// The illustration screen: the panels leading to every step of the quote, the switch that
    /// records the client's acceptance with its date, and the totals of the chosen price option.
    /// </summary>
    internal class ShowIllustrationModeController : CalculateTaxModeController<IShowIllustrationModeUserInterface>, IShowIllustrationModeController
    {
        private readonly CountryInfoPage _countryInfoPage;
        private readonly ClientPage _clientPage;
        private readonly Action<IIllustrationChangeModeResult, IllustrationMenuPanel> _complete;

        public ShowIllustrationModeController(IApplication application, IApplicationInterface aI, CountryInfoPage countryInfoPage, RPGlobalInfoPage globalInfoPage, ClientPage clientPage, IllustrationPage rpQuotePage, Action<IIllustrationChangeModeResult, IllustrationMenuPanel> complete)
            : base(application, aI, globalInfoPage, rpQuotePage)
        {
            _countryInfoPage = countryInfoPage;
            _clientPage = clientPage;
            _complete = complete;
        }

        public override void Execute()
        {
            UI.Begin("Illustration for " + _clientPage.UITitle + " - " + RPQuotePage.UIQuoteDate, _countryInfoPage.CurrencySymbol, _countryInfoPage.SalesTaxSuffix,
                true, CreatePanels(), CreateAcceptedPanel(), CreateTotalPanel());
        }

        #region IShowIllustrationModeController implementation

        /// <summary>
        /// A null panel is ignored; no mode goes with it.
        /// </summary>
        public void PanelSelected(IllustrationMenuPanel panel)
        {
            if (panel != null)
                _complete(IIllustrationChangeModeResult.PanelSelected, panel);
        }

        public void ShowOptions()
        {
            _complete(IIllustrationChangeModeResult.Options, null);
        }

        public void ShowDashboard()
        {
            AI.ActivateApplication(AI.Applications[0]);
        }

        public void ShowIllustrations()
        {
            _complete(IIllustrationChangeModeResult.ReturnToIllustrations, null);
        }

        /// <summary>
        /// Stores the acceptance date (MinValue when not accepted), saves the quote and returns the
        /// panel as stored. An accepted quote can no longer be changed.
        /// </summary>
        public AcceptedIllustrationMenuPanel AcceptedQuotePanelChanged(AcceptedIllustrationMenuPanel panel)
        {
            RPQuotePage.QuoteAcceptedDate = panel.Selected && panel.Date.HasValue ? panel.Date.Value : DateTime.MinValue;
            AI.PageWrite(Application, RPQuotePage.Path, RPQuotePage, RPQuotePage.Summary);
            return CreateAcceptedPanel();
        }

        #endregion

        /// <summary>
        /// The order matters: the screen puts the first four panels in its cells and the last one
        /// on the proposal panel.
        /// </summary>
        private IList<IllustrationMenuPanel> CreatePanels()
        {
            return new List<IllustrationMenuPanel>
            {
                new IllustrationMenuPanel { PanelType = IllustrationMenuPanelType.DataEntry },
                new IllustrationMenuPanel { PanelType = IllustrationMenuPanelType.YourSolution },
                new IllustrationMenuPanel { PanelType = IllustrationMenuPanelType.CustomSolution },
                new IllustrationMenuPanel { PanelType = IllustrationMenuPanelType.Prices },
                new IllustrationMenuPanel { PanelType = IllustrationMenuPanelType.Proposal }
            };
        }

        /// <summary>
        /// A quote can be accepted once its proposal has been produced from valid data; an
        /// accepted quote can always be set back.
        /// </summary>
        private AcceptedIllustrationMenuPanel CreateAcceptedPanel()
        {
            var proposalCompleted = RPQuotePage.ProposalCompletedDate.HasValue && RPQuotePage.ProposalCompletedDate.Value != DateTime.MinValue;
            return new AcceptedIllustrationMenuPanel(RPQuotePage.QuoteAcceptedDate)
            {
                Enabled = !RPQuotePage.QuoteNotAccepted || (proposalCompleted && RPQuotePage.DataEntryIsValid)
            };
        }

        /// <summary>
        /// The tax saving and the price of the chosen price option, the price with the selected
        /// optional extras. Without valid data or a chosen option both rows stay empty.
        /// </summary>
        private TotalQuoteMenuPanel CreateTotalPanel()
        {
            double taxSaving = 0;
            double price = 0;
            string priceDetails = string.Empty;
            if (RPQuotePage.DataEntryIsValid)
            {
                // The shared engine keeps the last quote's solutions, so they are worked out again
                // for this quote before pricing reads them.
                Calculator.YourSolutionsFormulas(RPQuotePage);
                bool largeCompany;
                var priceOptions = Calculator.Pricing(RPQuotePage, RPQuotePage.IsFromYourSolutions, out largeCompany);
                if (priceOptions != null && RPQuotePage.SelectedPriceOption >= 0 && RPQuotePage.SelectedPriceOption < priceOptions.Count)
                {
                    var priceOption = priceOptions[RPQuotePage.SelectedPriceOption];
                    taxSaving = priceOption.AmountOfTaxSaved;
                    price = priceOption.AmountInvestment;
                    var categories = RPQuotePage.QuoteOptions.OptionsExtraCategories;
                    if (categories != null)
                    {
                        var extras = categories.Where(c => c.Items != null).SelectMany(c => c.Items).Where(i => i.Selected).Sum(i => i.Price);
                        if (extras > 0)
                        {
                            price += extras;
                            priceDetails = "(Including Optional Extras)";
                        }
                    }
                }
            }
            return new TotalQuoteMenuPanel(string.Empty, taxSaving, priceDetails, price);
        }
    }
}
