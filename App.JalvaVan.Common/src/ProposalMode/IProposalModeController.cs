/*
 * GetReportWithBankDetails takes bank fields, a signature image and a wordVersion flag, and
 * returns a string with any error in the out parameter.
 */
using Lib.Common.Modes;

namespace App.JalvaVan.Common.ProposalMode
{
    public interface IProposalModeController : IModeController
    {
        string GetReportWithBankDetails(out string error, string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, AF.Common.IImage signature, bool wordVersion);
        void ShowQuoteMenu();
        void ShowDashboard();
    }
}
