namespace Lib.Common.PDF
{
  /// <summary>
  /// A table of rows by columns; a cell that nobody set reads as an empty one.
  /// </summary>
  public class TableReplacementFieldSection : ReplacementFieldSection
  {
    private readonly TableReplacementFieldSectionCell[,] _cells;

    public int Rows { get; private set; }
    public int Columns { get; private set; }

    public TableReplacementFieldSection(int rows, int columns)
    {
      Rows = rows;
      Columns = columns;
      _cells = new TableReplacementFieldSectionCell[rows, columns];
    }

    public TableReplacementFieldSectionCell this[int row, int column]
    {
      get { return _cells[row, column] ?? new TableReplacementFieldSectionCell(string.Empty, false); }
      set { _cells[row, column] = value; }
    }
  }

} /* ... .Common.PDF namespace ... */
