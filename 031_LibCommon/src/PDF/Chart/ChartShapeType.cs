namespace Lib.Common.PDF.Chart
{
  /// <summary>
  /// Defines the shapes that are possible inside a chart.
  /// </summary>
  public enum ChartShapeType
  {
    /// <summary>
    /// Column comes first, so it is the default for an unset ChartShapeType field.
    /// </summary>
    Column, ///< Lines of colour per data item (most common).
    Pie, ///< As if a data item is sliced out of a round pie (least common).
  }

} /* ... .Common.PDF.Chart namespace ... */
