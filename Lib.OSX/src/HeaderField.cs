/*
 * Field model that adds nothing to ViewModelField and carries the INotSelectionField marker.
 */
namespace Lib.OSX
{
	public class HeaderField : ViewModelField, INotSelectionField
	{
		public HeaderField () { }
	}
}
