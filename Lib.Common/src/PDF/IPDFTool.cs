namespace Lib.Common.PDF
{
  /// <summary>
  /// The contract used by the PDF-tool.
  /// </summary>
  public interface IPDFTool
  {
    /// <summary>
    /// Create a document using Adobe PDF-Reader to view it.
    /// </summary>
    /// <param name="title">The title to use.</param>
    /// <param name="templates">The templates containing the PDF data to concatinate together and render.</param>
    /// <param name="wordVersion">If true use Microsoft Word to open the saved document to show the user.</param>
    /// <returns>An empty string if all is good, an error message otherwise.</returns>
    string CreateDocument(string title, TemplateDocument[] templates, bool wordVersion);
  }

} /* ... .Common.PDF namespace ... */
