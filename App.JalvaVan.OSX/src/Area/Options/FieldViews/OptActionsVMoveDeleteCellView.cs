/*
 * Table cell with move up, move down and delete buttons. Clicks are forwarded to its cell view
 * model, and all three buttons are enabled or disabled together from that view model's IsEnabled
 * flag.
 */
using System;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
	[Register ("OptActionsVMoveDeleteCellView")]
	public class OptActionsVMoveDeleteCellView : OptFieldCellView
	{
		[Outlet] CACocoaButton ButtonMoveUp { get; set; }
		[Outlet] CACocoaButton ButtonMoveDown { get; set; }
		[Outlet] CACocoaButton ButtonDelete { get; set; }

		public OptActionsVMoveDeleteCellView ()
		{
		}

		[Action ("OnButtonMoveUpClicked:")]
		void OnButtonMoveUpClicked (NSObject sender)
		{
			// The null-conditional call ignores a click when no view model is assigned.
			ViewModel?.MoveUp (null);
		}

		[Action ("OnButtonMoveDownClicked:")]
		void OnButtonMoveDownClicked (NSObject sender)
		{
			ViewModel?.MoveDown (null);
		}

		[Action ("OnButtonDeleteClicked:")]
		void OnButtonDeleteClicked (NSObject sender)
		{
			ViewModel?.Delete (null);
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Button images load from resources embedded in this class's assembly.
			ButtonMoveUp.SetImageResource ("App.JalvaVan.OSX.Resources.Up-arrow.png", GetType ().Assembly);
			ButtonMoveDown.SetImageResource ("App.JalvaVan.OSX.Resources.Down-arrow.png", GetType ().Assembly);
			ButtonDelete.SetImageResource ("App.JalvaVan.OSX.Resources.Delete.png", GetType ().Assembly);
		}

		protected override void SetViewModel (OptFieldCellViewModel value)
		{
			base.SetViewModel (value);

			// value is read right after the base call, so it must not be null here.
			ButtonMoveUp.Enabled = value.IsEnabled;
			ButtonMoveDown.Enabled = value.IsEnabled;
			ButtonDelete.Enabled = value.IsEnabled;
		}

		void ReleaseDesignerOutlets ()
		{
			// Each outlet is disposed and then cleared, so a second call skips it.
			if (ButtonMoveUp != null) {
				ButtonMoveUp.Dispose ();
				ButtonMoveUp = null;
			}

			if (ButtonMoveDown != null) {
				ButtonMoveDown.Dispose ();
				ButtonMoveDown = null;
			}

			if (ButtonDelete != null) {
				ButtonDelete.Dispose ();
				ButtonDelete = null;
			}
		}
	}
}
