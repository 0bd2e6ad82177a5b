/*
 * Adapts the shared client-selection view controller for this app by passing the app tint color
 * and the fixed string "Illustrations" to its base.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;

using Lib.Common;
using Lib.Common.Modes;

using Lib.OSX.AppCore;

namespace App.ITP.OSX
{
	public class ClientSelectionModeViewController :  Lib.OSX.ClientSelectionModeViewController
	{

		#region Constructors

		public ClientSelectionModeViewController (IClientSelectionModeController controller) :
		base(controller, Resources.Colors.APP_TINT, "Illustrations")
		{

		}


		#endregion
	}
}
