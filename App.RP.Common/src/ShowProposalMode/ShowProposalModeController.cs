/*
 * Runs the proposal screen. Execute opens the UI with a menu of optional extras built from the
 * quote and creates the PDF tool, so it must run before GetReportWithBankDetails. When the user
 * ticks extras, DoUpdateProvider copies the ticks back into the quote by position, saves the page
 * and rebuilds the menu. GetReportWithBankDetails fills the cached proposal template and a payment
 * form with client, pricing and bank fields, merges them into one PDF, and stamps the first
 * completion date.
 */
using System;
using System.Linq;
using AF.Common;
using App.RP.Common.Internal;
using App.RP.Common.Internals;
using App.RP.Common.RemunerationCalculations;
using Lib.Common;
using Lib.Common.PDF;
using Lib.Common.Pages;
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using App.RP.Common.Pages;

namespace App.RP.Common.ShowProposalMode
{
	class ShowProposalModeController : CalculateTaxModeController<IShowProposalModeUserInterface>, IShowProposalModeController
	{
        readonly CountryInfoPage _countryInfoPage;
        Action<IIllustrationChangeModeResult, ShowIllustrationMode.IllustrationMenuPanel> _complete;
		/// <summary>
		/// Assigned only in Execute, so it stays null until Execute has run.
		/// </summary>
		IPDFTool _pdfTool;
        readonly ClientPage _clientPage;
        readonly CompanySettingsPage _companySettingsPage;

        public ShowProposalModeController(IApplication application, IApplicationInterface aI, CountryInfoPage countryInfoPage, RPGlobalInfoPage globalInfoPage, CompanySettingsPage companySettingsPage, ClientPage clientPage, IllustrationPage rpQuotePage, Action<IIllustrationChangeModeResult, ShowIllustrationMode.IllustrationMenuPanel> complete) : base (application, aI, globalInfoPage, rpQuotePage) {
			_countryInfoPage = countryInfoPage;
			_companySettingsPage = companySettingsPage;
			_clientPage = clientPage;
			_complete = complete;
		}

		#region IShowProposalModeController implementation

		/// <summary>
		/// Returns the path of the generated PDF, or null with error set; every return path assigns
		/// error.
		/// </summary>
		public string GetReportWithBankDetails (out string error, string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature) {
			// -1 means no pricing option is chosen, and nothing else is looked up in that case.
			if (RPQuotePage.SelectedPriceOption == -1) {
                error = "The proposal cannot be generated as no pricing service is selected";
                return null;
            }

            bool large;
            var prices = Calculator.Pricing (RPQuotePage, RPQuotePage.IsFromYourSolutions, out large);
		    var options = RPQuotePage.QuoteOptions;
		    // The large flag from Pricing picks both this template and the matching field set
		    // below, which keeps the two paired.
		    var proposalID = large ? options.FPALargeDocumentID : options.FPASmallDocumentID;
			var proposalFile = AI.GetCachedDocumentFile(proposalID);

			var directDebitID = (options.PaymentType == PaymentType.DirectDebit) ? options.DirectDebitDocumentID : options.StandingOrderDocumentID;
            var directDebitFile = AI.GetCachedDocumentFile(directDebitID);

            // Both templates must already be cached; if either is missing, the method reports that
            // and builds no partial document.
            if(proposalFile != null && directDebitFile != null) {
                ReplacementField[] proposalReplacementFields = null;
                if (large)
                    proposalReplacementFields = ReportFieldReplacer.ProposalFPALargeCompanyFields (AI, _clientPage, RPQuotePage, prices, _countryInfoPage.CurrencySymbol, signature);
                else
                    proposalReplacementFields = ReportFieldReplacer.ProposalFPASmallCompanyFields (AI, _clientPage, RPQuotePage, prices, _countryInfoPage.CurrencySymbol, signature);

                // This total is used only on the standing-order form: the chosen price option plus
                // every selected extra. For example, an option price of 500 with ticked extras of
                // 100 and 50 gives 650. If SelectedPriceOption lies past the price list, only the
                // extras count.
                double totalPrice = 0;
				if (prices.Count > RPQuotePage.SelectedPriceOption) {
					totalPrice += prices [RPQuotePage.SelectedPriceOption].AmountInvestment;
				}
				if (RPQuotePage.QuoteOptions.OptionsExtraCategories != null) {
					foreach (var category in RPQuotePage.QuoteOptions.OptionsExtraCategories) {
						foreach (var item in category.Items) {
							if (item.Selected)
								totalPrice += item.Price;
						}
					}
				}
                ReplacementField[] directDebitReplacementFields;
                if(options.PaymentType == PaymentType.DirectDebit) {
                    directDebitReplacementFields = ReportFieldReplacer.ProposalDirectDebitReplacementFields(bankAddress, bankAccountName, bankSortCode, bankAccountNumber, signature);
                } else {
                    directDebitReplacementFields = ReportFieldReplacer.ProposalStandingOrderReplacementFields(AI, _companySettingsPage, bankAddress, bankAccountName, bankSortCode, bankAccountNumber, signature, totalPrice, _countryInfoPage.CurrencySymbol);
                }
                error = null;
                
                var main = string.Format("{0} - {1} - {2}", "Proposal", _clientPage.UITitle, RPQuotePage.UIQuoteDate);
                // The proposal pages come first and the payment form second, merged into one
                // document titled from the client and the quote date.
                var path = _pdfTool.CreateDocument(main, new TemplateDocument[]{
                                                  new TemplateDocument(proposalFile, proposalReplacementFields),
                                                  new TemplateDocument(directDebitFile, directDebitReplacementFields)
                                              }, false);
                
                if(path != null) {
					// The date is stamped only on the first successful generation, while it is
					// unset or still DateTime.MinValue, and the page is saved at once; later runs
					// leave it unchanged.
					if(!RPQuotePage.ProposalCompletedDate.HasValue || RPQuotePage.ProposalCompletedDate.Value == DateTime.MinValue)
					{
						RPQuotePage.ProposalCompletedDate =  DateTime.Now;
						AI.PageWrite(Application, RPQuotePage.Path, RPQuotePage, RPQuotePage.Summary);
					}
				}
				return path;

			} 
			error = "This document is not currently cached";
			return null;
		}

