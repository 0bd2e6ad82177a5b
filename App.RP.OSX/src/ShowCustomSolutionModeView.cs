/*
 * Registers a CAParentView subclass under the name ShowCustomSolutionModeView so nibs can create
 * it, routing both native constructors through one shared Initialize hook.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX;
using Lib.OSX.AppCore;

namespace App.RP.OSX
{
	[Register("ShowCustomSolutionModeView")]
	public class ShowCustomSolutionModeView : CAParentView
	{
		public ShowCustomSolutionModeView (IntPtr handle) : base (handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public ShowCustomSolutionModeView (NSCoder coder) : base (coder)
		{
			Initialize();
		}

		void Initialize ()
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
