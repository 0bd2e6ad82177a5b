namespace Lib.Common.PDF
{
  /// <summary>
  /// A title and a body, each plain text or RTF.
  /// </summary>
  public class ParaReplacementFieldSection : ReplacementFieldSection
  {
    public string Title { get; private set; }
    public string Body { get; private set; }

    public ParaReplacementFieldSection(string title, string body)
    {
      Title = title;
      Body = body;
    }
  }

} /* ... .Common.PDF namespace ... */
