/*
 * A nib-backed field view that pairs a text input with a hint button. FillData sets the text and
 * the hint, and shows the button only when a hint exists; a click opens that hint through
 * HintController. When formatting is enabled, each edit and each FillData call rewrites the text
 * as a grouped integer. OnChange relays every input change to listeners.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.Drawing;
using Lib.Common;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
	[Register("TextFieldWithHint")]
	public class TextFieldWithHint : BaseFieldView
	{
		private NSWindow  _window;
		private Hint _hint;
		private NSColor _hintModalColor;

		private bool _isEnableFormat;

		#region Constructors
		public TextFieldWithHint () : base()
		{
			Initialize ();
		}

		public TextFieldWithHint (RectangleF frame) : base(frame)
		{
			Initialize ();
		}

		public TextFieldWithHint (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		#endregion

		public static TextFieldWithHint Create(){
			return new TextFieldWithHint ();
		}

		public event EventHandler OnChange;

		private void Initialize(){
		}

		public override void AwakeFromNib(){
			base.AwakeFromNib ();
			// Loads the red hint icon from the resource embedded in this view's own assembly.
			buttonHint.SetImageResource (CommonResources.Images.IMG_HINT_RED, this.GetType ().Assembly);

			// Unsubscribing first keeps the handler attached only once if AwakeFromNib runs more
			// than once.
			tfInput.Changed -= TfInput_Changed;
			tfInput.Changed += TfInput_Changed;

			// Formatting is off after nib load until EnableFormat is set.
			_isEnableFormat = false;
		}


		void TfInput_Changed (object sender, EventArgs e)
		{
			if (_isEnableFormat) {
				int intValue = DisplayUtils.ParseInt (tfInput.StringValue, 0);
				FormatInput (intValue);
			}

			if (OnChange != null) {
				OnChange.Invoke (sender, e);
			}
		}

		public void FormatInput(int value, string currencySymbol = null){
			string displayStr = string.Empty;
			if (string.IsNullOrEmpty (currencySymbol)) {
				// Groups thousands with the current culture's separator; for example, 1234567
				// becomes "1,234,567".
				displayStr = string.Format ("{0:#,0}", value);
			} else {
				// The symbol and a space come before the number. For example, "$" and 1500 give "$
				// 1,500"; the optional decimals add nothing to an int.
				displayStr = currencySymbol + " " + string.Format ("{0:#,0.##}", value);
			}

			tfInput.StringValue = displayStr;
		}

		public bool EnableFormat {
			get{ return _isEnableFormat; }
			set{ _isEnableFormat = value; }
		}

		public string Value{
			get{ return tfInput.StringValue; }
			// Before the outlets are connected, setting Value does nothing instead of writing the
			// text.
			set{ if (tfInput != null) {
					tfInput.StringValue = value;
				}
			}
		}

		protected override void OnBindField ()
		{
			base.OnBindField ();
		}

		[Action("OnButtonHintClicked:")]
		void OnButtonHintClicked (NSObject sender)
		{
			if (_hint != null) {
				// Uses the window and tint colour that FillData stored with the hint.
				HintController.Shared.ShowModal(_window, _hintModalColor, _hint);
			}
		}

		public void FillData(String tfvalue, Hint hint, NSWindow window, NSColor tintColor){
			tfInput.StringValue = tfvalue;
			//format if enable
			if (_isEnableFormat) {
				int intValue = DisplayUtils.ParseInt (tfInput.StringValue, 0);
				FormatInput (intValue);
			}
            _hint = hint;
			_window = window;
			_hintModalColor = tintColor;

			UpdateHintBtn ();
		}

		public void SetNextKeyView(NSTextField nextTf){
			tfInput.NextKeyView = nextTf;
		}

		public NSTextField GetTextField(){
			return tfInput;
		}

		void UpdateHintBtn ()
		{
			if (_hint == null) {
				// Alpha 0 only hides the button. It can still be clicked, which is why
				// OnButtonHintClicked checks that a hint exists.
				buttonHint.AlphaValue = 0;
			}else {
				buttonHint.AlphaValue = 1;
			}
		}

		public bool Enabled{
			get{ return tfInput.Enabled; }
			set{ this.tfInput.Enabled = value; }
		}

		public override void ViewDidMoveToWindow ()
		{
			base.ViewDidMoveToWindow ();
		}

		[Outlet]
		CACocoaButton buttonHint { get; set; }

		[Outlet]
		NSTextField tfInput { get; set; }

		/// <summary>
		/// Disposes the managed wrappers of both outlets and clears them, so later access finds
		/// null.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (tfInput != null) {
				tfInput.Dispose ();
				tfInput = null;
			}

			if (buttonHint != null) {
				buttonHint.Dispose ();
				buttonHint = null;
			}
		}
	}
}
