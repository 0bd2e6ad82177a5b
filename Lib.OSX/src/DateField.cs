/*
 * Model holding an optional date that raises the "DateTime" notification when it changes; null
 * means no date is set.
 */
using System;

namespace Lib.OSX
{
	public class DateField : ViewModelField 
	{
		public const string DateTimeProperty = "DateTime";

		private DateTime? _dateTime;

		public DateField()
		{
		}

		public DateTime? DateTime
		{
			get { return _dateTime; }
			set
			{
				// Nullable equality treats two nulls as equal, so clearing an already empty date
				// raises nothing.
				if (_dateTime == value)
					return;
				_dateTime = value;
				RaisePropertyChanged(DateTimeProperty);
			}
		}
	}
}
