/*
 * Lets the user pick which extras group is the quote's default. Execute offers only groups that
 * are not category-restricted and that either carry no feature-code restrictions or share at least
 * one code with the relevant codes. Each group is shown with its current Default as the initial
 * choice. The UI returns the choices to UpdateProvider, which makes the first newly pressed group
 * the only default, writes the page, and completes. Completion happens with or without a
 * selection.
 */
using AF.Common;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;
using App.JalvaVan.Common.Pages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.JalvaVan.Common.ShowExtrasMode
{
    internal class ShowExtrasModeController : Lib.Common.Modes.ModeController<IShowExtrasModeUserInterface>, IShowExtrasModeController
    {
        private TUQuotePage _tuQuotePage;

        private int[] _relevantQuotePageFeatureCodes;

        private bool _showDashboard;

        private Action _complete;

        private string _clientUITitle;

        public ShowExtrasModeController(IApplication application, IApplicationInterface aI, TUQuotePage tuQuotePage, string clientUITitle, int[] relevantQuotePageFeatureCodes, bool showDashboard, Action complete) : base(application, aI)
        {
            _tuQuotePage = tuQuotePage;
            _clientUITitle = clientUITitle;
            _relevantQuotePageFeatureCodes = relevantQuotePageFeatureCodes;
            _showDashboard = showDashboard;
            _complete = complete;
        }

        public override void Execute()
        {
            // For example, a group restricted to codes 3 and 7 is listed when the relevant codes
            // include 7. A group with a null or empty restriction list is listed unless
            // RestrictCategories is set.
            base.UI.Begin(_tuQuotePage.QuoteOptions.ExtraGroups.Where(g => (!g.RestrictCategories) && ((g.FeatureCodeRestrictions == null || !g.FeatureCodeRestrictions.Any()) || g.FeatureCodeRestrictions.Any(c => _relevantQuotePageFeatureCodes.Contains(c)))).Select(g => new BooleanSetItem(g.Id, g.Title, g.Default, null)).ToArray(), _showDashboard, UpdateProvider);
        }

        public void ShowQuote()
        {
            _complete();
        }

        public void ShowDashboard()
        {
            if (_showDashboard)
                base.AI.ActivateApplication(base.AI.Applications[0]);
        }

        private void UpdateProvider(BooleanSetItem[] choices)
        {
            int numberSelected = choices.Count(c => c.Selected);

            // Nothing is written unless at least one choice is selected. With no
            // selection the quote options stay as they are and the mode simply completes.
            if (numberSelected > 0)
            {
                List<string> pressed = choices.Where(c => c.Selected).Select(c => c.Id).ToList();

                QuoteOptions newOptions = _tuQuotePage.QuoteOptions;
                // Groups are scanned in ExtraGroups order, and only a pressed group that is not
                // already the default triggers a change. All defaults are then cleared, that group
                // becomes the default, and the scan stops. If every pressed group is already a
                // default, nothing changes, but the page is still written.
                foreach (OptionsExtraGroup option in newOptions.ExtraGroups)
                {
                    if (!option.Default && pressed.Contains(option.Id))
                    {
                        newOptions.ExtraGroups.ToList().ForEach(g => g.Default = false);
                        option.Default = true;
                        break;
                    }
                }
                _tuQuotePage.QuoteOptions = newOptions;
                _tuQuotePage.WriteQuotePageToDisk(base.Application, base.AI, _clientUITitle);
            }
                
            // This runs whether or not anything was selected or written, so the mode always
            // finishes after one round of choices.
            _complete();
        }
    }
}
