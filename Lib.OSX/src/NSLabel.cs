/*
 * Text field made non-editable and borderless so it shows text as a label.
 */
using MonoMac.AppKit;

namespace Lib.OSX
{
	public class NSLabel : NSTextField
	{
		public NSLabel() : base()
		{
			Editable = false;
			Bordered = false;
		}
	}
}
