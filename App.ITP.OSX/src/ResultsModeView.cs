/*
 * Root view for the results screen; both native constructors, the handle one and the coder one,
 * call Initialize, which sets a white background.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace App.ITP.OSX
{
	[Register("ResultsModeView")]
	public class ResultsModeView : CAParentView
	{
		public ResultsModeView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ResultsModeView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		private void Initialize ()
		{
			BackgroundColor = NSColor.White;
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
