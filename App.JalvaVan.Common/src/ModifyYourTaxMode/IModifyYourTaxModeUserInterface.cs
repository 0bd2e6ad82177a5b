/*
 * Begin supplies a YourTax project, display strings and an editability flag, with delegates for
 * the total, tag line visibility and investment line; GetSetItemChoice maps one SetItem to
 * another.
 */
using System;

using Lib.Common.Modes;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifyYourTaxMode
{
    public interface IModifyYourTaxModeUserInterface : IModeUserInterface
    {
        void Begin(string title, string salesTaxSuffix, string currencySymbol, string tagLine, bool showDashboard, YourTax project, bool panelEditable, Func<YourTax, double> totalProvider, Func<YourTax, bool> tagLineVisibleProvider, Func<YourTax, string> investmentLineProvider);
        SetItem GetSetItemChoice(SetItem setItem);
    }
}
