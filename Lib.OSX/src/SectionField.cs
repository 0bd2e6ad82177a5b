/*
 * Field model that adds nothing beyond its optional title and carries the INotSelectionField
 * marker.
 */
namespace Lib.OSX
{
	public class SectionField : ViewModelField, INotSelectionField
	{
		public SectionField () { }
		public SectionField (string title) { Title = title; }
	}
}
