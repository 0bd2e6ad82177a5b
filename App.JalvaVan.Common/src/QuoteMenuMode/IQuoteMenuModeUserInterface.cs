/*
 * Begin gives the quote menu its price option panels, total and accepted panels, the available
 * panel names, the count of fixed price options, and display flags.
 */
using Lib.Common.Modes;

namespace App.JalvaVan.Common.QuoteMenuMode
{
    public interface IQuoteMenuModeUserInterface : IModeUserInterface
    {
        void Begin(string title, string currencySymbol, string salesTaxSuffix, bool showOptions, bool showDashboard, PriceOptionQuoteMenuPanel[] panels, int fixedPriceOptions, TotalQuoteMenuPanel total, AcceptedQuoteMenuPanel accept, string[] panelNames, bool showEditting, bool enabled);
    }
}
