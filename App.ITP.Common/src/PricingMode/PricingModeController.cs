/*
 * Runs the pricing screen for one illustration. Execute computes the default and adjusted tax
 * routes and sets the saved amount from them (default total tax minus adjusted). It then works out
 * goodwill figures and opens the UI with three star-rated service levels, whose prices come from
 * that saving and the page options. Each level carries a generator for its template PDF.
 * ServiceLevelUpdater is handed to the UI as a callback: it settles which level is selected,
 * rebuilds the levels, and writes the illustration page back. The level generators read
 * _savedAmount, so they give meaningful prices only after Execute has run.
 */
using AF.Common;
using App.ITP.Common.Externals;
using App.ITP.Common.Pages;
using App.ITP.Common.ProposalMode;
using App.ITP.Common.TaxCalculations;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;
using System;
using System.Linq;

namespace App.ITP.Common.PricingMode
{
    internal class PricingModeController : CalculateTaxModeController<IPricingModeUserInterface>, IPricingModeController
    {
        /// <summary>
        /// Menu is the only result; ShowMenu passes it to the completion callback.
        /// </summary>
        public enum ChangeModeResult
        {
            Menu
        }

        private readonly ClientPage _clientPage;
        private readonly CountryInfoPage _countryInfo;
        private readonly Action<ChangeModeResult> _complete;
        private readonly ITPIllustrationPage _illustrationPage;

        /// <summary>
        /// These results are set by Execute and are not filled in before it runs.
        /// </summary>
        private Result _yourRouteresult;
        private Result _defaultResult;
        private float _savedAmount;

        public PricingModeController(IApplication application, IApplicationInterface aI, CountryInfoPage countryInfo, ClientPage clientPage, ITPIllustrationPage illustrationPage, ITaxCalculator taxCalculator, Action<ChangeModeResult> complete)
            : base(application, aI, taxCalculator)
        {
            _clientPage = clientPage;
            _countryInfo = countryInfo;
            _complete = complete;
            _illustrationPage = illustrationPage;
        }

        public override void Execute()
        {
            // UseModifiedData also decides, further down, where profit and required income are
            // read from.
            var project = _illustrationPage.SummaryInput.UseModifiedData ? _illustrationPage.ModifiedProject : _illustrationPage.Project;
            _defaultResult = TaxCalculator.CalculateDefaultRoute(project, _clientPage, _illustrationPage.HMRC);
            // The adjusted route is built from the default result, so the default must be computed
            // first.
            _yourRouteresult = TaxCalculator.CalculateAdjustedRoute(project, _defaultResult, _illustrationPage.HMRC, _illustrationPage.SummaryInput.SalaryPer);
            // For example, a default total tax of 50,000 and an adjusted total tax of 42,000 give
            // a saving of 8,000. This saving feeds every service level price.
            _savedAmount = _defaultResult.TotalTax.Value - _yourRouteresult.TotalTax.Value;


            var profit = _illustrationPage.SummaryInput.UseModifiedData ? _illustrationPage.SummaryInput.TaxableProfit : _illustrationPage.Project.NetProfit;
            var requiredIncome = _illustrationPage.SummaryInput.UseModifiedData ? _illustrationPage.SummaryInput.RequiredIncome : _illustrationPage.Project.PartnersTotalRequiredIncome;

            var originalGoodwill = project.GWill;
            // Goodwill pricing is shown only when the project has a positive goodwill value.
            bool showGoodwillPricing = originalGoodwill > 0;

            double goodwillSaving = TaxCalculator.GoodwillSavings(project.Partners, _illustrationPage.Options.SelectedPlanningOption,
                _illustrationPage.Options.CompareGoodwillWithSalaryOrDividend, project.ERelief, project.GWill, _illustrationPage.HMRC);
            double goodwillAdditionalInvestment = TaxCalculator.GoodwillAdditionalInvestment(goodwillSaving, _illustrationPage.Options);
            // Null previous levels make GetServiceLevels restore the selection from the name
            // stored on the page. The read-only flag is inverted, so the UI is editable only when
            // the page is not read-only.
            UI.Begin("Pricing - " + _clientPage.UITitle + " - " + _illustrationPage.UIIllustrationDate, _countryInfo.CurrencySymbol, GetServiceLevels(_illustrationPage.AddSolicitor, null), _illustrationPage.AddSolicitor,
                profit, requiredIncome, _savedAmount, showGoodwillPricing, originalGoodwill, goodwillSaving, goodwillAdditionalInvestment, _illustrationPage.Options.SelectedPlanningOption, !_illustrationPage.ReadOnly,
                ServiceLevelUpdater);


        }
        /// <summary>
        /// The error argument is always assigned. The method returns null with an error message
        /// when the document is not cached; otherwise it returns the name produced by the PDF tool.
        /// </summary>
        public string GetGoodwillDocument(out string error)
        {
            var document = AI.GetCachedDocumentFile(_illustrationPage.Options.GoodwillDocumentId);

            if (string.IsNullOrEmpty(document))
            {
                error = "The Goodwill document is not currently cached!";
            }
            else
            {
                error = string.Empty;

                string fileName = UI.CreatePDFTool()
                .CreateDocument("Goodwill Service", new[] { new Lib.Common.PDF.TemplateDocument(document,
                    App.ITP.Common.ProposalMode.ProposalModeControllerFieldReplacer.GetGoodwillReplacementFields(_clientPage, _illustrationPage, _illustrationPage.HMRC, _countryInfo, TaxCalculator)) }, false);
                return fileName;

            }
            return null;
        }

