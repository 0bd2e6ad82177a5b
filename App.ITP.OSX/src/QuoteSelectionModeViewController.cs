/*
 * Adapts the shared quote-selection view controller for this app by passing the app tint color and
 * the fixed string "Illustrations" to its base.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;

using Lib.Common;
using Lib.Common.Modes;

using Lib.OSX.AppCore;


namespace App.ITP.OSX
{
	public class QuoteSelectionModeViewController : Lib.OSX.QuoteSelectionModeViewController
	{
		#region ClientsControllerImpl

		#region Constructors

		public QuoteSelectionModeViewController (IQuoteSelectionModeController controller):
		base(controller, Resources.Colors.APP_TINT, "Illustrations")
		{

		}

		#endregion

		#endregion

	}
}
