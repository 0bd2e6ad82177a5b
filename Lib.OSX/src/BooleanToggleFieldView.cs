/*
 * Binds a BooleanToggleField model to a switch and left and right labels taken from outlets.
 * Binding copies all model values into the controls. After that, each model property change
 * updates only its own control, and switch changes are written back to the model's On property.
 * Subscribing always removes the handler before optionally adding it, so repeated calls never
 * attach it twice.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;


namespace Lib.OSX
{
	[Register("BooleanToggleFieldView")]
	public class BooleanToggleFieldView : BaseFieldView
	{
		#region Constructors

		public BooleanToggleFieldView() : 
				base()
		{
			Initialize();
		}

		public BooleanToggleFieldView(RectangleF frame) : 
				base(frame)
		{
			Initialize();
		}

		// Called when created from unmanaged code
		public BooleanToggleFieldView(IntPtr handle) : 
				base(handle)
		{
			Initialize();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		public static BooleanToggleFieldView Create ()
		{
			return new BooleanToggleFieldView ();
		}

		#endregion


		protected override void OnBindField()
		{
			base.OnBindField();
			// The direct cast throws if the bound field is of another type.
			var field = (BooleanToggleField)Field;
			SwitchView.On = field.On;
			SwitchView.Hidden = field.BooleanHidden;
			SwitchView.IsEnabled = field.BooleanEnable;
			// A null tint leaves the switch's current tint unchanged.
			if(field.TintColor != null)
				SwitchView.TintColor = field.TintColor;
			LbLeft.StringValue = field.LabelLeft ?? string.Empty;
			LbRight.StringValue = field.LabelRight ?? string.Empty;
		}



		protected override void OnFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnFieldPropertyChanged(sender, e);
			// Property names are matched as literal strings, so a renamed model property no longer
			// updates its control.
			if(e.PropertyName == "On")
				SwitchView.On = ((BooleanToggleField)Field).On;
			if(e.PropertyName == "BooleanHidden")
				SwitchView.Hidden = ((BooleanToggleField)Field).BooleanHidden;
			if(e.PropertyName == "BooleanEnable")
				SwitchView.IsEnabled = ((BooleanToggleField)Field).BooleanEnable;

			if(e.PropertyName == "LabelLeft")
				LbLeft.StringValue = ((BooleanToggleField)Field).LabelLeft ?? string.Empty;
			if(e.PropertyName == "LabelRight")
				LbRight.StringValue = ((BooleanToggleField)Field).LabelRight ?? string.Empty;
			
		}

		protected override void SubscribeViewEvents(bool value)
		{
			base.SubscribeViewEvents(value);
			SwitchView.OnChanged -= OnSwitchViewOnChanged;
			if(value)
			{
				SwitchView.OnChanged += OnSwitchViewOnChanged;
			}
		}

		private void OnSwitchViewOnChanged(object sender, EventArgs e)
		{
			// Toggling the switch with no field bound changes nothing.
			if(Field != null)
				((BooleanToggleField)Field).On = SwitchView.On;
		}

		[Outlet]
		NSTextField LbLeft { get; set; }

		[Outlet]
		NSTextField LbRight { get; set; }

		[Outlet]
		NSTextField LbTitle { get; set; }

		[Outlet]
		Lib.OSX.AppCore.CASwitchView SwitchView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (LbTitle != null) {
				LbTitle.Dispose ();
				LbTitle = null;
			}

			if (LbLeft != null) {
				LbLeft.Dispose ();
				LbLeft = null;
			}

			if (LbRight != null) {
				LbRight.Dispose ();
				LbRight = null;
			}

			if (SwitchView != null) {
				SwitchView.Dispose ();
				SwitchView = null;
			}
		}
	}
}
