/*
 * Adapts the shared client-selection screen to this app by passing the app tint colour and
 * "Illustrations" to the base controller.
 */
using Lib;
using Lib.Common;
using Lib.Common.Modes;

namespace App.RP.OSX
{
	public class ClientSelectionModeViewController : Lib.OSX.ClientSelectionModeViewController
	{
		public ClientSelectionModeViewController (IClientSelectionModeController controller) : base(controller, Resources.Colors.APP_TINT, "Illustrations")
		{
		}
	}
}
