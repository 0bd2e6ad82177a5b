/*
 * Loads NSImage objects from resources embedded in an assembly, either synchronously or on the
 * thread pool. Both paths read the bytes through EmbeddedResourceHelper and turn them into an
 * image via CreateImage. A missing resource or any exception is reported to OnError, and the
 * method returns null instead of throwing.
 */
namespace Lib.OSX
{
    using Lib.OSX.AppCore;
    using System;
    using System.Reflection;
    using System.Threading.Tasks;
    using AF.Common;
    using MonoMac.AppKit;
    using MonoMac.Foundation;

    public class EmbeddedImageLoader : IImageLoader
    {
        #region IImageLoader
        public Task<NSImage> LoadAsync(string key, object state)
        {
            // The state must be the Assembly holding the resource; any other type fails this cast
            // before the try block, so that exception reaches the caller.
            return LoadAsync(key, (Assembly)state);
        }

        public NSImage Load(string key, object state)
        {
            return Load(key, (Assembly)state);
        }

        public async Task<NSImage> LoadAsync(string resource, Assembly assembly)
        {
            // A blank resource name only pauses an attached debugger; loading still proceeds.
            if (string.IsNullOrWhiteSpace(resource) && System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            try
            {
                using (var data = await EmbeddedResourceHelper.GetResourceDataAsync(assembly, resource))
                {
                    // A null result means the resource name was not found in the assembly.
                    if (data == null)
                    {
                        OnError(resource, assembly, "can not get resource data");
                        return null;
                    }

                    return CreateImage(data);                    
                }
            }
            catch (Exception ex)
            {
                OnError(resource, assembly, ex);
            }

            return null;
        }

        public NSImage Load(String resource, Assembly assembly)
        {
            try
            {
                using (var data = EmbeddedResourceHelper.GetResourceData(assembly, resource))
                {
                    if (data == null)
                    {
                        OnError(resource, assembly, "can not get resource data");
                        return null;
                    }
                    return CreateImage(data);
                }
            }
            catch (Exception ex)
            {
                OnError(resource, assembly, ex);
            }

            return null;
        }
        #endregion

        #region Mac UI Panel Workaround 
        /// <summary>
        /// This part does the Cross-Thread Loading
        /// The UI thread is doing mactransform code which may load images for icons etc.
        /// So we must safe guard all image creation
        /// </summary>
        /// <returns>The image.</returns>
        /// <param name="data">Data.</param>
        private static NSImage CreateImage(NSData data)
        {
            if (data == null)
            {
                return null;
            }

            // Off the main thread, with AppKit's cross-thread checking on, the image is built on
            // the main thread instead; InvokeOnMainThread blocks until the delegate has run, so
            // image is set before it is returned.
            if (NSThread.IsMain || !NSApplication.CheckForIllegalCrossThreadCalls)
                return new NSImage(data);

            NSImage image = null;
            NSRunLoop.Main.InvokeOnMainThread(delegate
            {
                image = new NSImage(data);
            });
            return image;
        }
        #endregion

        #region Error Handling
        /// <summary>
        /// Called when  the loading operation failed
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="assembly"></param>
        /// <param name="ex"></param>
        private static void OnError(String resource, Assembly assembly, Exception ex)
        {
            // ToString keeps the exception type, message and stack trace in the text passed on.
            OnError(resource, assembly, ex.ToString());
        }

        private static void OnError(string resource, Assembly assembly, string msg)
        {
        }
        #endregion
    }
}
