/*
 * Adapts the shared quote-selection screen to this app by passing the app tint colour and
 * "Illustrations" to the base controller.
 */
using Lib;
using Lib.Common;
using Lib.Common.Modes;

namespace App.RP.OSX
{
	public class QuoteSelectionModeViewController : Lib.OSX.QuoteSelectionModeViewController
	{
		public QuoteSelectionModeViewController (IQuoteSelectionModeController controller) : base(controller, Resources.Colors.APP_TINT, "Illustrations")
		{
		}
	}
}
