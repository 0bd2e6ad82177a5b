/*
 * Renders chart data to a System.Drawing image. ChartFactory builds a plot model, an off-screen
 * PlotView of fixed size draws it, and PlatformUtils turns the resulting NSImage into a bitmap; a
 * null model gives null.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using OxyPlot.XamMac;
using Lib.Common.PDF.Chart;
using Lib.Common.PDF;
using System.Drawing;

namespace Lib.OSX
{
    public static class ChartHelpers
    {
        public static System.Drawing.Image CreateChart(ChartData chartData, ChartShapeType shapeType)
        {
            var plotModel = ChartFactory.CreateChart(chartData, shapeType);
            // Horizontal bar charts get a 700×500 canvas; every other shape gets 570×475.
            SizeF imgSize = shapeType == ChartShapeType.HorizonTalBar ? new SizeF(700f, 500f) : new SizeF(570f, 475f);

            if (plotModel != null)
            {
                PlotView plotView = new PlotView(new RectangleF(new PointF(), imgSize))
                {
                    Model = plotModel
                };
                var nsImage = plotView.GenerateImage();
                return PlatformUtils.NSImageToBitmap(nsImage);
            }

            return null;
        }
    }
}
