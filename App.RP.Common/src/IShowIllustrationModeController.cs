/*
 * Lists the results an illustration mode can end with, and the controller actions: select a panel,
 * open the options, go to the dashboard or the illustration list, and update the accepted-quote
 * panel, which returns the panel to use.
 */
using Lib.Common;
using Lib.Common.Modes;

namespace App.RP.Common
{
    public enum IIllustrationChangeModeResult
    {
        PanelSelected,
        ReturnToIllustration,
        ReturnToIllustrations,
        Options
    }
}

namespace App.RP.Common.ShowIllustrationMode
{
    public interface IShowIllustrationModeController : IModeController
    {
        void PanelSelected(IllustrationMenuPanel panel);
        void ShowOptions();

        void ShowDashboard();
        void ShowIllustrations();

        AcceptedIllustrationMenuPanel AcceptedQuotePanelChanged(AcceptedIllustrationMenuPanel panel);
    }
}
