/*
 * App-specific quote selection screen that passes the controller, the app tint color and the text
 * "Quotes" to its base class.
 */
using Lib.Common.Modes;
using Lib.OSX;
namespace App.JalvaVan.OSX
{
    public class QuoteSelectionModeViewController : Lib.OSX.QuoteSelectionModeViewController
    {
        public QuoteSelectionModeViewController (IQuoteSelectionModeController controller) : base(controller, Resources.Colors.APP_TINT, "Quotes") {
        }
    }
}
