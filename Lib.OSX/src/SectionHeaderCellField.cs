/*
 * Action cell field for a section header that adds add and edit image keys, an expanded flag and
 * an add callback.
 */
using System;

namespace Lib.OSX
{
	public class SectionHeaderCellField : BaseActionCellField
	{
		public SectionHeaderCellField() : base()
		{
		}

		public string AddImageKey{ get; set; }

		public string EditImageKey{ get; set; }

		public bool IsExpanded { get; set; }
		public Action ActionAdded { get; set; }
	}
}
