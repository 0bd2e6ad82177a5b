namespace Lib.OSX
{
    using AF.Common;
    using MonoMac.AppKit;

    /// <summary>
    /// Wraps an AppKit NSImage in the shared IImage interface so common code can carry it.
    /// </summary>
    public class OSXImage : IImage
    {
        public OSXImage(NSImage image)
        {
            this.Image = image;
        }

        public OSXImage()
        {
        }

        public NSImage Image { get; set; }
    }
}
