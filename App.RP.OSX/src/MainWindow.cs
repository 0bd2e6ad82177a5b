using System.CodeDom.Compiler;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace App.RP.OSX
{
	public partial class MainWindow : NSWindow
    {
	}
}
