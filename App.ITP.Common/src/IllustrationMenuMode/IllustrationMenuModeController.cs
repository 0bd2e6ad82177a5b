/*
 * Drives the illustration menu screen. Execute may first recompute the adjusted route, then works
 * out the headline tax-saving and price figures and hands them, with four fixed panels, to the
 * user interface. It also saves a page that has no path yet. Later user actions come back as calls
 * that pass a ChangeModeResult to the completion callback, activate the first application, store
 * the accepted date, or fill cached PDF templates. All figures come from the illustration page,
 * the client page and the tax calculator held by the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AF.Common;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.ProposalMode;
using App.ITP.Common.TaxCalculations;
using Lib.Common.Modes;
using Lib.Common.PDF;

namespace App.ITP.Common.IllustrationMenuMode
{
    internal class IllustrationMenuModeController : CalculateTaxModeController<IIllustrationMenuModeUserInterface>, IIllustrationMenuModeController, IModeController
    {
        /// <summary>
        /// Tells the completion callback which navigation the user chose. Only PanelSelected passes
        /// a panel; the other two pass null.
        /// </summary>
        public enum ChangeModeResult
        {
            PanelSelected, 
            ReturnToIllustrations, 
            Options
        }

        private readonly Lib.Common.Pages.ClientPage _clientPage;

        private readonly Lib.Common.Pages.CountryInfoPage _countryInfoPage;

        private readonly ITPIllustrationPage _illustrationPage;

        private readonly bool _allowOptions;

        private readonly Action<IllustrationMenuModeController.ChangeModeResult, IIllustrationMenuPanel> _complete;

        public IllustrationMenuModeController(IApplication application, IApplicationInterface aI, Lib.Common.Pages.ClientPage clientPage, Lib.Common.Pages.CountryInfoPage countryInfoPage, ITPIllustrationPage illustrationPage, App.ITP.Common.TaxCalculations.ITaxCalculator calculator, bool allowOptions, Action<IllustrationMenuModeController.ChangeModeResult, IIllustrationMenuPanel> complete)
            : base(application, aI, calculator)
        {
            this._clientPage = clientPage;
            this._countryInfoPage = countryInfoPage;
            this._illustrationPage = illustrationPage;
            this._allowOptions = allowOptions;
            this._complete = complete;
        }

        public override void Execute()
        {
            // Recomputes the route when the slider is still at its default or the page marks it as
            // stale. Clearing the flag afterwards lets a later Execute with a moved slider skip
            // this step.
            if (this._illustrationPage.SummaryInput.SliderValue == App.ITP.Common.Externals.SummaryInput.SliderDefaultValue || this._illustrationPage.SummaryInput.NeedToRecalculateYourRoute)
            {
                this._illustrationPage.CalculateBestAdjustedRoute(base.TaxCalculator, this._clientPage);
                this._illustrationPage.SummaryInput.NeedToRecalculateYourRoute = false;
            }
            // An accepted date equal to default(DateTime), which is DateTime.MinValue, is shown as
            // null. The panel's last flag is true only when a proposal completion date is set and
            // data entry is complete.
            AcceptedIllustrationMenuPanel acceptedIllustrationMenuPanel = new AcceptedIllustrationMenuPanel(this._illustrationPage.IllustrationAcceptedDate.GetValueOrDefault() == default(DateTime) ? null : this._illustrationPage.IllustrationAcceptedDate, this._illustrationPage.IllustrationAcceptedDate != DateTime.MinValue, this._illustrationPage.ProposalCompletedDate != DateTime.MinValue && this._illustrationPage.DataEntryScreenCompleted);
            InternalProject selectedProject = this._illustrationPage.SelectedProject;
            Result result = base.TaxCalculator.CalculateDefaultRoute(selectedProject, this._clientPage, this._illustrationPage.HMRC);
            // The adjusted route is derived from the default route's result, so the default must
            // be calculated first. The summary input supplies the salary percentage.
            Result result2 = base.TaxCalculator.CalculateAdjustedRoute(selectedProject, result, this._illustrationPage.HMRC, this._illustrationPage.SummaryInput.SalaryPer);
            string firstRowText = "";
            string firstRowDetails = "";
            double firstRowValue = 0.0;
            // The first row keeps a blank label and a zero value unless the adjusted route shows a
            // positive saving.
            if (result2.PotentialTaxSaving > 0.0)
            {
                firstRowText = "Possible tax savings";
                firstRowValue = result2.PotentialTaxSaving;
            }
            string secondRowText = "";
            string secondRowDetails = "";
            double secondRowValue = 0.0;
            // The row's value sums the selected service-level price and the price of every
            // selected optional extra across all groups. Example: a service price of 1500 plus
            // extras of 200 and 50 gives 1750.
            if (this._illustrationPage.SelectedServiceLevelPrice > 0 || this._illustrationPage.SelectedServiceLevelLegalPrice > 0)
            {
                secondRowText = "Price";
                secondRowValue = this._illustrationPage.SelectedServiceLevelPrice + this._illustrationPage.Options.OptionalExtraGroups.SelectMany((OptionalExtraGroup group) => group.Items).Where((OptionalExtra extra) => extra.Selected).Select((OptionalExtra extra) => extra.Price).Sum();
            }
            // Goodwill savings are added to the first-row value whenever goodwill is positive. The
            // "(Including Goodwill)" note is set only when the adjusted route also showed a
            // saving.
            if (selectedProject.GWill > 0)
            {
                if (result2.PotentialTaxSaving > 0.0)
                {
                    firstRowDetails = "(Including Goodwill)";
                }
                double goodwillSavings = base.TaxCalculator.GoodwillSavings(selectedProject.Partners, this._illustrationPage.Options.SelectedPlanningOption, this._illustrationPage.Options.CompareGoodwillWithSalaryOrDividend, selectedProject.ERelief, selectedProject.GWill, this._illustrationPage.HMRC);
                firstRowValue += goodwillSavings;
                // Under the same price condition as above, the price row also gains the extra
                // goodwill planning cost, which is computed from the goodwill savings and the
                // options.
                if (this._illustrationPage.SelectedServiceLevelPrice > 0 || this._illustrationPage.SelectedServiceLevelLegalPrice > 0)
                {
                    secondRowDetails = "(Including Goodwill Planning)";
                    secondRowValue += base.TaxCalculator.GoodwillAdditionalInvestment(goodwillSavings, this._illustrationPage.Options);
                }
            }
            TotalIllustrationMenuPanel totalIllustrationMenuPanel = new TotalIllustrationMenuPanel("Proposal", firstRowText, firstRowDetails, firstRowValue, secondRowText, secondRowDetails, secondRowValue);
            // The title combines the client title and the illustration date. The panel list is
            // rebuilt on every Execute.
            base.UI.Begin("Illustration for " + this._clientPage.UITitle + " - " + this._illustrationPage.UIIllustrationDate, this._countryInfoPage.SalesTaxSuffix, this._countryInfoPage.CurrencySymbol, this._allowOptions, this.CreatePanels().ToArray(), acceptedIllustrationMenuPanel, totalIllustrationMenuPanel);
            // The page is saved only when the illustration page has no path yet. A new illustration page
            // gets a fresh path.
            if (string.IsNullOrEmpty(this._illustrationPage.Path))
            {
                base.AI.PageWrite(base.Application, string.IsNullOrEmpty(this._illustrationPage.Path) ? ITPIllustrationPage.NewPagePath() : this._illustrationPage.Path, this._illustrationPage, this._illustrationPage.GetSummary(this._clientPage));
            }
        }

        public void PanelSelected(IIllustrationMenuPanel panel)
        {
            this._complete(IllustrationMenuModeController.ChangeModeResult.PanelSelected, panel);
        }

        public void ShowIllustrations()
        {
            this._complete(IllustrationMenuModeController.ChangeModeResult.ReturnToIllustrations, null);
        }

        public void ShowOptions()
        {
            this._complete(IllustrationMenuModeController.ChangeModeResult.Options, null);
        }

        /// <summary>
        /// Activates the first entry in Applications, so that list must not be empty.
        /// </summary>
        public void ShowDashboard()
        {
            base.AI.ActivateApplication(base.AI.Applications[0]);
        }

        /// <summary>
        /// Has the DocumentHelper.DocumentFunction&lt;string&gt; shape, so it can serve as a
        /// document callback. When the short report template is not cached, it returns null with an
        /// error message. Otherwise it fills the template's fields, returns the created PDF
        /// document and sets error to an empty string.
        /// </summary>
        public string GetShortReportDocument(out string error)
        {
            string cachedDocumentFile = base.AI.GetCachedDocumentFile(this._illustrationPage.Options.ShortReportDocumentID);
            if (string.IsNullOrEmpty(cachedDocumentFile))
            {
                error = "The Short Report document is not currently cached!";
            }
            else
            {
                error = string.Empty;
                IPDFTool iPDFTool = base.UI.CreatePDFTool();
                string document = iPDFTool.CreateDocument("Short Report", new TemplateDocument[]
                {
                    new TemplateDocument(cachedDocumentFile, ProposalModeControllerFieldReplacer.GetShortReportReplacementFields(this._illustrationPage, this._illustrationPage.HMRC, this._countryInfoPage, this._clientPage, base.TaxCalculator))
                }, false);
                return document;
            }
            return null;
        }

        /// <summary>
        /// Follows the same flow as GetShortReportDocument but uses the liability timeline
        /// template. Its field builder also receives the application interface.
        /// </summary>
        public string GetLiabilityTimelineDocument(out string error)
        {
            string cachedDocumentFile = base.AI.GetCachedDocumentFile(this._illustrationPage.Options.LiabilityTimelineDocumentID);
            if (string.IsNullOrEmpty(cachedDocumentFile))
            {
                error = "The Liability Timeline document is not currently cached!";
            }
            else
            {
                error = string.Empty;
                IPDFTool iPDFTool = base.UI.CreatePDFTool();
                string document = iPDFTool.CreateDocument("Liability Timeline", new TemplateDocument[]
                {
                    new TemplateDocument(cachedDocumentFile, ProposalModeControllerFieldReplacer.GetLiabilityTimelineReplacementFields(this._illustrationPage, this._illustrationPage.HMRC, this._countryInfoPage, this._clientPage, base.AI, base.TaxCalculator))
                }, false);
                return document;
            }
            return null;
        }

        /// <summary>
        /// Accepting shows a warning first. The page then stores the panel's date only when the
        /// panel is selected and clears it otherwise, and is written back to its existing path. The
        /// returned panel shows the stored date, with a default date shown as null.
        /// </summary>
        public AcceptedIllustrationMenuPanel AcceptedQuotePanelChanged(AcceptedIllustrationMenuPanel panel)
        {
            if (panel.Selected)
            {
                base.UI.ShowMessage("Warning!", "Accepting this illustration will prevent any further changes to it.");
            }
            ITPIllustrationPage illustrationPage = this._illustrationPage;
            DateTime? date = panel.Date;
            illustrationPage.IllustrationAcceptedDate = ((!panel.Selected) ? null : date);
            base.AI.PageWrite(base.Application, this._illustrationPage.Path, this._illustrationPage, this._illustrationPage.GetSummary(this._clientPage));
            return new AcceptedIllustrationMenuPanel((this._illustrationPage.IllustrationAcceptedDate.GetValueOrDefault() == default(DateTime)) ? null : this._illustrationPage.IllustrationAcceptedDate, panel.Selected, panel.Enabled);
        }

        /// <summary>
        /// Four panels in a fixed order. Only their titles are set, and Tag stays null.
        /// </summary>
        private List<IllustrationMenuPanel> CreatePanels()
        {
            return new List<IllustrationMenuPanel>
            {
                new IllustrationMenuPanel("Data Entry"),
                new IllustrationMenuPanel("Results"),
                new IllustrationMenuPanel("Summary"),
                new IllustrationMenuPanel("Pricing")
            };
        }
    }
}
