/*
 * Shows a NumericField's integer value in a text field inside a bordered host panel and steps it
 * by one through the IncreaseValue: and DecreaseValue: actions. Binding forces an out-of-range
 * value to the minimum and writes it to the text field. After that the text is refreshed only from
 * the field's Value change notifications, so the step actions change the model and never touch the
 * text themselves. The border is applied once the nib is awake and again whenever the view enters
 * a window.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreText;
using MonoMac.CoreGraphics;
using MonoMac.CoreAnimation;
using System.ComponentModel;
using System.Drawing;

namespace Lib.OSX
{
	[Register ("NumericFieldSingleView")]
	public class NumericFieldSingleView : BaseFieldView
	{
		#region Constructors

		public NumericFieldSingleView ()
		{
			Initialize ();
		}

		public NumericFieldSingleView (RectangleF frame) : base (frame)
		{
			Initialize ();
		}

        public NumericFieldSingleView (IntPtr handle) : base(handle)
        {
            Initialize();
        }

        private void Initialize ()
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

            // StyleViewHostTextField gives up when there is no layer, so one is created first to
            // make sure the border can be drawn.
            if (ViewHostTextFieldValue.Layer == null) {
                ViewHostTextFieldValue.Layer = new CALayer ();
            }
            ViewHostTextFieldValue.BackgroundColor = NSColor.White;
            ViewHostTextFieldValue.Padding = 1.0f;

            StyleViewHostTextField ();
        }

        public override void ViewDidMoveToWindow ()
        {
            base.ViewDidMoveToWindow ();

            if (Window != null) {
                // Reapplies the border each time the view lands in a window; removal from a
                // window, where Window is null, is skipped.
                StyleViewHostTextField ();
            }
        }

        /// <summary>
        /// Sets a one-point border with equal red, green and blue components, and does nothing if
        /// the host has no layer.
        /// </summary>
        private void StyleViewHostTextField ()
        {
            var layer = ViewHostTextFieldValue.Layer;
            if (layer == null) {
                return;
            }

            layer.BorderWidth = 1.0f;
            layer.BorderColor = new CGColor (0.73333335f, 0.73333335f, 0.73333335f);
        }

        #endregion

		#region Outlets

		[Outlet]
		public NSTextField TextFieldValue { get; private set; }

		[Outlet]
		CAVerticalCenterControlPanel ViewHostTextFieldValue { get; set; }

        #endregion

        void ReleaseDesignerOutlets ()
        {
            if (ViewHostTextFieldValue != null) {
                ViewHostTextFieldValue.Dispose ();
                ViewHostTextFieldValue = null;
            }
        }

        protected override void OnBindField ()
        {
            var field = (NumericField)Field;

            // make sure the value is in defined range
            if (field.Value > field.MaximumValue || field.Value < field.MinimumValue) {
                // Any out-of-range value falls back to the minimum, not the nearest bound: with
                // range 1 to 10, a value of 15 becomes 1.
                field.Value = field.MinimumValue;
            }

            TextFieldValue.StringValue = field.Value.ToString ();
            base.OnBindField();
        }

        [Action ("IncreaseValue:")]
        public void IncreaseValue (NSObject sender)
        {
            if (Field == null) {
                return;
            }

            var field = (NumericField)Field;
            // Adding one to int.MaxValue would wrap to int.MinValue, so the step stops here.
            // Otherwise the result is capped at MaximumValue, so 10 stays 10 when the maximum is
            // 10.
            if (field.Value == int.MaxValue) {
                return;
            }
            field.Value = Math.Min (field.Value + 1, field.MaximumValue);
        }

        [Action ("DecreaseValue:")]
        public void DecreaseValue (NSObject sender)
        {
            if (Field == null) {
                return;
            }

            var field = (NumericField)Field;
            // Mirrors the increase guard: subtracting one from int.MinValue would wrap, and the
            // result is floored at MinimumValue.
            if (field.Value == int.MinValue) {
                return;
            }
            field.Value = Math.Max (field.Value - 1, field.MinimumValue);
        }

        protected override void OnFieldPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            base.OnFieldPropertyChanged (sender, e);
            if (e.PropertyName == "Value") {
                TextFieldValue.StringValue = ((NumericField)Field).Value.ToString ();
            }
        }
    }
}
