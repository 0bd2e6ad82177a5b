/*
 * Declares the native-registered main window class and the controller that owns it. The controller
 * passes the window's type to its base, so whatever the base creates is an ITPMainWindow.
 */
using System;

using MonoMac.CoreAnimation;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;
using MonoMac.AppKit;

using Lib.OSX;
using Lib.OSX.AppCore;

using Lib.Common;

namespace App.ITP.OSX
{
	[Register("ITPMainWindow")]
	public class ITPMainWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public ITPMainWindow(IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ITPMainWindow(NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		#endregion

		#region Initalizers

		private void Initialize ()
		{

		}			

		#endregion
	}

	[Register("ITPMainWindowController")]
	public class ITPMainWindowController : CANibWindowController
	{
		#region Constructors

		/// <summary>
		/// UI creates one instance of this controller on first use and reuses it for every window
		/// operation.
		/// </summary>
		public ITPMainWindowController ()
		: base (typeof(ITPMainWindow), null)
		{

		}

		void Initialize ()
		{

		}

		#endregion


	}
}
