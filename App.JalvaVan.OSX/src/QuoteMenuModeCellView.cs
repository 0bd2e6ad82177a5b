/*
 * Displays one quote menu panel as a row: title, price, description, payment description, a type
 * icon, an enable switch and a detail arrow. Setting ViewModel copies the view model into the
 * outlets through Populate. Toggling the switch writes its state back to the view model's
 * IsChecked, so the two stay in step in both directions. Populate is virtual so the editing
 * subclass can add its own controls after the base fills the row.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using App.JalvaVan.Common;
using App.JalvaVan.Common.QuoteMenuMode;

namespace App.JalvaVan.OSX
{
	[Register("QuoteMenuModeCellView")]
	public class QuoteMenuModeCellView : CANibContentView
	{
		[Outlet]
		CAImageView ImageViewIcon { get; set; }
		
		[Outlet]
		CASwitchView SwitchViewEnable { get; set; }
		
		[Outlet]
		NSTextField TextFieldDescription { get; set; }
		
		[Outlet]
		NSTextField TextFieldPaymentDescription { get; set; }
		
		[Outlet]
		NSTextField TextFieldPrice { get; set; }
		
		[Outlet]
		NSTextField TextFieldTitle { get; set; }
		
		/// <summary>
		/// Protected so the editing subclass can release this outlet.
		/// </summary>
		[Outlet]
		protected CACocoaButton ButtonDetail { get; set; }
		
		[Action("OnButtonDetailClicked:")]
		void OnButtonDetailClicked(NSObject sender)
		{
		}

		void ReleaseDesignerOutlets ()
		{
			if (ImageViewIcon != null) {
				ImageViewIcon.Dispose ();
				ImageViewIcon = null;
			}

			if (SwitchViewEnable != null) {
				SwitchViewEnable.Dispose ();
				SwitchViewEnable = null;
			}

			if (TextFieldDescription != null) {
				TextFieldDescription.Dispose ();
				TextFieldDescription = null;
			}

			if (TextFieldPrice != null) {
				TextFieldPrice.Dispose ();
				TextFieldPrice = null;
			}

			if (TextFieldTitle != null) {
				TextFieldTitle.Dispose ();
				TextFieldTitle = null;
			}

			if (TextFieldPaymentDescription != null) {
				TextFieldPaymentDescription.Dispose ();
				TextFieldPaymentDescription = null;
			}
		}
		
		public QuoteMenuModeCellView()
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// The switch is wired here because its outlet is set once the nib has been loaded.
			SwitchViewEnable.OnChanged += OnSwitchChanged;
			ButtonDetail.SetImageResource(Resources.Images.IMG_RIGHT_ARROW_BLACK, this.GetType().Assembly);
		}
		
		private void OnSwitchChanged(object sender, EventArgs e)
		{
			var viewModel = ViewModel;
			if (viewModel == null)
				return;
			viewModel.IsChecked = this.SwitchViewEnable.On;
		}
		
		QuoteMenuPanelViewModel _viewModel;
		public QuoteMenuPanelViewModel ViewModel
		{
			get
			{ 
				return _viewModel;
			}
			
			set
			{ 
				_viewModel = value;
				this.Populate(_viewModel);
			}
		}
		
		public bool Enabled
		{
			set
			{
				if (SwitchViewEnable != null)
					SwitchViewEnable.IsEnabled = value;
			}
		}
		
		protected virtual void Populate(QuoteMenuPanelViewModel viewModel)
		{
			// A null view model leaves whatever the row showed before.
			if (viewModel == null)
				return;
			
			if (SwitchViewEnable != null)
				SwitchViewEnable.SetOn(viewModel.IsChecked, false, true);
			
			// A disabled panel gets the gray arrow and a locked switch, while an enabled one gets
			// the black arrow and a live switch.
			if (viewModel.Enabled)
			{
				ButtonDetail.SetImageResource(Resources.Images.IMG_RIGHT_ARROW_BLACK, this.GetType().Assembly);
				this.SwitchViewEnable.IsEnabled = true;
			}
			else
			{
				ButtonDetail.SetImageResource(Resources.Images.IMG_RIGHT_ARROW_GRAY, this.GetType().Assembly);
				this.SwitchViewEnable.IsEnabled = false;
			}


			this.TextFieldTitle.StringValue = viewModel.Panel.ButtonTitle;
			this.TextFieldPrice.StringValue = viewModel.Price;
			this.TextFieldDescription.StringValue = viewModel.Panel.ButtonDescription;
			// Cleared first so that a row which previously showed a price option panel doesn't
			// keep that payment text when given another panel type.
			this.TextFieldPaymentDescription.StringValue = string.Empty;
			
			if (viewModel.Panel is PriceOptionQuoteMenuPanel)
			{
				this.TextFieldPaymentDescription.StringValue = (viewModel.Panel as PriceOptionQuoteMenuPanel).PaymentDescription;
			}


			var assembly = this.GetType().Assembly;

			string resourceIcon = string.Empty;
			// The first matching flag wins, in the order business, special project, mortgage
			// reference, tax. With both IsYourBusiness and IsYourTax set, the business icon is
			// shown, and with none set an empty resource name is passed.
			if (viewModel.IsYourBusiness)
				resourceIcon = Resources.Images.IMG_YOUR_BUSINESS;
			else if (viewModel.IsSpecialProject)
				resourceIcon = Resources.Images.IMG_SPECICAL_PROJECT;
			else if (viewModel.IsMortgageReference)
				resourceIcon = Resources.Images.IMG_MORGAGE_REFERENCE;
			else if (viewModel.IsYourTax)
				resourceIcon = Resources.Images.IMG_YOUR_TAX;
			this.ImageViewIcon.SetImageResource(resourceIcon, assembly);
		}
	}
}