		public void ShowIllustration () {
			_complete (IIllustrationChangeModeResult.ReturnToIllustration, null);
		}

		public void ShowDashboard () {
			AI.ActivateApplication (AI.Applications [0]);
		}
		#endregion

		public override void Execute () 
		{
            // The menu is built before Begin, and DoUpdateProvider is handed over as the callback
            // that receives the user's changes.
            var items = GenerateExtraItems();
            UI.Begin("Proposal - " + _clientPage.UITitle + " - " + RPQuotePage.UIQuoteDate, RPQuotePage.QuoteNotAccepted, items, DoUpdateProvider);
            _pdfTool = UI.CreatePDFTool();  
        }

        LHSMenuGroup[] GenerateExtraItems() {

            // Categories and their items are both sorted by Order, and DoUpdateProvider relies on
            // that same order to map rows back to items. A price of 1250.4 shows as 1,250 after
            // the symbol. With no categories, an empty menu is returned.
            if(RPQuotePage.QuoteOptions.OptionsExtraCategories != null)
                return RPQuotePage.QuoteOptions.OptionsExtraCategories.OrderBy(category => category.Order).Select(category =>
			         new LHSMenuGroup(category.Title, category.Items.OrderBy(item => item.Order).Select(item =>
				         new GenericLabelRow<bool>(string.Format("{0} ({1} {2:#,0})", item.Title, _countryInfoPage.CurrencySymbol, item.Price), value: item.Selected, enabled: RPQuotePage.QuoteNotAccepted, bold: false)).ToArray())).ToArray();
            else return new LHSMenuGroup[0];
        }

        /// <summary>
        /// Group i is taken as the i-th category by Order and row j as the j-th item by Order,
        /// matching GenerateExtraItems. Each row's tick is copied onto its item, then the page is
        /// saved and a fresh menu is built from the stored state.
        /// </summary>
        LHSMenuGroup[] DoUpdateProvider(LHSMenuGroup[] menuGroups)
        {
            var quoteOptions = RPQuotePage.QuoteOptions;
            for (int i = 0; i < menuGroups.Length; i++)
            {
                var category = quoteOptions.OptionsExtraCategories.OrderBy(c => c.Order).ElementAt(i);
                var orderedItems = category.Items.OrderBy(item => item.Order).ToArray();
                var menuGroup = menuGroups[i];
                for (int j = 0; j < menuGroup.Rows.Length; j++)
                {
                    var row = menuGroup.Rows[j] as GenericLabelRow<bool>;
                    var item = orderedItems[j];
                    item.Selected = row.Value;
                }
            }
            RPQuotePage.QuoteOptions = quoteOptions;
            AI.PageWrite(Application, RPQuotePage.Path, RPQuotePage, RPQuotePage.Summary);
            return GenerateExtraItems();
        }
    }
}
