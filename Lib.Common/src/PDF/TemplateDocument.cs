namespace Lib.Common.PDF
{
  /// <summary>
  /// A Word template file and the fields to replace in it.
  /// </summary>
  public class TemplateDocument
  {
    public string Filename { get; private set; }
    public ReplacementField[] ReplacementFields { get; private set; }

    /// <summary>
    /// A template with nothing to replace.
    /// </summary>
    public TemplateDocument(string filename)
      : this(filename, new ReplacementField[0])
    {
    }

    public TemplateDocument(string filename, ReplacementField[] replacementFields)
    {
      Filename = filename;
      ReplacementFields = replacementFields;
    }
  }

} /* ... .Common.PDF namespace ... */
