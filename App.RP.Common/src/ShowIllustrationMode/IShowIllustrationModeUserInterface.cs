/*
 * Lists the panel kinds an illustration offers, and defines a view whose Begin receives those
 * panels together with the accepted and total quote panels, a sales tax suffix and whether to show
 * options.
 */
using Lib.Common.Modes;
using System.Collections.Generic;

namespace App.RP.Common.ShowIllustrationMode
{
    public enum IllustrationMenuPanelType
    {
        DataEntry,
        YourSolution,
        CustomSolution,
        Prices,
        Proposal
    }

    public interface IShowIllustrationModeUserInterface : IModeUserInterface
    {
        void Begin(string title, string currencySymbol, string salesTaxSuffix, 
            bool showOptions, IList<IllustrationMenuPanel> panels, AcceptedIllustrationMenuPanel acceptedIllustrationMenuPanel, TotalQuoteMenuPanel totalQuoteMenuPanel);
    }
}
