/*
 * Cell field for editable text with a change callback; the table sizes its row from this text.
 */
using System;
using MonoMac.AppKit;

namespace Lib.OSX
{
	public class EditStringCellField : BaseCellField
	{
		public EditStringCellField() : base()
		{
		}

		public string Value { get; set; }

		public Action<string> ActionValueChanged { get; set; }
	}
}
