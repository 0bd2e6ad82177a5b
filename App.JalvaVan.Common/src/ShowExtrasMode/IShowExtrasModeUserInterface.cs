/*
 * Begin passes BooleanSetItem choices, a dashboard flag, and an Action that takes an array of
 * those items.
 */
using System;
using Lib.Common.Modes;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ShowExtrasMode
{
    public interface IShowExtrasModeUserInterface : IModeUserInterface
    {
        void Begin(BooleanSetItem[] choices, bool showDashboard, Action<BooleanSetItem[]> updateProvider);
    }
}
