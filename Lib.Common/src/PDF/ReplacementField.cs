namespace Lib.Common.PDF
{
  /// <summary>
  /// A tag in a template and the sections that replace it.
  /// </summary>
  public class ReplacementField
  {
    /// <summary>
    /// Matched as a regular expression, ignoring case.
    /// </summary>
    public string Tag { get; private set; }

    /// <summary>
    /// True to put a page break before the replacement.
    /// </summary>
    public bool PageBreak { get; private set; }

    public ReplacementFieldSection[] Sections { get; private set; }

    public ReplacementField(string tag, bool pageBreak, params ReplacementFieldSection[] sections)
    {
      Tag = tag;
      PageBreak = pageBreak;
      Sections = sections;
    }
  }

} /* ... .Common.PDF namespace ... */
