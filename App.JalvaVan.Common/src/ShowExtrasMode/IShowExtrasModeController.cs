/*
 * Navigation from the extras screen: to the quote or to the dashboard.
 */
using Lib.Common.Modes;

namespace App.JalvaVan.Common.ShowExtrasMode
{
    public interface IShowExtrasModeController : IModeController
    {
        void ShowQuote();
        void ShowDashboard();
    }
}
