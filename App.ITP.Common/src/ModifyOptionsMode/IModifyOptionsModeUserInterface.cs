/*
 * View contract for the options editor: starts with labels, a word-picker URL and LHS groups,
 * creates PDF tools, and asks yes/no questions answered through a callback.
 */
using System;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using Lib.Common.PDF;

namespace App.ITP.Common.ModifyOptionsMode
{
    public interface IModifyOptionsModeUserInterface: IModeUserInterface
    {
        void Begin(string title, string currencySymbol, string wordPickerURL, LHSGroup[] items);

        IPDFTool CreatePDFTool();

        void AskUser(string message, Action<bool> returnAction);
    }
}
