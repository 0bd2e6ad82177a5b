using System;

namespace Lib.OSX
{
	/// <summary>
	/// Describes a two-column row: title and description on the left, a button on the right.
	/// </summary>
	public class LayoutButton2ColCellField : BaseCellField
	{
		public LayoutButton2ColCellField() : base()
		{
		}

		public string Description { get; set; }

		public string ButtonTitle { get; set; }

		/// <summary>
		/// Runs when the button is clicked; a null action makes the button do nothing.
		/// </summary>
		public Action ActionClicked { get; set; }
	}
}
