/*
 * View contract for the custom solution screen: Begin receives the total amount, the current
 * CustomSolution and a function that takes edited route entries and returns a CustomSolution. The
 * other members show warning, progress and confirm messages, and the confirm runs its callback
 * when OK is chosen.
 */
using System;

using App.RP.Common.Externals;

using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.RP.Common.ShowCustomSolutionMode
{
    public interface IShowCustomSolutionModeUserInterface : IModeUserInterface
    {
        void Begin(string title, bool editable, string currencySymbol, double totalAmount,
            CustomSolution customSolution, Func<CustomRouteEntry, CustomSolution> updateRouteProvider, bool includeAlpha);

        void ShowWarningMessage(string message);
        void ShowProgressMessage(string message);
        void ShowAlertConfirm(string title, string message, Action callBackOK);
    }
}
