/*
 * Defines a view class registered with the native runtime under "DataEntryModeView". It can be
 * built from a native handle or decoded from a XIB file, and it paints itself white once the nib
 * has loaded.
 */
using System;

using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

using  Lib.Common;

using App.ITP.Common;
using App.ITP.Common.DataEntryMode;
using App.ITP.Common.Externals;
using System.Linq;

using Lib.OSX.AppCore;

namespace App.ITP.OSX
{
	[Register("DataEntryModeView")]
	public class DataEntryModeView : CAParentView
	{
		#region Constructors

		// Called when created from unmanaged code
		public DataEntryModeView (IntPtr handle) : base (handle)
		{
			// Both constructors call Initialize, so setup placed there runs however the view is
			// created.
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public DataEntryModeView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		#endregion

		#region Initializers

		private void Initialize ()
		{

		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Set after base.AwakeFromNib, so the nib's outlets are already connected when the
			// color is applied.
			BackgroundColor = NSColor.White;
		}


		#endregion

		#region Private Methods


		private void ReleaseDesignerOutlets ()
		{
		}

		#endregion



	}
}
