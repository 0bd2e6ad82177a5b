/*
 * Receives the edited MortgageReference when editing completes, or a request to show the
 * dashboard.
 */
using Lib.Common.Modes;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifyMortgageReferenceMode
{
    public interface IModifyMortgageReferenceModeController : IModeController
    {
        void ModifyComplete(MortgageReference mortgageReference);
        void ShowDashboard();
    }
}
