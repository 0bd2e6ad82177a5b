/*
 * Receives the finished SpecialProject when editing completes, or a request to show the dashboard.
 */
using Lib.Common.Modes;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifySpecialProjectMode
{
    public interface IModifySpecialProjectModeController : IModeController
    {
        void ModifyComplete(SpecialProject project);
        void ShowDashboard();
    }
}
