/*
 * Shows a field as a title label, a detail label holding its value as text, and a button that runs
 * the view model's Do action. UpdateModelToView fills all three controls, and later
 * property-change notifications refresh only the affected label.
 */
using System;
using System.ComponentModel;
using MonoMac.AppKit;
using MonoMac.Foundation;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
	[Register ("DetailFieldView")]
	public class DetailFieldView : OptFieldView
	{
		public DetailFieldView ()
		{
		}

		public override void UpdateModelToView ()
		{
			base.UpdateModelToView ();

			var viewModel = ViewModel;
			if (viewModel == null) {
				return;
			}

			LabelTitle.StringValue = viewModel.Label ?? String.Empty;
			LabelDetail.StringValue = Convert.ToString (viewModel.Value) ?? String.Empty;
			ButtonDetails.Enabled = viewModel.IsEnabled;
		}

		[Action ("ShowDetail:")]
		void ShowDetail (NSObject sender)
		{
			// While a text view holds focus, such as the editor of a field being typed in, the
			// click only ends that editing; the action runs on a later click.
			if (Window != null && Window.FirstResponder != null && Window.FirstResponder.GetType () == typeof(NSTextView)) {
				Window.MakeFirstResponder (null);
				return;
			}

			var viewModel = ViewModel;
			if (viewModel != null) {
				viewModel.Do (null);
			}
		}

		protected override void OnViewModelPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnViewModelPropertyChanged (sender, e);

			var viewModel = ViewModel;
			if (viewModel == null) {
				return;
			}

			if (e.PropertyName == "Value") {
				LabelDetail.StringValue = Convert.ToString (viewModel.Value) ?? String.Empty;
			} else if (e.PropertyName == "Label") {
				LabelTitle.StringValue = viewModel.Label ?? String.Empty;
			}
		}

		[Outlet]
		NSButton ButtonDetails { get; set; }

		[Outlet]
		NSTextField LabelDetail { get; set; }

		[Outlet]
		NSTextField LabelTitle { get; set; }

		/// <summary>
		/// Disposes each connected outlet and clears the reference.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (LabelDetail != null) {
				LabelDetail.Dispose ();
				LabelDetail = null;
			}

			if (LabelTitle != null) {
				LabelTitle.Dispose ();
				LabelTitle = null;
			}

			if (ButtonDetails != null) {
				ButtonDetails.Dispose ();
				ButtonDetails = null;
			}
		}
	}
}
