/*
 * Begin gives the options screen an Options object with permission flags and document picker URLs.
 * The screen can also create PDF and document picker tools.
 */
using System;
using System.Threading.Tasks;

using Lib.Common.Modes;
using Lib.Common.PDF;
using Lib.Common.DocPicker;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifyOptionsMode
{
    public interface IModifyOptionsModeUserInterface : IModeUserInterface
    {
        /// <summary>
        /// Several allow values are ints rather than bools. updateProvider maps Options to Options,
        /// and docPickerProvider returns a Task of int.
        /// </summary>
        void Begin(string title, string previousMode, bool showDashboard, bool noSBInterfaceEnabled, Options options, bool editable, bool quoteNotDivisionOptions, bool canEditCompanyOptions, string wordDocumentPickerURL, string pdfDocumentPickerURL, bool allowYourBusiness, bool allowYourTax, bool allowMRT, bool allowSpecialProject, int allowPMI, int allowTotalAccountingSolutionServiceLevel, int allowTotalAccountingSolutionExtraGroup, Func<Options, Options> updateProvider, Func<string, int, bool, Task<int>> docPickerProvider);
        IPDFTool CreatePDFTool();
        IDocPickerTool CreateDocPickerTool();
    }
}
