/*
 * Controller contract for the custom solution screen. It offers Hint getters for each figure and
 * route, and two searches, best tax and best net result, for a scenario index. Each search passes
 * a CustomSolution and a flag to the callback it is given, rather than returning them. The
 * remaining members cancel or go to pricing, the illustration or the dashboard.
 */
using System;

using App.RP.Common.Externals;

using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;

using App.RP.Common.Pages;

namespace App.RP.Common.ShowCustomSolutionMode
{
    public interface IShowCustomSolutionModeController : IModeController
    {
        Hint GetEffectiveRatePersonalTaxHint();
        Hint GetEffectiveTaxRateOnExtractionInclFees();
        Hint GetCustomSolutionHint();
        Hint GetEffectiveRatePersonalTaxCustomSolutionHint();
        Hint GetBestTaxResultHint();
        Hint GetBestNetResultHint();
        Hint GetBonusRouteHint();
        Hint GetDividendRouteHint();
        Hint GetInterestRouteHint();
        Hint GetAlphaIndexTradesRouteHint();
        Hint GetPotentialTaxSavingCustomSolutionHint();
        Hint GetEditDistributeAmountsHint();

        void BestTaxResult(Action<CustomSolution, bool> updateSolutionAction, int scenarioIndex);
        void BestNetResult(Action<CustomSolution, bool> updateSolutionAction, int scenarioIndex);

        void Cancel();
        void ShowPricing();
        void ShowIllustration();

        void ShowDashboard();
    }
}
