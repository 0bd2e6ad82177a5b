/*
 * Registers a parent view with the Objective-C runtime so it can be created from a native handle
 * or from a nib through initWithCoder:, and both paths call Initialize.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX
{
	[Register("ModifySpecialProjectModeView")]
	public class ModifySpecialProjectModeView : CAParentView
	{
		public ModifySpecialProjectModeView(IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export("initWithCoder:")]
		public ModifySpecialProjectModeView(NSCoder coder) : base (coder)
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
