/*
 * Begin supplies a YourBusinessProject and an updateProvider that maps one project to another;
 * GetSetItemChoice takes a SetItem and returns a SetItem.
 */
using System;

using Lib.Common.Modes;

using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifyYourBusinessProjectMode
{
    public interface IModifyYourBusinessProjectModeUserInterface : IModeUserInterface
    {
        void Begin(string salesTaxSuffix, string currencySymbol, bool showDashboard, YourBusinessProject project, bool panelEditable, Func<YourBusinessProject, YourBusinessProject> updateProvider);
        SetItem GetSetItemChoice(SetItem setItem);
    }
}
