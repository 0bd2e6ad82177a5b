/*
 * Reads manifest resources from an assembly, either as NSData for AppKit or as a plain byte array.
 * A resource that is already a MemoryStream is copied straight from its buffer, and any other
 * stream is read to its end.
 */
namespace Lib.OSX
{
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using MonoMac.Foundation;

    public static class EmbeddedResourceHelper
    {
        #region NSData
        public static Task<NSData> GetResourceDataAsync(Assembly assembly, string resource)
        {
            // Runs the synchronous read on a thread pool thread so the caller's thread is not
            // blocked.
            return Task.Run(() => { return GetResourceData(assembly, resource); });
        }

        public static NSData GetResourceData(Assembly assembly, string resource)
        {
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    // A missing resource name gives null instead of an exception.
                    return null;
                }

                var temp = stream as MemoryStream;
                if (temp != null)
                {
                    // ToArray copies the whole buffer regardless of Position.
                    return NSData.FromArray(temp.ToArray());
                }

                // For other streams NSData reads the stream while it is still open inside the
                // using block.
                return NSData.FromStream(stream);
            }
        }
        #endregion

        #region byte[]

        /// <summary>
        /// Asynchronous version of <see cref="GetResourceBuffer"/>
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="resource"></param>
        /// <returns></returns>
        public static async Task<byte[]> GetResourceBufferAsync(Assembly assembly, string resource)
        {
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                var temp = stream as MemoryStream;
                if (temp == null)
                {
                    // Non-memory streams are buffered into a temporary MemoryStream so that
                    // ToArray can return the full content.
                    using (temp = new MemoryStream())
                    {
                        await stream.CopyToAsync(temp);
                        await temp.FlushAsync();
                        temp.Position = 0;

                        return temp.ToArray();
                    }
                }

                return temp.ToArray();
            }
        }

        /// <summary>
        /// Read the embedded resource stream as byte[]
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="resource"></param>
        /// <returns>If succeeds, returns the raw buffer, otherwise returns null</returns>
        public static byte[] GetResourceBuffer(Assembly assembly, string resource)
        {
            // buf is filled in both branches and returned after the resource stream has been
            // disposed.
            byte[] buf;
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    return null;
                }

                var temp = stream as MemoryStream;
                if (temp == null)
                {
                    using (temp = new MemoryStream())
                    {
                        stream.CopyTo(temp);
                        temp.Flush();
                        temp.Position = 0;

                        buf = temp.ToArray();
                    }
                }
                else
                {
                    buf = temp.ToArray();
                }
            }

            return buf;
        }
        #endregion
    }
}
