/*
 * Begin supplies a SpecialProject, display strings and an enabled flag, with delegates the screen
 * calls on the project to get its total, tag line visibility and investment line.
 */
using System;

using Lib.Common.Modes;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifySpecialProjectMode
{
    public interface IModifySpecialProjectModeUserInterface : IModeUserInterface
    {
        void Begin(string title, string salesTaxSuffix, string currencySymbol, string tagLine, bool showDashboard, SpecialProject project, Func<SpecialProject, double> totalProvider, Func<SpecialProject, bool> tagLineVisibleProvider, Func<SpecialProject, string> investmentLineProvider, bool enabled);
    }
}
