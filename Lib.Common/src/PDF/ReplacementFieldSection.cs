namespace Lib.Common.PDF
{
  /// <summary>
  /// One piece of the content that replaces a tag.
  /// </summary>
  public abstract class ReplacementFieldSection
  {
  }

} /* ... .Common.PDF namespace ... */
