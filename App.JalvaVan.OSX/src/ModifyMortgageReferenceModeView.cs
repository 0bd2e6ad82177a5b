/*
 * Registers a plain parent view class with the Objective-C runtime so that a nib can create it,
 * either from a native handle or by decoding it from an archive.
 */
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using MonoMac.Foundation;
using System;

namespace App.JalvaVan.OSX {
	[Register ( "ModifyMortgageReferenceModeView" )]
	public class ModifyMortgageReferenceModeView : CAParentView {
		public ModifyMortgageReferenceModeView ( IntPtr handle ) : base ( handle ) {
			this.Initialize ();
		}

		[Export ( "initWithCoder:" )]
		public ModifyMortgageReferenceModeView ( NSCoder coder ) : base ( coder ) {
			this.Initialize ();
		}

		private void Initialize () {
		}

		private void ReleaseDesignerOutlets () {
		}
	}
}
