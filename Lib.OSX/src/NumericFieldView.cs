/*
 * Shows a NumericField's integer value as text with increase and decrease buttons, on top of
 * BooleanFieldView. The buttons step Field.Value by one within the field's minimum and maximum and
 * also set On. A change to the field's Value property refreshes the text. OnBindField sets the
 * buttons' and text's visibility and enablement from the field format before the base binding
 * runs. The text host gets a white background and a grey one-point border, reapplied each time the
 * view enters a window.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.CoreLocation;
using MonoMac.CoreGraphics;
using Lib.OSX.AppCore;
using MonoMac.CoreAnimation;
using System.Drawing;

namespace Lib.OSX
{
	[Register("NumericFieldView")]
	public class NumericFieldView : BooleanFieldView
	{
		public NumericFieldView () : base()
		{
			Initialize ();
		}

		public NumericFieldView (RectangleF frame) : base(frame)
		{
			Initialize ();
		}

		public NumericFieldView (IntPtr handle) : base(handle)
		{
			Initialize ();
		}

		public static NumericFieldView Create()
		{
			return new NumericFieldView ();
		}

		void Initialize ()
		{

		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Creates a layer when the host has none, so StyleViewHostTextField has one to style.
			if (ViewHostTextFieldValue.Layer == null)
				ViewHostTextFieldValue.Layer = new CALayer ();
			ViewHostTextFieldValue.BackgroundColor = NSColor.White;
			ViewHostTextFieldValue.Padding = 1f;
			StyleViewHostTextField ();
		}

		public override void ViewDidMoveToWindow ()
		{
			base.ViewDidMoveToWindow ();
			if (Window != null)
				StyleViewHostTextField ();
		}

		private void StyleViewHostTextField ()
		{
			CALayer layer = ViewHostTextFieldValue.Layer;
			// Nothing to style while the host has no layer.
			if (layer == null)
				return;
			layer.BorderWidth = 1f;
			layer.BorderColor = new CGColor (0.73333335f, 0.73333335f, 0.73333335f);
		}

		#region Field

		#region TextFieldValue
		[Outlet ("TextFieldValue")]
		public NSTextField TextFieldValue { get; private set;}
		#endregion

		protected override void OnBindField ()
		{
			var intField = (NumericField)Field;
			// The value shows in its default ToString form, e.g. 42 as "42".
			this.TextFieldValue.StringValue = intField.Value.ToString ();
			// Disabled shows all three controls disabled; LabelOnly hides them, leaving the title,
			// without touching enablement; any other format shows and enables them.
			switch (Field.Format) {
			case ViewModelField.FieldFormat.Disabled:
				ButtonIncrease.Enabled = false;
				ButtonIncrease.Hidden = false;
				ButtonDecrease.Enabled = false;
				ButtonDecrease.Hidden = false;
				TextFieldValue.Enabled = false;
				TextFieldValue.Hidden = false;
				break;
			case ViewModelField.FieldFormat.LabelOnly:
				// Hidden all control except title
				ButtonIncrease.Hidden = true;
				ButtonDecrease.Hidden = true;
				TextFieldValue.Hidden = true;
				break;
			default:
				ButtonIncrease.Enabled = true;
				ButtonIncrease.Hidden = false;
				ButtonDecrease.Enabled = true;
				ButtonDecrease.Hidden = false;
				TextFieldValue.Enabled = true;
				TextFieldValue.Hidden = false;
				break;
			}
			// The base binding runs last, after these controls are set.
			base.OnBindField ();
		}

		#endregion

		#region Action
		[Action ("IncreaseValue:")]
		public void IncreaseValue (NSObject sender)
		{
			if (Field == null)
				return;
			var intField = (NumericField)Field;
			// Stopping at Int32.MaxValue keeps Value + 1 from overflowing; otherwise the step is
			// capped at MaximumValue, e.g. 9 with maximum 10 becomes 10 and 10 stays 10.
			if (intField.Value == Int32.MaxValue)
				return;
			intField.Value = Math.Min (intField.Value + 1, intField.MaximumValue);
			// Every step that passes the guard sets On, even one the cap turns into no change.
			intField.On = true;
		}

		[Action ("DecreaseValue:")]
		public void DecreaseValue (NSObject sender)
		{
			if (Field == null)
				return;
			var intField = (NumericField)Field;
			// Mirrors IncreaseValue: stopping at Int32.MinValue keeps Value - 1 from overflowing,
			// and -3 with minimum -3 stays -3.
			if (intField.Value == Int32.MinValue)
				return;
			intField.Value = Math.Max (intField.Value - 1, intField.MinimumValue);
			intField.On = true;
		}

		#endregion

		protected override void OnFieldPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnFieldPropertyChanged (sender, e);
			if (e.PropertyName == "Value") {
				// Only a Value change refreshes the text; button states stay as bound.
				this.TextFieldValue.StringValue = ((NumericField)Field).Value.ToString ();
			}
		}

		[Outlet]
		NSButton ButtonDecrease { get; set; }

		[Outlet]
		NSButton ButtonIncrease { get; set; }

		[Outlet]
		CAVerticalCenterControlPanel ViewHostTextFieldValue { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (ViewHostTextFieldValue != null) {
				ViewHostTextFieldValue.Dispose ();
				ViewHostTextFieldValue = null;
			}

			if (ButtonIncrease != null) {
				ButtonIncrease.Dispose ();
				ButtonIncrease = null;
			}

			if (ButtonDecrease != null) {
				ButtonDecrease.Dispose ();
				ButtonDecrease = null;
			}
		}

	}
}
