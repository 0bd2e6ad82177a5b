/*
 * Controller contract for the illustration menu: reacts to panel selection, moves to
 * illustrations, options or dashboard, builds report documents with errors via out strings, and
 * handles accepted-panel changes.
 */
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.ITP.Common.IllustrationMenuMode
{
    public interface IIllustrationMenuModeController : IModeController
    {
        void PanelSelected(IIllustrationMenuPanel panel);
        void ShowIllustrations();
        void ShowOptions();
        void ShowDashboard();
        string GetShortReportDocument(out string error);
        string GetLiabilityTimelineDocument(out string error);
        AcceptedIllustrationMenuPanel AcceptedQuotePanelChanged(AcceptedIllustrationMenuPanel panel);
    }
}
