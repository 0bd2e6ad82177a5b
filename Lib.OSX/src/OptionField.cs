/*
 * BooleanField with a description string and a Selector callback taking an object and this field.
 * This class never calls Selector itself.
 */
using System;

namespace Lib.OSX
{
	public class OptionField : BooleanField
	{
		private string _optionDescription;

		public OptionField ()
		{
		}

		public string OptionDescription
		{
			get { return _optionDescription; }
			set
			{
				if (_optionDescription == value)
					return;
				_optionDescription = value;
				RaisePropertyChanged ("OptionDescription");
			}
		}

		public Action<object, OptionField> Selector { get; set; }
	}
}
