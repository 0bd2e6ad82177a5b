using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX
{
	/// <summary>
	/// Nib-backed view for the description panel; both constructors funnel into Initialize.
	/// </summary>
	[Register ("DescriptionPanelView")]
	public class DescriptionPanelView : CAParentView
	{
		#region Constructors

		// Called when created from unmanaged code
		public DescriptionPanelView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public DescriptionPanelView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		/// <summary>
		/// Empty hook shared by the handle and coder constructors.
		/// </summary>
		void Initialize ()
		{

		}

		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
