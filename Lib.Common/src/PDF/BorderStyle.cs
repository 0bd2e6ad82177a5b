namespace Lib.Common.PDF
{
  /// <summary>
  /// Defines the various border styles.
  /// </summary>
  public enum BorderStyle
  {
    /// <summary>
    /// No border around document.
    /// </summary>
    None,

    /// <summary>
    /// Use a single-line border style for the document.
    /// </summary>
    SingleLine,

    /// <summary>
    /// Use a double-line border style for the document.
    /// </summary>
    DoubleLine,
  }

} /* ... .Common.PDF ... */
