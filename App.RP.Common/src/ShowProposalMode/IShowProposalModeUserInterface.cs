/*
 * View contract for the proposal: Begin receives the extra menu groups and a function that takes
 * the edited groups and returns the groups to show.
 */
using System;
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using Lib.Common.PDF;

namespace App.RP.Common.ShowProposalMode
{
    public interface IShowProposalModeUserInterface : IModeUserInterface
    {
        void Begin(string title, bool editable, LHSMenuGroup[] extraItems, Func<LHSMenuGroup[], LHSMenuGroup[]> updateProvider);

        IPDFTool CreatePDFTool();
    }
}
