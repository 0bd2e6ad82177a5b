/*
 * Root view of the file browser popup, built from a nib through either native constructor.
 */
using Lib.OSX.AppCore;
using MonoMac.Foundation;
using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    /// <summary>
    /// The nib refers to the class by this registered name, not by the C# class name.
    /// </summary>
    [Register("TUPopupFileBrowserView")]
    public class PopupFileBrowserView : CAParentView
	{
		public PopupFileBrowserView(IntPtr handle) : base(handle)
		{
			Initialize();
		}
		#region Constructors

		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public PopupFileBrowserView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Shared initialization code
		void Initialize()
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
		#endregion
	}
}
