namespace Lib.Common.PDF.Chart
{
  /// <summary>
  /// The data of a chart: one label per category and one legend entry per series.
  /// </summary>
  public class ChartData
  {
    public string[] Labels { get; set; }
    public LegendEntry[] LegendEntries { get; set; }
  }

} /* ... .Common.PDF.Chart namespace ... */
