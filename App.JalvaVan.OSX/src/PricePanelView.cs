using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX
{
	[Register ("PricePanelView")]
	public class PricePanelView : CAView
	{
		#region Constructors

		// Called when created from unmanaged code
		public PricePanelView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PricePanelView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{

		}

		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