        /// <summary>
        /// Works like the goodwill document, but the template is used without any replacement
        /// fields.
        /// </summary>
        public string GetOptionsDocument(out string error)
        {
            var document = AI.GetCachedDocumentFile(_illustrationPage.Options.OptionalExtrasDocumentID);

            if (string.IsNullOrEmpty(document))
            {
                error = "The Options document is not currently cached!";
            }
            else
            {
                error = string.Empty;
                string fileName = UI.CreatePDFTool().CreateDocument("Other Options", new[] { new Lib.Common.PDF.TemplateDocument(document) }, false);
                return fileName;
            }
            return null;
        }

        public Hint GetAddSolicitorHint()
        {
            return new Hint("Add solicitor/No solicitor", "The button 'Add Solicitor' when pressed includes solicitors services and pricing within the documentation and pricing screens that the software generates.\n\nWhen the 'No Solicitor' button is pressed then it switches to exclude the solicitors services and pricing from the onscreen details and documents that the software generates.");
        }

        /// <summary>
        /// Builds the levels in 5, 4, 3 star order, each priced from _savedAmount and the cap and
        /// legal charge options.
        /// </summary>
        private ServiceLevel[] GetServiceLevels(bool addSolicitor, ServiceLevel[] previousServiceLevels)
        {
            ServiceLevel[] result = new[] {
                new ServiceLevel("5 star",false, _savedAmount, _illustrationPage.Options.FiveStarCapMinimumCharge, _illustrationPage.Options.FiveStarCapPercentages, addSolicitor, _illustrationPage.Options.FiveStarLegalMinimumCharge, _illustrationPage.Options.FiveStarLegalPercentages, GetFiveStarDocument),
                new ServiceLevel("4 star",false, _savedAmount, _illustrationPage.Options.FourStarCapMinimumCharge, _illustrationPage.Options.FourStarCapPercentages, addSolicitor, _illustrationPage.Options.FourStarLegalMinimumCharge, _illustrationPage.Options.FourStarLegalPercentages, GetFourStarDocument),
                new ServiceLevel("3 star",false, _savedAmount, _illustrationPage.Options.ThreeStarCapMinimumCharge, _illustrationPage.Options.ThreeStarCapPercentages, addSolicitor, _illustrationPage.Options.ThreeStarLegalMinimumCharge, _illustrationPage.Options.ThreeStarLegalPercentages, GetThreeStarDocument)
            };
            // Previous selections are copied by index. They must therefore list levels in the same
            // 5/4/3 order, with no more than three entries.
            if (previousServiceLevels != null)
            {
                for (int i = 0; i < previousServiceLevels.Length; i++)
                    result[i].Selected = previousServiceLevels[i].Selected;
            }
            else if (!string.IsNullOrEmpty(_illustrationPage.SelectedServiceLevelName))
                result.First(level => level.Name == _illustrationPage.SelectedServiceLevelName).Selected = true;

            // If several levels are selected, the first in 5/4/3 order is stored. The casts to int
            // drop any fraction, so a price of 1234.9 is stored as 1234.
            if (result.Any(level => level.Selected == true))
            {
                var selectedLevel = result.First(level => level.Selected == true);
                _illustrationPage.SelectedServiceLevelName = selectedLevel.Name;
                _illustrationPage.SelectedServiceLevelPrice = (int)selectedLevel.Price;
                _illustrationPage.SelectedServiceLevelLegalPrice = (int)selectedLevel.SolicitorPrice;
            }
            return result;
        }

