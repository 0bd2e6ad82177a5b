namespace Lib.Common.PDF
{
  /// <summary>
  /// The text of one table cell, its weight, alignment and optional font colour.
  /// </summary>
  public class TableReplacementFieldSectionCell
  {
    /// <summary>
    /// The alignment of a cell's text; left comes first, so it is the default.
    /// </summary>
    public enum CellAlignment
    {
      Left,
      Center,
      Right,
      left = Left,
      Centre = Center,
    }

    public string Text { get; private set; }
    public bool Bold { get; private set; }
    public CellAlignment Alignment { get; private set; }

    /// <summary>
    /// Null keeps the colour of the text before.
    /// </summary>
    public Color Color { get; private set; }

    public TableReplacementFieldSectionCell(string text, bool bold)
      : this(text, bold, CellAlignment.Left)
    {
    }

    public TableReplacementFieldSectionCell(string text, bool bold, CellAlignment alignment)
      : this(text, bold, alignment, null)
    {
    }

    public TableReplacementFieldSectionCell(string text, bool bold, CellAlignment alignment, Color color)
    {
      Text = text;
      Bold = bold;
      Alignment = alignment;
      Color = color;
    }
  }

} /* ... .Common.PDF namespace ... */
