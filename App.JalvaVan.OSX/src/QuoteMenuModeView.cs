using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Lib.Common;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX
{
	/// <summary>
	/// The Register name is what the XIB refers to when it creates this view.
	/// </summary>
	[Register ("QuoteMenuModeView")]
	public class QuoteMenuModeView : CAParentView
	{
		// Called when created from unmanaged code
		public QuoteMenuModeView (IntPtr handle) : base (handle) {
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public QuoteMenuModeView (NSCoder coder) : base (coder) {
			Initialize ();
		}

		// Shared initialization code
		void Initialize () {
			// Set on every path, so each constructor gives a layer-backed view before any
			// layer-based drawing runs.
			WantsLayer = true;
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
