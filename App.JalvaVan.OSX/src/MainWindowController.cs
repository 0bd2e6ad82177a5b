/*
 * Registers a window controller whose only setup is passing the MainWindow type and null to its
 * CANibWindowController base.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using App.JalvaVan.Common;

namespace App.JalvaVan.OSX
{
    [Register ("MainWindowController")]
	public class MainWindowController : CANibWindowController
	{
		public MainWindowController () : base (typeof(MainWindow), null)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
