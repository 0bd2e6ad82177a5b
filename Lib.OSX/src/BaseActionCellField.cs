/*
 * Adds optional callbacks for expand toggle, move up, move down and delete to the base cell field,
 * plus image keys and an image source object for those actions.
 */
using System;
using MonoMac.AppKit;

namespace Lib.OSX
{
	public class BaseActionCellField: BaseCellField
	{
		public BaseActionCellField()  : base()
		{

		}

		public Action ActionToggleExpand { get; set; }

		public Action ActionMovedUp { get; set; }

		public Action ActionMovedDown { get; set; }

		public Action ActionDeleted { get; set; }

		public string MoveUpImageKey{ get; set; }

		public string MoveDownImageKey{ get; set; }

		public string DeleteImageKey{ get; set; }

		public object ImageAssembly{ get; set; }
	}
}
