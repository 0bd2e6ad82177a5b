/*
 * ModifyReturn takes a YourTax and returns one; ModifyComplete receives the finished project.
 */
using Lib.Common.Modes;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifyYourTaxMode
{
    public interface IModifyYourTaxModeController : IModeController
    {
        YourTax ModifyReturn(YourTax project);
        void ModifyComplete(YourTax project);
        void ShowDashboard();
    }
}
