using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

namespace App.JalvaVan.OSX
{
	/// <summary>
	/// The Register name must match the class name set in the nib, or the window loads as a plain
	/// NSWindow.
	/// </summary>
	[Register ("MainWindow")]
	public class MainWindow : NSWindow
	{
		public MainWindow () : base () {
			Initialize ();
		}
		
		// Called when created from unmanaged code
		public MainWindow (IntPtr handle) : base (handle) {
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public MainWindow (NSCoder coder) : base (coder) {
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize () {
		}
        
		void ReleaseDesignerOutlets ()
        {
        }
    }
}
