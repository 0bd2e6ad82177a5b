using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace App.RP.OSX
{
	[Register ("ModifyEntryDataModeView")]
	public class ModifyEntryDataModeView: CAParentView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="App.RP.OSX.ModifyEntryDataModeView"/> class.
		/// </summary>
		/// <param name='handle'>The handle.</param>
		public ModifyEntryDataModeView (IntPtr handle) : base (handle)
		{
			this.Initialize();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="App.RP.OSX.ModifyEntryDataModeView"/> class.
		/// </summary>
		/// <param name='coder'>The coder.</param>
		[Export ("initWithCoder:")]
		public ModifyEntryDataModeView (NSCoder coder) : base (coder)
		{
			this.Initialize();
		}
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		private void Initialize(){}
		
		/// <summary>
		/// Releases the designer outlets.
		/// </summary>
		private void ReleaseDesignerOutlets(){}
	}
}
