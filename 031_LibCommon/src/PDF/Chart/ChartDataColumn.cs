namespace Lib.Common.PDF.Chart
{
  /// <summary>
  /// A column of chart data. Only named by PDFTool as a declared type; charts carry ChartData.
  /// </summary>
  public class ChartDataColumn
  {
  }

} /* ... .Common.PDF.Chart namespace ... */
