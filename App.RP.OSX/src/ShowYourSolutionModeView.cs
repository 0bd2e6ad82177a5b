/*
 * Registers a parent view for nib loading under the name ShowYourSolutionModeView; both
 * constructors call Initialize, which sets nothing, leaving behavior to the base view.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using System;
using Lib.OSX.AppCore;

namespace App.RP.OSX
{
	[Register("ShowYourSolutionModeView")]
	public class ShowYourSolutionModeView : CAParentView
	{
		public ShowYourSolutionModeView (IntPtr handle) : base(handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ShowYourSolutionModeView (NSCoder coder) : base(coder)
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
