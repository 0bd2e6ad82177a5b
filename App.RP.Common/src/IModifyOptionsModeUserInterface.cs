/*
 * Lists the results an options-editing mode can end with, and defines that mode's view: Begin
 * takes the title, whether editing is allowed, the currency symbol, a word picker URL and the
 * LHSGroup array to show.
 */
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using Lib.Common.PDF;

namespace App.RP.Common
{
    public enum OptionsChangeModeResult
    {
        ReturnToClients,
        ReturnToIllustration,
        ReloadDefaults,
        ReloadGlobal,
        ReloadIllustration
    }
}

namespace App.RP.Common.ModifyOptionsMode
{
    public interface IModifyOptionsModeUserInterface : IModeUserInterface
    {
        void Begin(string title, bool editable, 
            string currencySymbol, string wordPickerURL,
            LHSGroup[] groups);

        IPDFTool CreatePDFTool();
    }
}