        /// <summary>
        /// The UI calls this with its current levels and solicitor choice, and it returns freshly
        /// priced levels.
        /// </summary>
        private ServiceLevel[] ServiceLevelUpdater(ServiceLevel[] serviceLevels, bool addSolicitor)
        {
            // Selection is reconciled only when a level name was stored before or a level is
            // selected now. Otherwise nothing is selected and only the solicitor flag and rebuild
            // below apply.
            if (!string.IsNullOrEmpty(_illustrationPage.SelectedServiceLevelName) ||
                (serviceLevels.Any(level => level.Selected == true)))
            {
                //if no service level is set then use the latest valid item
                if (!serviceLevels.Any(level => level.Selected == true))
                    serviceLevels.OrderByDescending(level => level.SetTime).First().Selected = true;
                //If there is more than one service level then set any but the latest valid to false 
                else if (serviceLevels.Count(level => level.Selected == true) > 1)
                    serviceLevels.OrderBy(level => level.SetTime).Take(serviceLevels.Length - 1).ToList().ForEach(level => level.Selected = false);

                var selectedLevel = serviceLevels.First(level => level.Selected == true);
                _illustrationPage.SelectedServiceLevelName = selectedLevel.Name;
                _illustrationPage.SelectedServiceLevelPrice = (int)selectedLevel.Price;
                _illustrationPage.SelectedServiceLevelLegalPrice = (int)selectedLevel.SolicitorPrice;
            }
            // The flag is stored before rebuilding so the new prices include or exclude the
            // solicitor charges. When a level is selected, GetServiceLevels overwrites the prices
            // stored just above with those recalculated prices.
            _illustrationPage.AddSolicitor = addSolicitor;
            var rebuiltLevels = GetServiceLevels(_illustrationPage.AddSolicitor, serviceLevels);
            // The page is saved with its summary after every update, so the selection and
            // solicitor choice persist.
            AI.PageWrite(Application, _illustrationPage.Path, _illustrationPage, _illustrationPage.Summary);
            return rebuiltLevels;
        }




        /// <summary>
        /// A fresh 3-star level is built only to get its current price for the template fields. Its
        /// selection state is ignored.
        /// </summary>
        private string GetThreeStarDocument(out string error)
        {
            ServiceLevel threeStarLevel = new ServiceLevel(
                "3 star",
                false,
                _savedAmount,
                _illustrationPage.Options.ThreeStarCapMinimumCharge, _illustrationPage.Options.ThreeStarCapPercentages,
                _illustrationPage.AddSolicitor,
                _illustrationPage.Options.ThreeStarLegalMinimumCharge, _illustrationPage.Options.ThreeStarLegalPercentages,
                GetThreeStarDocument);

            // The solicitor choice selects between the legal and the cap-only template.
            var document = AI.GetCachedDocumentFile(_illustrationPage.AddSolicitor ? _illustrationPage.Options.ThreeStarLegalDocumentID : _illustrationPage.Options.ThreeStarCapDocumentID);

            if (string.IsNullOrEmpty(document))
            {
                error = "The Three Star document is not currently cached!";
            }
            else
            {
                error = string.Empty;
                // Both branches fill the template with the level price and currency symbol. The
                // field set depends on the solicitor choice.
                string fileName = UI.CreatePDFTool().CreateDocument("3 Star", new[] { new Lib.Common.PDF.TemplateDocument(document,
                    _illustrationPage.AddSolicitor ? ProposalModeControllerFieldReplacer.GetThreeStarWithSolicitorReplacementFields(threeStarLevel.Price, _countryInfo.CurrencySymbol) : ProposalModeControllerFieldReplacer.GetThreeStarWithoutSolicitorReplacementFields(threeStarLevel.Price, _countryInfo.CurrencySymbol)) }, false);
                return fileName;
            }
            return null;
        }

