/*
 * Cell field for a boolean value with left and right label texts and a callback for value changes.
 */
using System;

namespace Lib.OSX
{
	public class ToogleBooleanCellField : BaseCellField
	{
		public ToogleBooleanCellField() : base()
		{
		}

		public string LeftLabel{ get; set; }

		public string RightLabel{ get; set; }

		public bool Value { get; set; }

		public Action<bool> ActionValueChanged { get; set; }
	}
}
