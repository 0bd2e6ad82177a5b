/*
 * Controller contract for the summary screen: recomputes figures from input, handles the three
 * zero-in-company buttons, supplies hints and moves to other modes.
 */
using App.ITP.Common.Externals;
using Lib.Common;
using Lib.Common.Modes;

namespace App.ITP.Common.SummaryMode
{
    public interface ISummaryModeController : IModeController
    {
        /// <summary>
        /// The input is passed by ref, so the controller can hand back a replaced or adjusted input
        /// along with the new Summary.
        /// </summary>
        Summary Update(ref SummaryInput input);
        void SalaryZeroInCompanyButton();
        void DividendRouteZeroInCompanyButton();
        void YourRouteZeroInCompanyButton();
        Hint GetIllegalDividendHint();
        Hint GetDefaultRouteHint();
        Hint GetSalaryRouteHint();
        Hint GetDividendRouteHint();
        Hint GetYourRouteRouteHint();
        Hint GetZeroInCoHint();
        Hint GetModifiedDataHint();
        Hint GetAdjustSliderBarHint();
        void ShowMenu();
        void ShowDashboard();
        void ShowDataEntry();
        void ShowPricing();
    }
}
