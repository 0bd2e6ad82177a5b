/*
 * Integer field with minimum and maximum bounds that inherits On from BooleanField. The setters
 * store bounds without enforcing them against Value.
 */
namespace Lib.OSX
{
	public class NumericField : BooleanField
	{
		private int _value;
		private int _min;
		private int _max;

		public NumericField()
		{
		}

		public int Value
		{
			get { return _value; }
			set
			{
				if (_value == value)
					return;
				// Raising the value from 0 to a positive number while Off turns the field On
				// first. For example, with Off and 0, setting 3 raises "On" and then "Value".
				if (_value == 0 && !On 
					&& value > 0) {
					On = true;
				}
				_value = value;
				RaisePropertyChanged ("Value");
			}
		}

		public int MinimumValue
		{
			get { return _min; }
			set
			{
				if (_min == value)

					return;
				_min = value;
				RaisePropertyChanged ("MinimumValue");
			}
		}

		public int MaximumValue
		{
			get { return _max; }
			set
			{
				if (_max == value)

					return;
				_max = value;
				RaisePropertyChanged ("MaximumValue");
			}
		}
	}
}
