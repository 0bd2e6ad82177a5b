/*
 * Model for a text-entry field. Value, IsRequired and TitleTextColor raise PropertyChanged when
 * they change; PlaceHolder, BindingDelayed, Enabled and Bold are plain auto-properties with no
 * notification. When required, a null or whitespace value is invalid.
 */
using MonoMac.AppKit;

namespace Lib.OSX
{
	public class EntryField : ViewModelField
	{
		public const string ValueProperty = "Value";
		public const string IsRequiredProperty = "IsRequired";
		private string _value;
		private bool _isRequired;

		public EntryField ()
		{
			// Enabled starts true; the other flags start false.
			Enabled = true;
		}

		public string Value
		{
			get { return _value; }
			set
			{
				if (_value == value)
					return;
				_value = value;
				RaisePropertyChanged(ValueProperty);
			}
		}

		public bool IsRequired
		{ 
			get { return _isRequired; }
			set
			{
				if (_isRequired == value)
					return;
				_isRequired = value;
				RaisePropertyChanged (IsRequiredProperty);
			}
		}

		private NSColor _textColor;

		public NSColor TitleTextColor
		{
			get { return _textColor; }
			set
			{
				if (_textColor == value)
					return;
				_textColor = value;
				RaisePropertyChanged ("TitleTextColor");
			}
		}

		public string PlaceHolder { get; set; }
		public bool BindingDelayed { get; set; }
		public bool Enabled { get; set; }
		public bool Bold { get; set; }

		protected override bool ValidInputCore ()
		{
			// Required input must contain a non-whitespace character before the base check is
			// consulted.
			if (_isRequired)
				return !string.IsNullOrWhiteSpace (_value) && base.ValidInputCore ();
			return base.ValidInputCore ();
		}
	}
}
