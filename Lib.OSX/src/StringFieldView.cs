using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.CoreLocation;
using System.ComponentModel;

namespace Lib.OSX
{
	/// <summary>
	/// Read-only text row showing a StringField's value.
	/// </summary>
	[Register("StringFieldView")]
	public class StringFieldView : BaseFieldView
	{
		public StringFieldView () : base()
		{
		}

		[Outlet("TextFieldValue")]
		public NSTextField TextFieldValue {get;set;}

		public static StringFieldView Create()
		{
			return new StringFieldView ();
		}

		protected override void SubscribeViewEvents (bool value)
		{
			base.SubscribeViewEvents (value);
			TextFieldValue.Changed -= OnTextFieldValueChanged;
			if (value) {
				TextFieldValue.Changed += OnTextFieldValueChanged;
			}
		}

		/// <summary>
		/// Text typed into the value box, where the nib allows it, is handed back to the field.
		/// </summary>
		private void OnTextFieldValueChanged (object sender, EventArgs e)
		{
			var field = Field as StringField;
			if (field != null) {
				field.Value = TextFieldValue.StringValue;
			}
		}

		protected override void OnBindField ()
		{
			base.OnBindField ();
			this.TextFieldValue.StringValue = ((StringField)Field).Value ?? string.Empty;
		}

		protected override void OnFieldPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnFieldPropertyChanged (sender, e);
			// A null PropertyName, meaning all properties, also refreshes the text.
			if (e.PropertyName == null || e.PropertyName == "Value")
				this.TextFieldValue.StringValue = ((StringField)Field).Value ?? string.Empty;
		}
	}
}
