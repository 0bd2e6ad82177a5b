using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX.Area.Options
{
	/// <summary>
	/// OptionsView is the custom nsview in Story Board
	/// </summary>
	[Register ("OptionsView")]
	public class OptionsView : CAParentView
	{
		public OptionsView (IntPtr handle) : base(handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public OptionsView (NSCoder coder) : base(coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
			// Back layer dirty draw support
			this.WantsLayer = true;
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
