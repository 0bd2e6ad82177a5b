/*
 * Defines a layer-backed AppKit parent view for the options field list, which can be built from a
 * native handle or decoded from a nib, with both paths running the same setup.
 */
using MonoMac.AppKit;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using MonoMac.Foundation;
using System;
using Lib.OSX.WeakSubscription;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX.Area.Options.FieldViews {
	[Register ( "PopupFieldListView" )]
	public class PopupFieldListView : CAParentView {
		public PopupFieldListView ( IntPtr handle ) : base ( handle ) {
			this.Initialize ();
		}

		[Export ( "initWithCoder:" )]
		public PopupFieldListView ( NSCoder coder ) : base ( coder ) {
			this.Initialize ();
		}

		private void Initialize () {
			this.WantsLayer = true;
		}

		private void ReleaseDesignerOutlets () {
		}
	}
}
