/*
 * View contract for data entry: Begin receives the current DataEntry and a function that takes an
 * edited entry and returns the entry to show.
 */
using App.RP.Common.Externals;
using Lib.Common.Modes;
using System;

namespace App.RP.Common.ModifyEntryDataMode
{
    public interface IModifyEntryDataModeUserInterface : IModeUserInterface
    {
        void Begin(string title, bool editable, 
            string currencySymbol, bool allowPartnership, string partnersTitle, 
            DataEntry dataEntry, Func<DataEntry, DataEntry> updateProvider);

        void ShowWarningMessage(string message);
    }
}
