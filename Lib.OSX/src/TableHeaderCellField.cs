/*
 * Cell field carrying an array of column titles for a table header row.
 */
using MonoMac.AppKit;

namespace Lib.OSX
{
	public class TableHeaderCellField : BaseCellField
	{
		public TableHeaderCellField() : base()
		{
		}

		public string[] Titles { get; set; }
	}
}
