/*
 * Handles quote menu events: finished edits of price option panels, requests for a new panel by
 * name, panel changes and selections, and navigation.
 */
using Lib.Common.Modes;

namespace App.JalvaVan.Common.QuoteMenuMode
{
    public interface IQuoteMenuModeController : IModeController
    {
        void EditComplete(PriceOptionQuoteMenuPanel[] panels);
        void NewPanelRequested(string panelName);
        TotalQuoteMenuPanel PriceOptionQuotePanelChanged(PriceOptionQuoteMenuPanel panel);
        /// <summary>
        /// enabled is passed by ref, so the controller can read the current state and change it for
        /// the caller.
        /// </summary>
        AcceptedQuoteMenuPanel AcceptedQuotePanelChanged(AcceptedQuoteMenuPanel panel, ref bool enabled);
        void PriceOptionQuotePanelSelected(PriceOptionQuoteMenuPanel panel);
        void TotalQuotePanelSelected();
        void ShowQuotes();
        void ShowOptions();
        void ShowDashboard();
    }
}
