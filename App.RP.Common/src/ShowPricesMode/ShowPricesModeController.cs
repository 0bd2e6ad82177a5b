/*
 * Drives the pricing screen. Execute loads the price options, which also sets _isLargeCompany,
 * then starts the UI with two callbacks and creates the PDF tool. So GenerateReport only works
 * after Execute has run. Each callback saves a change to the quote page, either the solutions flag
 * or the selected option, and then recalculates the options, replacing _priceOptions.
 * GenerateReport finds a cached template by the option's position in that list and by the
 * company-size flag, then fills it with the option's fields to make a PDF. ShowIllustration and
 * ShowDashboard leave this screen.
 */
using App.RP.Common.Externals;
using App.RP.Common.Internal;
using App.RP.Common.Internals;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations;
using App.RP.Common.ShowIllustrationMode;
using AF.Common;
using Lib.Common;
using Lib.Common.PDF;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


/*
 * User can click print, get PDF Document et.c
 * User can change to Illustration mode. As so request Return
 */

namespace App.RP.Common.ShowPricesMode
{

    class ShowPricesModeController : CalculateTaxModeController<IShowPricesModeUserInterface>,
                                     IShowPricesModeController
    {
        private Lib.Common.Pages.CountryInfoPage _countryInfoPage;
        private Action<IIllustrationChangeModeResult, Common.ShowIllustrationMode.IllustrationMenuPanel> _complete;
		private IPDFTool _pdfTool;
        private IList<PriceOption> _priceOptions;
        private bool _isLargeCompany;
        private bool _isFromYourSolutions;


        public ShowPricesModeController(IApplication application, IApplicationInterface aI, Lib.Common.Pages.CountryInfoPage countryInfoPage, RPGlobalInfoPage globalInfoPage, IllustrationPage rpQuotePage, bool isFromSolutions, Action<IIllustrationChangeModeResult, Common.ShowIllustrationMode.IllustrationMenuPanel> complete)
            : base(application, aI, globalInfoPage, rpQuotePage)
        {
            _countryInfoPage = countryInfoPage;
            _complete = complete;
            _isFromYourSolutions = isFromSolutions;
        }

        /// <summary>
        /// Get a single document from cache by identity number
        /// </summary>
        /// <param name="option">The option to get from cache</param>
        /// <param name="error">Something has happend</param>
        /// <returns>Path to the document or nothing</returns>
        public string GenerateReport(Common.Externals.PriceOption option, out string error)
        {
            // The position in the most recently loaded list decides which cached document is used,
            // so the option should come from the latest reload.
            var index = _priceOptions.IndexOf(option);
            var document = GetCachedDocumentFile(index);
            if (!String.IsNullOrEmpty(document))
            {
                error = null;
                var fields = ReportFieldReplacer.PricingOptionFields(_priceOptions[index]);
                TemplateDocument[] templates = { new TemplateDocument(document, fields) };
                return _pdfTool.CreateDocument(option.Title, templates, false);
            }
            error = "This document is not currently cached";
            return null;
        }

        public void ShowIllustration()
        {
            // The mode change carries no menu panel, so null is passed.
            _complete(IIllustrationChangeModeResult.ReturnToIllustration, null);
        }

		public void ShowDashboard()
		{
		    // Switches to the first entry in AI.Applications.
		    AI.ActivateApplication(AI.Applications[0]);
        }

        public override void Execute()
        {
            _priceOptions = ReloadPriceOptions();

            // ReloadPriceOptions has just set _isLargeCompany, so Begin gets the value for the
            // options it is given.
            UI.Begin("Pricing", RPQuotePage.QuoteIsValid, _countryInfoPage.CurrencySymbol, _isLargeCompany, _priceOptions,
                     RPQuotePage.IsFromYourSolutions, UpdateSolutionProvider, UpdateSeletedPriceOption);
            _pdfTool = UI.CreatePDFTool();
        }

        private IList<PriceOption> UpdateSolutionProvider(bool isFromYourSolutions)
        {
            _isFromYourSolutions = isFromYourSolutions;
            return ReloadPriceOptions();
        }

        private IList<PriceOption> UpdateSeletedPriceOption(PriceOption priceOption)
        {
            // The index is saved before reloading, so the reload can mark that option as Selected.
            // If the option is not in the list, IndexOf gives -1, which the range check in
            // ReloadPriceOptions skips.
            RPQuotePage.SelectedPriceOption = _priceOptions.IndexOf(priceOption);
            AI.PageWrite(Application, RPQuotePage.Path, RPQuotePage, RPQuotePage.Summary);
            return ReloadPriceOptions();
        }

        private IList<PriceOption> ReloadPriceOptions()
        {
            // The quote page is written only when the flag has changed, so an unchanged reload
            // does not save again.
            if (RPQuotePage.IsFromYourSolutions != _isFromYourSolutions)
            {
                RPQuotePage.IsFromYourSolutions = _isFromYourSolutions;
                AI.PageWrite(Application, RPQuotePage.Path, RPQuotePage, RPQuotePage.Summary);
            }

            // Pricing also sets _isLargeCompany through its out parameter. GetCachedDocumentFile
            // depends on that value to map positions to documents.
            _priceOptions = Calculator.Pricing(RPQuotePage, RPQuotePage.IsFromYourSolutions, out _isLargeCompany);
            // A null result is returned unchanged, with nothing selected.
            if (_priceOptions != null)
                if (_priceOptions.Count > RPQuotePage.SelectedPriceOption && RPQuotePage.SelectedPriceOption >= 0)
                    _priceOptions[RPQuotePage.SelectedPriceOption].Selected = true;
            return _priceOptions;
        }

        private string GetCachedDocumentFile(int index)
        {
            var documentId = 0;

            var qo = RPQuotePage.QuoteOptions;
            // Large companies map 0, 1 and any other index to Advanced, PremiumPlus and Premium.
            // Small companies map them to PremiumSmall, Standard and Value. For example, a small
            // company with index 2 uses RPValueDocumentID.
            if (_isLargeCompany)
            {
                if (index == 0)
                    documentId = qo.RPAdvancedDocumentID;
                else if (index == 1)
                    documentId = qo.RPPremiumPlusDocumentID;
                else
                    documentId = qo.RPPremiumDocumentID;
            }
            else
            {
                if (index == 0)
                    documentId = qo.RPPremiumSmallDocumentID;
                else if (index == 1)
                    documentId = qo.RPStandardDocumentID;
                else
                    documentId = qo.RPValueDocumentID;
            }

            Debug.WriteLine($"Price Cache: {documentId}");

            // A null or empty path means the document is not cached, and GenerateReport then
            // returns its error message.
            var file = AI.GetCachedDocumentFile(documentId);
            return file;
        }

    }

}
