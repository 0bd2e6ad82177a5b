/*
 * Controller contract for results: moves to the menu, dashboard, data entry or summary, and
 * supplies the retained-profit hint.
 */
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.ITP.Common.ResultsMode
{
    public interface IResultModeController : IModeController
    {
        void ShowMenu();

        void ShowDashboard();
        void ShowDataEntry();
        void ShowSummary();
        Hint GetRetainedProfitHint();
    }
}