        /// <summary>
        /// Same pattern as the 3-star generator, using the 4-star options and templates.
        /// </summary>
        private string GetFourStarDocument(out string error)
        {
            ServiceLevel fourStarLevel = new ServiceLevel(
                "4 star",
                false,
                _savedAmount,
                _illustrationPage.Options.FourStarCapMinimumCharge, _illustrationPage.Options.FourStarCapPercentages,
                _illustrationPage.AddSolicitor,
                _illustrationPage.Options.FourStarLegalMinimumCharge, _illustrationPage.Options.FourStarLegalPercentages,
                GetFourStarDocument);

            var document = AI.GetCachedDocumentFile(_illustrationPage.AddSolicitor ? _illustrationPage.Options.FourStarLegalDocumentID : _illustrationPage.Options.FourStarCapDocumentID);

            if (string.IsNullOrEmpty(document))
            {
                error = "The Four Star document is not currently cached!";
            }
            else
            {
                error = string.Empty;
                string fileName = UI.CreatePDFTool().CreateDocument("4 Star", new[] { new Lib.Common.PDF.TemplateDocument(document,
                    _illustrationPage.AddSolicitor ? ProposalModeControllerFieldReplacer.GetFourStarWithSolicitorReplacementFields(fourStarLevel.Price, _countryInfo.CurrencySymbol) : ProposalModeControllerFieldReplacer.GetFourStarWithoutSolicitorReplacementFields(fourStarLevel.Price, _countryInfo.CurrencySymbol)) }, false);
                return fileName;
            }
            return null;
        }



        /// <summary>
        /// Same pattern as the 3-star generator, using the 5-star options and templates.
        /// </summary>
        private string GetFiveStarDocument(out string error)
        {
            ServiceLevel fiveStarLevel = new ServiceLevel(
                "5 star",
                false,
                _savedAmount,
                _illustrationPage.Options.FiveStarCapMinimumCharge, _illustrationPage.Options.FiveStarCapPercentages,
                _illustrationPage.AddSolicitor,
                _illustrationPage.Options.FiveStarLegalMinimumCharge, _illustrationPage.Options.FiveStarLegalPercentages,
                GetFiveStarDocument);

            var document = AI.GetCachedDocumentFile(_illustrationPage.AddSolicitor ? _illustrationPage.Options.FiveStarLegalDocumentID : _illustrationPage.Options.FiveStarCapDocumentID);

            if (string.IsNullOrEmpty(document))
            {
                error = "The Five Star document is not currently cached!";
            }
            else
            {
                error = string.Empty;
                string fileName = UI.CreatePDFTool().CreateDocument("5 Star", new[] { new Lib.Common.PDF.TemplateDocument(document,
                    _illustrationPage.AddSolicitor ? ProposalModeControllerFieldReplacer.GetFiveStarWithSolicitorReplacementFields(fiveStarLevel.Price, _countryInfo.CurrencySymbol) : ProposalModeControllerFieldReplacer.GetFiveStarWithoutSolicitorReplacementFields(fiveStarLevel.Price, _countryInfo.CurrencySymbol)) }, false);
                return fileName;
            }
            return null;
        }

        /// <summary>
        /// Returns control to whoever created this controller, through the completion callback.
        /// </summary>
        public void ShowMenu()
        {
            _complete(ChangeModeResult.Menu);
        }

        public void ShowDashboard()
        {
            // Switches to the first entry in the application list.
            AI.ActivateApplication(AI.Applications[0]);
        }
    }
}
