/*
 * Controller contract for the your-solution screen: Hint getters for each route and result figure,
 * plus navigation to pricing, the custom solution, the illustration or the dashboard.
 */
using App.RP.Common.Externals;

using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;

using App.RP.Common.Pages;

namespace App.RP.Common.ShowYourSolutionMode
{
    public interface IShowYourSolutionModeController : IModeController
    {
        Hint GetBonusHint();
        Hint GetDividendHint();
        Hint GetInterestHint();
        Hint GetAlphaIndexTradesHint();
        Hint GetEffectiveRatePersonalTaxHint();
        Hint GetPotentialTaxSavingYourSolutionsHint();
        Hint GetYourSolutionsHint();

        void ShowPricing();
        void ShowCustomSolution();
        void ShowIllustration();

        void ShowDashboard();
    }
}
