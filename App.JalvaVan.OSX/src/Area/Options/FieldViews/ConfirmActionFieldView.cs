/*
 * Row view showing a title and a confirm button; pressing the button runs the view model's action.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
	[Register("ConfirmActionFieldView")]
	public class ConfirmActionFieldView : OptFieldView
	{
		public ConfirmActionFieldView ()
		{

		}

		public override void UpdateModelToView()
		{
			base.UpdateModelToView ();

			if(ViewModel == null)
				return;

			// A null label shows as empty text.
			TextFieldTitle.StringValue = ViewModel.Label ?? string.Empty;
		}


		[Action("Confirm:")]
		void Confirm(NSObject sender)
		{
			// With no view model or no action bound, the button does nothing.
			var vm = (ConfirmActionFieldViewModel)ViewModel;

			if(vm == null || vm.Action == null)
				return;

			vm.Action.Invoke ();
		}

		[Outlet]
		NSButton ButtonConfirm { get; set; }

		[Outlet]
		NSTextField TextFieldTitle { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (TextFieldTitle != null) {
				TextFieldTitle.Dispose ();
				TextFieldTitle = null;
			}

			if (ButtonConfirm != null) {
				ButtonConfirm.Dispose ();
				ButtonConfirm = null;
			}
		}
	}
}
