// Stand-in for OxyPlot.XamMac (the macOS plot view; no package for it here): a view with a frame that
// holds the plot model it shows. It draws nothing itself; the model is rendered by whoever asks for an image.
using System.Drawing;
using MonoMac.AppKit;

namespace OxyPlot.XamMac
{
	public class PlotView : NSView
	{
		public PlotView(RectangleF frame) : base(frame)
		{
		}

		public PlotModel Model { get; set; }
	}
}
