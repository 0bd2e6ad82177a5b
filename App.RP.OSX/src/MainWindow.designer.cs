using System;
using System.CodeDom.Compiler;
using MonoMac.Foundation;
using MonoMac.AppKit;
namespace App.RP.OSX
{
	[Register ("RPMainWindow")]
	public partial class MainWindow 
	{
		public MainWindow ()
		{
			Initialize ();
		}

		public MainWindow (IntPtr handle) : base(handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public MainWindow (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{    
		}

		void ReleaseDesignerOutlets ()
		{	
		}
	}
}
