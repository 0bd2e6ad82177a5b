/*
 * Loads nib files that are embedded as manifest resources in an assembly rather than read from a
 * bundle directory. FindNib turns a name into the suffix to search for and demands exactly one
 * matching resource. Create reads that resource into NSData and builds an NSNib tied to the given
 * bundle or the main bundle. InstantiateNibWithOwner also instantiates it with the owner and drops
 * the top-level object array.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Lib.OSX.AppCore
{
	public static class NibEmbeddedResourceHelper
	{
		public static NSNib InstantiateNibWithOwner(Assembly assembly, String nibName, NSObject owner, NSBundle bundle = null)
		{
			NSNib nib = Create(assembly, nibName, bundle);
			NSArray topLevelObjecs = null;
			nib.InstantiateNibWithOwner(owner, out topLevelObjecs);
			return nib;
		}

		public static NSNib Create(Assembly assembly, String nibName, NSBundle bundle = null)
		{
			if (bundle == null)
			{
				bundle = NSBundle.MainBundle;
			}
			NSData data = null;
			using (Stream nibFileManifestStream = GetNibManifestResourceStream(assembly, nibName))
			{
				// Reached only if GetManifestResourceStream yields null, since FindNib throws when
				// no name matches.
				if (nibFileManifestStream == null) return null;
				// A MemoryStream is copied out through ToArray; any other stream is read by
				// NSData.FromStream.
				if (nibFileManifestStream is MemoryStream)
				{
					data = NSData.FromArray(((MemoryStream)nibFileManifestStream).ToArray());
				}
				else
				{
					data = NSData.FromStream(nibFileManifestStream);
				}
			}

			return new NSNib(data, bundle);
		}

		private static Stream GetNibManifestResourceStream(Assembly assembly, string nibName)
		{
			var embeddedResourceName = FindNib(assembly, nibName);
			if (embeddedResourceName == null) return null;
			return assembly.GetManifestResourceStream(embeddedResourceName);
		}

		private static string FindNib(Assembly assembly, string nibName)
		{
			if (!nibName.EndsWith(".nib", StringComparison.OrdinalIgnoreCase))
			{
				nibName = nibName + ".nib";
			}

			// Example: "Main" becomes "__monomac_content_Main.nib", matched case-insensitively as
			// a suffix of the full resource name.
			nibName = MonoMacContentDir + nibName;

			var candidates = assembly
				.GetManifestResourceNames()
				.Where(r => r.EndsWith(nibName, StringComparison.OrdinalIgnoreCase))
				.ToList();

			if (candidates.Count == 0)
			{
				throw new Exception("Not found nib: " + nibName);
			}

			if (candidates.Count > 1)
			{
				throw new Exception("More than one nib with name: " + nibName);
			}

			return candidates[0];
		}

		const string MonoMacContentDir = "__monomac_content_";
	}
}
