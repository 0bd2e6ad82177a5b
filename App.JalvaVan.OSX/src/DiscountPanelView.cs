using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX
{
	/// <summary>
	/// Nib-backed view for the discount panel; both constructors funnel into Initialize.
	/// </summary>
	[Register ("DiscountPanelView")]
	public class DiscountPanelView : CAParentView
	{
		#region Constructors

		// Called when created from unmanaged code
		public DiscountPanelView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public DiscountPanelView (NSCoder coder) : base (coder)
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
