namespace Lib.Common.PDF.Chart
{
  /// <summary>
  /// One series of a chart: its name and one value per label.
  /// </summary>
  public class LegendEntry
  {
    public string Name { get; set; }
    public double[] Values { get; set; }
  }

} /* ... .Common.PDF.Chart namespace ... */
