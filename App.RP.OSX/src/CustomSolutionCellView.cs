/*
 * A nib-loaded cell view that shows a title label beside a circle selection indicator. Populate
 * sets the text, and SetAsSelected turns the circle on or off. The circle's selected color is set
 * to the app tint once the nib wakes.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;

using Lib.OSX;
using Lib.OSX.AppCore;
using App.RP.Common.Externals;
using static App.RP.OSX.Resources;

namespace App.RP.OSX
{
	[Register("CustomSolutionCellView")]
	public class CustomSolutionCellView : CANibContentView
	{
		#region Outlets

		[Outlet]
		CircleSelectableView CircleView { get; set; }

		[Outlet]
		NSTextField LabelTitle { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (LabelTitle != null) {
				LabelTitle.Dispose ();
				LabelTitle = null;
			}

			if (CircleView != null) {
				CircleView.Dispose ();
				CircleView = null;
			}
		}

		#endregion

		public CustomSolutionCellView() { }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Outlets are connected by the time AwakeFromNib runs, so the circle can be configured
			// here.
			CircleView.SelectedColor = Colors.APP_TINT;
		}

		/// <summary>
		/// A null title shows as an empty label.
		/// </summary>
		public void Populate(string title)
		{
			LabelTitle.StringValue = title ?? String.Empty;
		}

		public void SetAsSelected(bool selected)
		{
			CircleView.Selected = selected;
		}
		
	}
}
