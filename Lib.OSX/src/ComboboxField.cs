/*
 * Model for a combo-box field: the selected value, the option list, a required flag, and two
 * delegates converting between values and display text. Each setter raises PropertyChanged with
 * its constant name only when the value differs. When required, validation fails for a null value
 * or a blank string, and otherwise defers to the base check.
 */
using System;

namespace Lib.OSX
{
	public class ComboboxField : ViewModelField 
	{
		public const string ValueProperty = "Value";
		public const string ValueOptionsProperty = "ValueOptions";
		public const string ValueToTextFuncProperty = "ValueToTextFunc";
		public const string TextToValueFuncProperty = "TextToValueFunc";
		public const string IsRequiredProperty = "IsRequired";

		private object _value;
		private object[] _valueOptions;
		private bool _isRequired;
		/// <summary>
		/// By default values are shown with Convert.ToString, and text is mapped back unchanged, so
		/// string options round-trip as themselves.
		/// </summary>
		private Func<object, string> _valueToTextFunc = Convert.ToString;
		private Func<string, object> _textToValueFunc = (arg) => arg; 

		public ComboboxField()
		{
		}

		public object Value
		{
			get { return _value; }
			set
			{
				// == on object compares references, so two separately boxed equal numbers count as
				// a change and raise a notification.
				if (_value == value)
					return;
				_value = value;
				RaisePropertyChanged(ValueProperty);
			}
		}

		public object[] ValueOptions
		{
			get { return _valueOptions; }
			set
			{
				// Arrays are compared by reference, so changing the elements of the current array
				// raises nothing.
				if (_valueOptions == value)
					return;
				_valueOptions = value;
				RaisePropertyChanged(ValueOptionsProperty);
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
				RaisePropertyChanged(IsRequiredProperty);
			}
		}

		public Func<object, string> ValueToTextFunc
		{
			get { return _valueToTextFunc;}
			set
			{
				if (_valueToTextFunc == value)
					return;
				_valueToTextFunc = value;
				RaisePropertyChanged(ValueToTextFuncProperty);
			}
		}

		public Func<string, object> TextToValueFunc
		{
			get { return _textToValueFunc;}
			set
			{
				if (_textToValueFunc == value)
					return;
				_textToValueFunc = value;
				RaisePropertyChanged(TextToValueFuncProperty);
			}
		}

		/// <summary>
		/// Examples: required with "  " gives false; required with the boxed value 5 gives the base
		/// result; not required always gives the base result.
		/// </summary>
		protected override bool ValidInputCore ()
		{
			if (_isRequired)
			{
				if (_value == null)
					return false;
				string str = _value as string;
				if (str != null)
					return !string.IsNullOrWhiteSpace(str) && base.ValidInputCore ();
				return base.ValidInputCore ();
			}
			return base.ValidInputCore ();
		}
	}
}
