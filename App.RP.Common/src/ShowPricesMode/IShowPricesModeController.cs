/*
 * Prices screen actions: build a report for a chosen PriceOption, with any error given as an out
 * value, and go to the illustration or the dashboard.
 */
using App.RP.Common.Externals;
using Lib.Common.Modes;
using Lib.Common.PDF;

namespace App.RP.Common.ShowPricesMode
{
    public interface IShowPricesModeController : IModeController
    {
        string GenerateReport(PriceOption option, out string error);

        void ShowIllustration();

        void ShowDashboard();
    }
}
