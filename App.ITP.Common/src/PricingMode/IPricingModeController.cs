/*
 * Controller contract for pricing: moves to the menu or dashboard, builds goodwill and options
 * documents with errors via out strings, and supplies the add-solicitor hint.
 */
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.ITP.Common.PricingMode
{
    public interface IPricingModeController : IModeController
    {
        void ShowMenu();

        void ShowDashboard();
        string GetGoodwillDocument(out string error);
        string GetOptionsDocument(out string error);

        Hint GetAddSolicitorHint();
    }
}
