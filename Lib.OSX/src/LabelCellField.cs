/*
 * Cell field for a label whose text alignment defaults to left.
 */
namespace Lib.OSX
{
	public class LabelCellField: BaseCellField
	{
		public LabelCellField()  : base()
		{
			this.Alignment = MonoMac.AppKit.NSTextAlignment.Left;
		}

		public MonoMac.AppKit.NSTextAlignment Alignment { get; set; }
	}
}
