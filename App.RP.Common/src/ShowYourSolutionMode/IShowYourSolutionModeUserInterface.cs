/*
 * View contract for the your-solution screen: Begin receives the Solution list and the
 * includeAlpha flag, and ShowAlertPopup runs its callback when the popup closes.
 */
using System;
using System.Collections.Generic;

using App.RP.Common.Externals;

using Lib.Common.Modes;

using App.RP.Common.Pages;

namespace App.RP.Common.ShowYourSolutionMode
{
    public interface IShowYourSolutionModeUserInterface : IModeUserInterface
    {
        void ShowAlertPopup(string title, string message, Action callbackClose);

        void Begin(string title, string currencySymbol,
            IList<Solution> solutions, bool includeAlpha);
    }
}
