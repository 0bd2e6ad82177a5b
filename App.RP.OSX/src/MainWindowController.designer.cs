using System.CodeDom.Compiler;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace App.RP.OSX
{
	[Register ("RPMainWindowController")]
	public class MainWindowController : CANibWindowController
	{
		public MainWindowController() : base (typeof (MainWindow), null) {}

		void ReleaseDesignerOutlets ()
		{	
		}
	}
}
