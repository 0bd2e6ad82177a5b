/*
 * Extends the quote menu row for editing with delete, move up and move down buttons. Each one
 * forwards to the matching view model method and ignores clicks while no view model is set. After
 * the base Populate fills the row, the move buttons are enabled from the view model's CanMoveUp
 * and CanMoveDown.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using App.JalvaVan.Common;
using App.JalvaVan.Common.QuoteMenuMode;

namespace App.JalvaVan.OSX
{
	[Register("QuoteMenuModeEditingCellView")]
	public class QuoteMenuModeEditingCellView : QuoteMenuModeCellView
	{
		[Outlet]
		CACocoaButton ButtonDelete { get; set; }
		
		[Outlet]
		CACocoaButton ButtonMoveDown { get; set; }
		
		[Outlet]
		CACocoaButton ButtonMoveUp { get; set; }
		
		[Action("DeleteItem:")]
		void DeleteItem(NSObject sender)
		{
			var viewModel = ViewModel;
			if (viewModel == null)
				return;
			viewModel.Delete();
		}
		
		[Action("MoveItemUp:")]
		void MoveItemUp(NSObject sender)
		{
			var viewModel = ViewModel;
			if (viewModel == null)
				return;
			viewModel.MoveUp();
		}
		
		[Action("MoveItemDown:")]
		void MoveItemDown(NSObject sender)
		{
			var viewModel = ViewModel;
			if (viewModel == null)
				return;
			viewModel.MoveDown();
		}

		void ReleaseDesignerOutlets ()
		{
			if (ButtonDelete != null) {
				ButtonDelete.Dispose ();
				ButtonDelete = null;
			}

			if (ButtonMoveDown != null) {
				ButtonMoveDown.Dispose ();
				ButtonMoveDown = null;
			}

			if (ButtonMoveUp != null) {
				ButtonMoveUp.Dispose ();
				ButtonMoveUp = null;
			}

			// ButtonDetail is declared in the base class but is released here along with the
			// editing buttons.
			if (ButtonDetail != null) {
				ButtonDetail.Dispose ();
				ButtonDetail = null;
			}
		}
		
		public QuoteMenuModeEditingCellView()
		{
		}

		public override void AwakeFromNib ()
		{
			// The base runs first, so the switch wiring and the detail arrow image are in place
			// before the editing button images are set.
			base.AwakeFromNib ();

			var assembly = this.GetType().Assembly;
			this.ButtonDelete.SetImageResource(Resources.Images.IMG_QUOTE_DELETE, assembly);
			this.ButtonMoveUp.SetImageResource(Resources.Images.IMG_QUOTE_UP, assembly);
			this.ButtonMoveDown.SetImageResource(Resources.Images.IMG_QUOTE_DOWN, assembly);
		}
		
		protected override void Populate(QuoteMenuPanelViewModel viewModel)
		{
			base.Populate(viewModel);
			// Like the base method, this one returns early on a null view model.
			if (viewModel == null)
				return;
			this.ButtonMoveUp.Enabled = viewModel.CanMoveUp;
			this.ButtonMoveDown.Enabled = viewModel.CanMoveDown;
		}
	}
}
