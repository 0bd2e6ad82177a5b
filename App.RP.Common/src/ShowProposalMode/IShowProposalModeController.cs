/*
 * Proposal screen actions: build the report from the given bank details and signature image, with
 * any error given as an out value, and go to the illustration or the dashboard.
 */
using App.RP.Common.Externals;
using Lib.Common.Modes;
using Lib.Common.PDF;

namespace App.RP.Common.ShowProposalMode
{
    public interface IShowProposalModeController : IModeController
    {
        string GetReportWithBankDetails(out string error, string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, AF.Common.IImage signature);

        void ShowIllustration();

        void ShowDashboard();
    }
}
