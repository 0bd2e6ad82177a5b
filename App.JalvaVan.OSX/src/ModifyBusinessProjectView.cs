/*
 * Registers a native-backed view whose two construction paths, from a native handle or from a nib
 * coder, both run the empty Initialize hook.
 */
namespace App.JalvaVan.OSX
{
	using System;

	using MonoMac.Foundation;

	using Lib.OSX.AppCore;

	[Register("ModifyBusinessProjectView")]
	public partial class ModifyBusinessProjectView : CAParentView
	{
		public ModifyBusinessProjectView(IntPtr handle) : base (handle)
		{
			Initialize();
		}
		[Export("initWithCoder:")]
		public ModifyBusinessProjectView(MonoMac.Foundation.NSCoder coder) : base (coder)
		{
			Initialize();
		}

		void Initialize ()
		{
		}
	}
}
