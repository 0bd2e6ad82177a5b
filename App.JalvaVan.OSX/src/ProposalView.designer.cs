using System;

using Lib.OSX.AppCore;

using MonoMac.Foundation;

namespace App.JalvaVan.OSX
{
	partial class ProposalView : CAParentView
	{
		public ProposalView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ProposalView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
			this.WantsLayer = true;
		}

		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
