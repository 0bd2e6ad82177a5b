/*
 * View contract for the illustration menu, started with labels, a showOptions flag, the panels
 * plus accepted and total panels; it also shows messages and creates PDF tools.
 */
using AF.Common;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.PDF;

namespace App.ITP.Common.IllustrationMenuMode
{
    public interface IIllustrationMenuModeUserInterface : IModeUserInterface
    {
        void Begin(string title, string salesTaxSuffix, string currencySymbol, bool showOptions, IllustrationMenuPanel[] panels, AcceptedIllustrationMenuPanel acceptedIllustrationMenuPanel, TotalIllustrationMenuPanel totalIllustrationMenuPanel);
        void ShowMessage(string title, string message);

        IPDFTool CreatePDFTool();
    }
}
