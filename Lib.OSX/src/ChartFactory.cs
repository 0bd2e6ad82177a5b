/*
 * Turns ChartData into an OxyPlot PlotModel for one of the chart shapes. CreateChart rejects data
 * without labels or legend entries, then hands the model to AddPie or AddBars, which add the axes
 * and series. When any entry has a name, it then adds a horizontal legend below the plot. Both
 * builders read values through ValueAt, so an entry with fewer values than there are labels still
 * draws, with zeros in the gaps.
 */
using System.Linq;
using Lib.Common.PDF.Chart;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;

namespace Lib.OSX
{
    /// <summary>
    /// Builds the plot model of a chart: one category per label and one series per legend entry.
    /// </summary>
    public static class ChartFactory
    {
        /// <summary>
        /// The axis keys tie each bar series in AddBars to its category axis and its value axis.
        /// </summary>
        const string CategoryAxisKey = "Categories";
        const string ValueAxisKey = "Values";

        public static PlotModel CreateChart(ChartData chartData, ChartShapeType shapeType)
        {
            // Nothing to chart without labels or series.
            if (chartData == null || chartData.Labels == null || chartData.Labels.Length == 0
                || chartData.LegendEntries == null || chartData.LegendEntries.Length == 0)
            {
                // Callers get null rather than an empty model and must handle it.
                return null;
            }

            PlotModel plotModel = new PlotModel { Background = OxyColors.White };
            switch (shapeType)
            {
                case ChartShapeType.Pie:
                    AddPie(plotModel, chartData, 0);
                    break;
                case ChartShapeType.ColumnDoughnut:
                    // An inner diameter of 0.5 leaves a hole half as wide as the pie, which makes
                    // a doughnut; 0 gives a full pie.
                    AddPie(plotModel, chartData, 0.5);
                    break;
                case ChartShapeType.HorizonTalBar:
                    // Horizontal bars with one fill colour per series.
                    AddBars(plotModel, chartData, true, false, false);
                    break;
                case ChartShapeType.Bar:
                    // Vertical columns where each category gets its own colour, the same in every
                    // series.
                    AddBars(plotModel, chartData, false, true, false);
                    break;
                case ChartShapeType.RectangularPrism:
                    // As Bar, plus a 1-point black outline on every column.
                    AddBars(plotModel, chartData, false, true, true);
                    break;
                default:
                    // Column and BarVertical2DWithFillColor: one fill colour per series.
                    AddBars(plotModel, chartData, false, false, false);
                    break;
            }

            // A series without a name gets a null title and is left out of the legend, so the
            // legend is added only if at least one entry would appear in it.
            if (chartData.LegendEntries.Any(x => !string.IsNullOrEmpty(x.Name)))
            {
                plotModel.Legends.Add(new Legend
                {
                    LegendPlacement = LegendPlacement.Outside,
                    LegendPosition = LegendPosition.BottomCenter,
                    LegendOrientation = LegendOrientation.Horizontal
                });
            }
            return plotModel;
        }

        /// <summary>
        /// Slices of the first legend entry, one per label and named by it; an inner diameter above 0
        /// makes a doughnut.
        /// </summary>
        static void AddPie(PlotModel plotModel, ChartData chartData, double innerDiameter)
        {
            // Only the first legend entry is drawn, and a pie ignores any further entries.
            LegendEntry entry = chartData.LegendEntries[0];
            PieSeries series = new PieSeries
            {
                Title = string.IsNullOrEmpty(entry.Name) ? null : entry.Name,
                InnerDiameter = innerDiameter,
                StrokeThickness = 1
            };
            for (int i = 0; i < chartData.Labels.Length; i++)
            {
                // There is one slice per label even when the entry has fewer values; the missing
                // ones become 0-valued slices. Colours cycle through the model's default palette:
                // with n colours, label n+1 reuses the first.
                series.Slices.Add(new PieSlice(chartData.Labels[i] ?? string.Empty, ValueAt(entry, i))
                {
                    Fill = plotModel.DefaultColors[i % plotModel.DefaultColors.Count]
                });
            }
            plotModel.Series.Add(series);
        }

        /// <summary>
        /// Columns (or bars when horizontal) grouped by label, one series per legend entry.
        /// </summary>
        static void AddBars(PlotModel plotModel, ChartData chartData, bool horizontal, bool colourPerItem, bool outlined)
        {
            CategoryAxis categoryAxis = new CategoryAxis
            {
                Key = CategoryAxisKey,
                Position = horizontal ? AxisPosition.Left : AxisPosition.Bottom
            };
            // Null labels become empty strings, so the category positions stay aligned with the
            // item indices used below.
            categoryAxis.Labels.AddRange(chartData.Labels.Select(x => x ?? string.Empty));
            // No padding below the data and 6% of the range above, so the tallest bar stops short
            // of the edge; light grey major gridlines.
            LinearAxis valueAxis = new LinearAxis
            {
                Key = ValueAxisKey,
                Position = horizontal ? AxisPosition.Bottom : AxisPosition.Left,
                MinimumPadding = 0,
                MaximumPadding = 0.06,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColor.FromRgb(0xDD, 0xDD, 0xDD)
            };
            plotModel.Axes.Add(categoryAxis);
            plotModel.Axes.Add(valueAxis);

            // Each legend entry becomes one series, and series sharing a category index are drawn
            // side by side within that category.
            for (int s = 0; s < chartData.LegendEntries.Length; s++)
            {
                LegendEntry entry = chartData.LegendEntries[s];
                BarSeries series = new BarSeries
                {
                    Title = string.IsNullOrEmpty(entry.Name) ? null : entry.Name,
                    // Bar series plot values along X; with a vertical value axis the bars stand as columns.
                    XAxisKey = ValueAxisKey,
                    YAxisKey = CategoryAxisKey,
                    FillColor = plotModel.DefaultColors[s % plotModel.DefaultColors.Count]
                };
                if (outlined)
                {
                    series.StrokeColor = OxyColors.Black;
                    series.StrokeThickness = 1;
                }
                for (int i = 0; i < chartData.Labels.Length; i++)
                {
                    // The second argument is the category index, which places the item at label i.
                    BarItem item = new BarItem(ValueAt(entry, i), i);
                    if (colourPerItem)
                    {
                        // An item colour overrides the series FillColor, so for Bar and
                        // RectangularPrism the colour follows the category, not the series.
                        item.Color = plotModel.DefaultColors[i % plotModel.DefaultColors.Count];
                    }
                    series.Items.Add(item);
                }
                plotModel.Series.Add(series);
            }
        }

        /// <summary>
        /// The entry's value for a label; a missing value counts as 0.
        /// </summary>
        static double ValueAt(LegendEntry entry, int index)
        {
            // Example: Values {4, 7} with three labels gives 4 and 7, then 0 for index 2. A null
            // Values array gives 0 everywhere.
            return entry.Values != null && index < entry.Values.Length ? entry.Values[index] : 0;
        }
    }
}
