/*
 * View contract for the proposal, started with a title, sign-button flag, extra menu groups and a
 * function mapping edited groups to updated ones; also creates PDF tools.
 */
using System;
using Lib.Common.Modes;
using Lib.Common.PDF;
using Lib.Common.OptionsTool;

namespace App.ITP.Common.ProposalMode
{
    public interface IProposalModeUserInterface : IModeUserInterface
    {
        void Begin(string title, bool signButtonEnabled, LHSMenuGroup[] extraItems, Func<LHSMenuGroup[], LHSMenuGroup[]> updateProvider);
        
        IPDFTool CreatePDFTool();
    }
}
