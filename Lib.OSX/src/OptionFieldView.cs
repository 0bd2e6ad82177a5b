/*
 * Adds an option description and a selector button to BooleanFieldView. The button calls the
 * OptionField's Selector delegate with this view and the field. Turning the switch on while the
 * field has no description calls the Selector instead of setting On; otherwise the switch state is
 * copied to the field's On. An OptionDescription change refreshes the text and turns the field On.
 * The field format and switch visibility are applied by changing trailing layout constraint
 * constants.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.CoreLocation;
using Lib.OSX.AppCore;
using System.ComponentModel;

namespace Lib.OSX
{
	[Register("OptionFieldView")]
	public class OptionFieldView : BooleanFieldView
	{
		#region Constructors

		public OptionFieldView () : base()
		{
		}

		public static OptionFieldView Create()
		{
			return new OptionFieldView ();
		}

		#endregion
	
		[Outlet ("TextFieldOptionDescription")]
		NSTextField TextFieldOptionDescription { get; set;}
	
		[Action ("ShowOptionSelector:")]
		public void ShowOptionSelector (NSObject sender)
		{
			var field = (OptionField)Field;
			// Does nothing without a bound field or a Selector.
			if (field == null || field.Selector == null)
				return;
			field.Selector (this, field);
		}


		protected override void SetSwitchViewHidden (bool hidden)
		{
			if (hidden) {
				ConstraintTrailingSwitchView.Constant = -53;
			} else {
				ConstraintTrailingSwitchView.Constant = 12;
			}
			this.SwitchView.Hidden = hidden;
		}

		protected override void SubscribeViewEvents (bool value)
		{
			// This override does not call base.SubscribeViewEvents, so only the switch handler is
			// managed; removing first keeps it from being attached twice.
			SwitchView.OnChanged -= OnSwitchViewOnChanged;
			if (value) {
				SwitchView.OnChanged += OnSwitchViewOnChanged;
			}
		}

		private void OnSwitchViewOnChanged (object sender, EventArgs e)
		{
			if (SwitchView.On) {
				var field = (OptionField)Field;
				// Switching on an option with no description opens the selector and returns
				// without setting On; On is set only if a later OptionDescription change arrives,
				// which turns it on in OnFieldPropertyChanged.
				if (field != null && String.IsNullOrEmpty (field.OptionDescription) && field.Selector != null) {
					field.Selector (this, field);
					return;
				}
			}
			if(Field != null) {
				((BooleanField)Field).On = SwitchView.On;
			}
		}

		protected override void OnBindField ()
		{
			var optionField = (OptionField)Field;

			// A null description shows as empty text.
			this.TextFieldOptionDescription.StringValue = optionField.OptionDescription ?? string.Empty;

			// Disabled keeps the selector button visible but disabled, LabelOnly hides it and sets
			// the text's trailing constant to -25, and other formats show and enable it.
			switch (Field.Format) {
			case ViewModelField.FieldFormat.Disabled:
				ButtonOptionSelector.Enabled = false;
				ButtonOptionSelector.Hidden = false;
				ConstraintTrailingTextValue.Constant = 10;
				break;
			case ViewModelField.FieldFormat.LabelOnly:
				// Hidden all control except title
				ButtonOptionSelector.Hidden = true;
				ConstraintTrailingTextValue.Constant = -25f;
				break;
			default:
				ConstraintTrailingTextValue.Constant = 10;
				ButtonOptionSelector.Enabled = true;
				ButtonOptionSelector.Hidden = false;
				break;
			}

			// The base binding runs after the description and button are set.
			base.OnBindField ();
		}

		protected override void OnFieldPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnFieldPropertyChanged (sender, e);
			switch (e.PropertyName) {
			case "OptionDescription":
				// A new description also turns the field On, completing a selection started from
				// the switch or the button.
				this.TextFieldOptionDescription.StringValue = ((OptionField)Field).OptionDescription ?? string.Empty;
				((OptionField)Field).On = true;
				break;
			}
		}

		[Outlet]
		NSButton ButtonOptionSelector { get; set; }

		[Outlet]
		NSLayoutConstraint ConstraintTrailingSwitchView { get; set; }

		[Outlet]
		NSLayoutConstraint ConstraintTrailingTextValue { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (ConstraintTrailingSwitchView != null) {
				ConstraintTrailingSwitchView.Dispose ();
				ConstraintTrailingSwitchView = null;
			}

			if (ConstraintTrailingTextValue != null) {
				ConstraintTrailingTextValue.Dispose ();
				ConstraintTrailingTextValue = null;
			}

			if (ButtonOptionSelector != null) {
				ButtonOptionSelector.Dispose ();
				ButtonOptionSelector = null;
			}
		}
	}
}
