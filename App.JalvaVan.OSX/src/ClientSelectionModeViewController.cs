/*
 * App-specific client selection screen that passes the controller, the app tint color and the text
 * "Quotes" to the library base class.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.CodeDom.Compiler;
using Lib.OSX;
using Lib.OSX.AppCore;
namespace App.JalvaVan.OSX
{
    public class ClientSelectionModeViewController : Lib.OSX.ClientSelectionModeViewController
    {
        public ClientSelectionModeViewController (Lib.Common.Modes.IClientSelectionModeController controller) : base(controller, Resources.Colors.APP_TINT, "Quotes") {          
        }
    }
}
