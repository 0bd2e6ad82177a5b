/*
 * Registers a view under the Objective-C name AddEditClientView, and each of its three
 * constructors turns on layer backing through Initialize.
 */
using System;
using MonoMac.Foundation;

namespace Lib.OSX
{
	[Register("AddEditClientView")]
	public class AddEditClientView : Lib.OSX.AppCore.CAParentView
	{
		public AddEditClientView ()
		{
			Initialize ();
		}

		public AddEditClientView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")] 
		public AddEditClientView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
			WantsLayer = true;
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
