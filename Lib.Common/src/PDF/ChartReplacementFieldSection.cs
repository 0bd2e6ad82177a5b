using Lib.Common.PDF.Chart;

namespace Lib.Common.PDF
{
  /// <summary>
  /// A chart drawn from its data in the given shape.
  /// </summary>
  public class ChartReplacementFieldSection : ReplacementFieldSection
  {
    public ChartData ChartData { get; private set; }
    public ChartShapeType ChartShapeType { get; private set; }

    /// <summary>
    /// A column chart.
    /// </summary>
    public ChartReplacementFieldSection(ChartData chartData)
      : this(chartData, ChartShapeType.Column)
    {
    }

    public ChartReplacementFieldSection(ChartData chartData, ChartShapeType chartShapeType)
    {
      ChartData = chartData;
      ChartShapeType = chartShapeType;
    }
  }

} /* ... .Common.PDF namespace ... */
