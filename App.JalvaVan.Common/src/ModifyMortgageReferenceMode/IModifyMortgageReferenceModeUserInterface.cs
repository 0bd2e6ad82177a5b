/*
 * Begin gives the screen a MortgageReference and display strings, plus delegates it can call with
 * a reference to get the total, whether the tag line shows, and the investment line text.
 */
using System;

using Lib.Common.Modes;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifyMortgageReferenceMode
{
    public interface IModifyMortgageReferenceModeUserInterface : IModeUserInterface
    {
        void Begin(string title, string salesTaxSuffix, string currencySymbol, string tagLine, bool showDashboard, MortgageReference project, Func<MortgageReference, double> totalProvider, Func<MortgageReference, bool> tagLineVisibleProvider, Func<MortgageReference, string> investmentLineProvider, bool enabled);
    }
}
