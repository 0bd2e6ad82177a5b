/*
 * Navigation for options mode: to the dashboard, to the previous screen, or reloading the options.
 */
using Lib.Common.Modes;

namespace App.RP.Common.ModifyOptionsMode
{
    public interface IModifyOptionsModeController : IModeController
    {
        void ShowDashboard();

        void ShowPrevious();

        void ReloadOptions();
    }
}
