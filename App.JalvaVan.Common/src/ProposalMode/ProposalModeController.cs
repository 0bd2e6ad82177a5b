/*
 * Runs the proposal screen for one client quote. Execute opens the UI with a title built from the
 * client title and quote date, and passes whether the dashboard is shown and whether the quote is
 * still unaccepted. GetReportWithBankDetails gets template documents from
 * ProposalModeControllerGenerator, with the bank details and signature filled in, and renders them
 * through the UI's PDF tool as a PDF or Word file. When a file is produced, it stamps the proposal
 * completed date on the shared quote page and writes that page to disk. ShowQuoteMenu leaves the
 * mode through the completion callback.
 */
using AF.Common;
using Lib.Common.PDF;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.JalvaVan.Common.ProposalMode
{
    internal class ProposalModeController : Lib.Common.Modes.ModeController<IProposalModeUserInterface>, IProposalModeController
    {
        private Lib.Common.Pages.ClientPage _clientPage;
        private Pages.TUQuotePage _tuQuotePage;
        private Lib.Common.Pages.CountryInfoPage _countryInfoPage;
        private Lib.Common.Pages.CompanySettingsPage _companySettingsPage;
        private bool _showDashboard;
        private Action _complete;

        public ProposalModeController(IApplication application, IApplicationInterface aI, Lib.Common.Pages.ClientPage clientPage, Pages.TUQuotePage tuQuotePage, Lib.Common.Pages.CountryInfoPage countryInfoPage, Lib.Common.Pages.CompanySettingsPage companySettingsPage, bool showDashboard, Action complete) : base(application, aI)
        {
            _clientPage = clientPage;
            _tuQuotePage = tuQuotePage;
            _countryInfoPage = countryInfoPage;
            _companySettingsPage = companySettingsPage;
            _showDashboard = showDashboard;
            _complete = complete;
        }

        public override void Execute()
        {
            // The third argument is true only while the quote has not been accepted.
            base.UI.Begin("Proposal - " + _clientPage.UITitle + " - " + _tuQuotePage.UIQuoteDate, _showDashboard, !_tuQuotePage.IsQuoteAccepted);
        }

        public string GetReportWithBankDetails(out string error, string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature, bool wordVersion = false)
        {
            string filePath = CreateProposalPDF(out error, bankName, bankAddress, bankAccountName, bankSortCode, bankAccountNumber, signature, wordVersion);
            // An empty path means a generator error, a rendering failure or no templates. In those
            // cases the quote page is neither stamped nor written, so the completed date only
            // marks runs that produced a file.
            if (!string.IsNullOrEmpty(filePath))
            {
                _tuQuotePage.ProposalCompletedDate = DateTime.Now;
                _tuQuotePage.WriteQuotePageToDisk(base.Application, base.AI, _clientPage.UITitle);
            }

            return filePath;
        }

        public void ShowQuoteMenu()
        {
            _complete();
        }

        public void ShowDashboard()
        {
            // This does nothing unless the mode was started with the dashboard enabled. Otherwise
            // it activates the first application in the interface's list.
            if (_showDashboard)
                base.AI.ActivateApplication(base.AI.Applications[0]);
        }

        private string CreateProposalPDF(out string error, string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature, bool wordVersion)
        {
            string pdfFilePath = string.Empty;
            error = string.Empty;
            // The generator can set error itself. A non-empty error or a null list skips
            // rendering, and the generator's error goes back to the caller unchanged.
            List<TemplateDocument> templates = ProposalModeControllerGenerator.CreateProposalTemplates(base.AI, _clientPage, _tuQuotePage, out error, _countryInfoPage, _companySettingsPage, bankName, bankAddress, bankAccountName, bankSortCode, bankAccountNumber, signature);
            if (string.IsNullOrEmpty(error) && templates != null)
            {
                try
                {
                    var title = $"{"Proposal"} - {_clientPage.UITitle} - {_tuQuotePage.UIQuoteDate}";
                    // An empty template list gives an empty path but no error message.
                    pdfFilePath = templates.Any() ? base.UI.CreatePDFTool().CreateDocument(title, templates.ToArray(), wordVersion) : string.Empty;
                }
                catch (Exception)
                {
                    // Any exception from rendering is replaced by this fixed message, and its
                    // details are dropped. The path stays empty, so the caller skips the save.
                    error = "The proposal cannot be created due to an incorrect file format";
                }
            }
            return pdfFilePath;
        }
    }
}
