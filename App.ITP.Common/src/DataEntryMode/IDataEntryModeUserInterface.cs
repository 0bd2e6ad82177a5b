/*
 * View contract for data entry, started with labels, partner add/edit/delete switches, a project,
 * and a function mapping an edited project to an updated one.
 */
using System;
using App.ITP.Common.Externals;
using Lib.Common.Modes;

namespace App.ITP.Common.DataEntryMode
{
    public interface IDataEntryModeUserInterface : IModeUserInterface
    {
        void Begin(string currencySymbol, string title, string partnersTitle, string partnerInformationTitle, bool partnerAddEnabled, bool partnerEditEnabled, bool partnerDeleteEnabled, Project project, Func<Project, Project> updateProvider);
    }
}
