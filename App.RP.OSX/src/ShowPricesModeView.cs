/*
 * Registers a parent view for nib loading under the name ShowPricesModeView; both constructors
 * call Initialize, which turns on layer backing.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using System;
using Lib.OSX.AppCore;

namespace App.RP.OSX
{
	[Register("ShowPricesModeView")]
	public class ShowPricesModeView : CAParentView
	{
		public ShowPricesModeView (IntPtr handle) : base(handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ShowPricesModeView (NSCoder coder) : base(coder)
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
