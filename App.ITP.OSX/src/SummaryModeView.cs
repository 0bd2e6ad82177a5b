/*
 * Registers a native view type whose two constructors both call Initialize, so it gets a white
 * background whether built from a native handle or an archive.
 */
using System;
using System.CodeDom.Compiler;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using App.ITP.Common;
using Lib.OSX;

namespace App.ITP.OSX
{
	[Register ("SummaryModeView")]
	public class SummaryModeView : CAParentView
	{
		public SummaryModeView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		/// <summary>
		/// Exporting initWithCoder: lets the Objective-C runtime call this constructor when
		/// unarchiving the view.
		/// </summary>
		[Export ("initWithCoder:")]
		public SummaryModeView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
			this.BackgroundColor = NSColor.White;
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
