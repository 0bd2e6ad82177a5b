/*
 * Table cell view with a delete button: after the nib loads it sets the button's image, mirrors
 * the cell view model's enabled flag onto the button, and on click runs the model's delete command
 * with the model as its parameter.
 */
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("OptDeleteCellView")]
    public class OptDeleteCellView : OptFieldCellView
	{
		public OptDeleteCellView()
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            // The image is read from a resource embedded in this class's own assembly.
            ButtonDelete.SetImageResource("App.JalvaVan.OSX.Resources.Delete.png", this.GetType().Assembly);
		}

		protected override void SetViewModel(OptFieldCellViewModel value)
		{
			base.SetViewModel(value);
            // Disabled cells keep a disabled delete button.
            ButtonDelete.Enabled = value.IsEnabled;
		}

		#region UI Events
		[Action("OnButtonDeleteClicked:")]
		private void OnButtonDeleteClicked(NSObject sender)
		{
			var vm = ViewModel;
			// A click that arrives before any view model is set does nothing.
			if (vm == null)
			{
				return;
			}
			var command = vm.DeleteCommand;
			// Passes the cell view model itself as the command parameter.
			if (command != null && command.CanExecute(vm))
			{
				command.Execute(vm);
			}
		}
		#endregion

        [Outlet]
        private CACocoaButton ButtonDelete { get; set; }
    }
}
