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
    Bar, ///< Bars per data item; the PDF takes its image unscaled.
    HorizonTalBar, ///< Horizontal bars; its image is drawn larger than the others.
    BarVertical2DWithFillColor, ///< Flat vertical bars with a fill colour.
    RectangularPrism, ///< Vertical bars drawn as rectangular prisms.
    ColumnDoughnut, ///< Columns and a doughnut.
  }

} /* ... .Common.PDF.Chart namespace ... */
