/*
 * Cell field for a numeric value with a suffix symbol string and a callback that receives new
 * values.
 */
using System;
using MonoMac.AppKit;

namespace Lib.OSX
{
	public class EditNumberCellField : BaseCellField
	{
		public EditNumberCellField() : base()
		{
		}

		public double Value { get; set; }

		/// <summary>
		/// % for percentage
		/// </summary>
		/// <value>The suffix symbol.</value>
		public string SuffixSymbol{ get; set; }

		public Action<double> ActionValueChanged { get; set; }
	}
}
