/*
 * Navigation requests from the business project screen: to the quote menu, to extras, or to the
 * dashboard.
 */
using Lib.Common.Modes;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifyYourBusinessProjectMode
{
    public interface IModifyYourBusinessProjectModeController : IModeController
    {
        void ShowQuoteMenu();
        void ShowExtras();
        void ShowDashboard();
    }
}
