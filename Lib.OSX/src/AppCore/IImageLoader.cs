/*
 * Declares loading an NSImage by string key plus caller state, both asynchronously and
 * synchronously.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.Threading.Tasks;

namespace Lib.OSX.AppCore
{
	public interface IImageLoader
	{
		Task<NSImage> LoadAsync (string key, object state);

		NSImage Load (string key, object state);
	}
}
