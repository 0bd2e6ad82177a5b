/*
 * Exposes one shared EmbeddedImageLoader as the loader for embedded image resources.
 */
using Lib.OSX.AppCore;

namespace Lib.OSX
{
    public static class ImageLoaderManger
    {
        #region Fields

        public static readonly IImageLoader ResourceImageLoader = new EmbeddedImageLoader();

        #endregion
    }
}
