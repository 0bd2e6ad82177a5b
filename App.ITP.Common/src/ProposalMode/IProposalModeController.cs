/*
 * Controller contract for the proposal: generates a document from bank details and a signature
 * image, reporting failure through error, and moves to the menu or dashboard.
 */
using AF.Common;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.ITP.Common.ProposalMode
{
    public interface IProposalModeController : IModeController
    {
        string GenerateDocument(string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature, out string error);

        void ShowMenu();

        void ShowDashboard();
    }
}
