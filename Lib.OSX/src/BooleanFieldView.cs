/*
 * Shows a BooleanField as a CASwitchView, mirroring On, BooleanHidden, BooleanEnable and TintColor
 * into the switch and writing user toggles back to On. Every member dereferences SwitchView
 * without a check, so the outlet must be connected, and Field is cast directly to BooleanField, so
 * only that type may be bound.
 */
using System;
using System.ComponentModel;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	[Register("BooleanFieldView")]
	public class BooleanFieldView : BaseFieldView
	{
		public BooleanFieldView() { Initialize(); }
		public BooleanFieldView(System.Drawing.RectangleF frame) : base(frame) { Initialize(); }
		public BooleanFieldView(IntPtr handle) : base (handle) { Initialize (); }

		public static BooleanFieldView Create ()
		{
			return new BooleanFieldView ();
		}

		private void Initialize() 
		{
		}

		[Outlet]
		public CASwitchView SwitchView { get; protected set; }

		protected override void SubscribeViewEvents (bool value)
		{
		 
			base.SubscribeViewEvents (value);
			// Removing before adding keeps at most one handler, however often this is called with
			// true.
			SwitchView.OnChanged -= OnSwitchViewOnChanged;
			if (value) {
				SwitchView.OnChanged += OnSwitchViewOnChanged;
			}
		}

		private void OnSwitchViewOnChanged (object sender, EventArgs e)
		{
			// Toggles made while no field is bound are not stored anywhere.
			if (Field != null) {
				((BooleanField)Field).On = SwitchView.On;
			}
		}

		protected virtual void SetSwitchViewEnable(bool enable)
		{
			SwitchView.IsEnabled = enable;
		}

		protected override void OnFieldPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
		 
			base.OnFieldPropertyChanged (sender, e);
			// These property names are compared as literal strings and must match what
			// BooleanField raises.
			if (e.PropertyName == "On") {
				SwitchView.On = ((BooleanField)Field).On;
			}
			if (e.PropertyName == "BooleanHidden") {
				SetSwitchViewHidden (((BooleanField)Field).BooleanHidden);
			}
			if (e.PropertyName == "BooleanEnable") {
				SetSwitchViewEnable (((BooleanField)Field).BooleanEnable);
			}
		}

		protected override void OnBindField ()
		{
		 
			base.OnBindField ();
			var field = (BooleanField)Field;
			// Initial state is pushed through SetOn rather than the On property.
			SwitchView.SetOn (field.On, false, false);
			SetSwitchViewHidden (field.BooleanHidden);
			SetSwitchViewEnable (field.BooleanEnable);
			// A null tint leaves the switch's existing color unchanged.
			if (field.TintColor != null) {
				SwitchView.TintColor = field.TintColor;
			}
		}

		protected virtual void SetSwitchViewHidden (bool hidden)
		{
			SwitchView.Hidden = hidden;
		}
	}
}
