/*
 * Declares a view registered with the Objective-C runtime as ShowIllustrationModeView, whose only
 * constructor wraps an existing native object from its handle.
 */
using System;
using App.RP.Common;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX;
using Lib.OSX.AppCore;
using Lib.Common;
using Lib.Common.Modes;
using App.RP.Common.ShowIllustrationMode;
using App.RP.Common.ShowYourSolutionMode;
using MonoMac.CoreGraphics;
using MonoMac;

namespace App.RP.OSX
{
	[Register("ShowIllustrationModeView")]
	public class ShowIllustrationModeView : CAParentView
	{
		public ShowIllustrationModeView (IntPtr ptr) : base(ptr) {}

		void ReleaseDesignerOutlets ()
		{	
		}
	}
}
