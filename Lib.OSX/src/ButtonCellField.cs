using System;
using MonoMac.AppKit;

namespace Lib.OSX
{
	/// <summary>
	/// Describes a row holding a button; it shows as a Label-type button unless ButtonCellType is
	/// changed.
	/// </summary>
	public class ButtonCellField : BaseCellField
	{
		public ButtonCellField()  : base()
		{
			ButtonCellType = Lib.OSX.ButtonCellType.Label;
		}

		/// <summary>
		/// Actions to handle when the button was clicked
		/// </summary>
		public Action ActionClicked { get; set; }



		public string ImageKey{ get; set; }

		public object ImageAssembly{ get; set; }

		public ButtonCellType ButtonCellType { get; set; }
	}
}
