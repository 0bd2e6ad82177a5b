/*
 * Field model holding one string Value. It raises "Value" only when the new string differs by
 * string equality.
 */
namespace Lib.OSX
{
	public class StringField : ViewModelField
	{
		private string _value;

		public StringField()
		{
		}

		public string Value
		{
			get { return _value; }
			set
			{
				if (_value == value)
					return;
				_value = value;
				RaisePropertyChanged("Value");
			}
		}
	}
}
