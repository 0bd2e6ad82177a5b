/*
 * Begin sets the proposal screen's title and flags, and CreatePDFTool supplies a PDF tool.
 */
using Lib.Common.Modes;
using Lib.Common.PDF;

namespace App.JalvaVan.Common.ProposalMode
{
    public interface IProposalModeUserInterface : IModeUserInterface
    {
        void Begin(string title, bool showDashboard, bool enabled);
        IPDFTool CreatePDFTool();
    }
}
