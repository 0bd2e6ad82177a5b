/*
 * Root view for a pricing screen that turns its background white as soon as it is constructed,
 * whether it is built from a native handle or decoded from a nib.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Lib.OSX.AppCore;
using Lib.OSX;

namespace App.ITP.OSX
{
	[Register ("PricingModeView")]
	public class PricingModeView : CAParentView
	{
		public PricingModeView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public PricingModeView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		private void Initialize ()
		{
			this.BackgroundColor = NSColor.White;
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
