/*
 * The operations the options screen can request: copying options between division and company,
 * resetting company options, producing workings, price lists and a proposal as strings with any
 * error in an out parameter, navigation, and checks on extra items.
 */
using Lib.Common.Modes;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifyOptionsMode
{
    public interface IModifyOptionsModeController : IModeController
    {
        void CopyDivisionToCompany();
        void CopyCompanyOptionsToDivision();
        void ResetCompanyOptionsToDefault();

        string PrintWorkings(out string error);
        string PrintPriceLists(out string error);
        string PrintProposal(out string error);

        void ShowPrevious();
        void ShowDashboard();

        /// <summary>
        /// Returns a bool and passes a title and message back through out parameters.
        /// </summary>
        bool CheckEditExtraItem(OptionsExtraCategory category, OptionsExtraItem extraItem, out string title, out string message);
        bool CheckIsBundledExtraItem(OptionsExtraCategory category, OptionsExtraItem extraItem);
    }
}
