/*
 * Controller contract for editing options: moves back or to the dashboard, and passes edited
 * groups through UpdateProvider, which returns groups plus an error string.
 */
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using Lib.Common.Pages;

namespace App.ITP.Common.ModifyOptionsMode
{
    public interface IModifyOptionsModeController: IModeController
    {
        void ShowPrevious();

        void ShowDashboard();

        LHSGroup[] UpdateProvider(LHSGroup[] lhsGroups, out string updateError);
    }
}
