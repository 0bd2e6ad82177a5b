using AF.Common;

namespace Lib.Common.PDF
{
  /// <summary>
  /// An image, such as a signature.
  /// </summary>
  public class ImageReplacementFieldSection : ReplacementFieldSection
  {
    public IImage Image { get; private set; }

    public ImageReplacementFieldSection(IImage image)
    {
      Image = image;
    }
  }

} /* ... .Common.PDF namespace ... */
