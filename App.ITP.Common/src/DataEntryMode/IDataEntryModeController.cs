/*
 * Controller contract for data entry, letting the mode move to the menu, dashboard, results or
 * summary modes.
 */
using System;
using App.ITP.Common.Externals;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.ITP.Common.DataEntryMode
{
    public interface IDataEntryModeController :IModeController
    {
        /// <summary>
        /// Each Show method reports failure through errorString and hands back, through decision, a
        /// callback that takes a bool.
        /// </summary>
        void ShowMenu(out string errorString, out Action<bool> decision);
        void ShowDashboard(out string errorString, out Action<bool> decision);
        void ShowResults(out string errorString, out Action<bool> decision);
        void ShowSummary(out string errorString, out Action<bool> decision);
    }
}
