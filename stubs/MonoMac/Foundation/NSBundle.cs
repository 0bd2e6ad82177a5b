// Stand-in for MonoMac (Cocoa cannot run here): the main bundle is the program's folder plus the
// embedded resources of the loaded assemblies (nibs as "__monomac_content_<Name>.nib").
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	public class NSBundle : NSObject
	{
		const string NibPrefix = "__monomac_content_";
		static readonly NSBundle _main = new NSBundle();

		public static NSBundle MainBundle
		{
			get { return _main; }
		}

		public virtual string BundlePath
		{
			get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
		}

		/// <summary>
		/// Loads the nib with the owner as File's Owner; false when no such nib is embedded.
		/// </summary>
		public static bool LoadNib(string nibName, NSObject owner)
		{
			var nib = _main.FindNib(nibName);
			if (nib == null)
			{
				return false;
			}
			NSArray topLevelObjects;
			return nib.InstantiateNibWithOwner(owner, out topLevelObjects);
		}

		internal NSNib FindNib(string nibName)
		{
			if (!nibName.EndsWith(".nib", StringComparison.OrdinalIgnoreCase))
			{
				nibName += ".nib";
			}
			var data = FindResource(NibPrefix + nibName);
			if (data == null)
			{
				var file = Path.Combine(BundlePath, nibName.Substring(0, nibName.Length - 4) + ".xib");
				data = NSData.FromFile(file);
			}
			return data == null ? null : new NSNib(data, this);
		}

		/// <summary>
		/// The first embedded resource of a loaded assembly whose name ends with the suffix (case-insensitive).
		/// </summary>
		internal NSData FindResource(string suffix)
		{
			foreach (var assembly in Runtime.SearchAssemblies())
			{
				string[] names;
				try
				{
					names = assembly.GetManifestResourceNames();
				}
				catch (NotSupportedException)
				{
					continue;
				}
				var name = names.FirstOrDefault(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
				if (name != null)
				{
					using (var stream = assembly.GetManifestResourceStream(name))
					{
						return NSData.FromStream(stream);
					}
				}
			}
			return null;
		}

		public virtual string PathForResource(string name, string ofType)
		{
			var file = string.IsNullOrEmpty(ofType) ? name : name + "." + ofType;
			var path = Path.Combine(BundlePath, file);
			if (File.Exists(path))
			{
				return path;
			}
			path = Path.Combine(BundlePath, "Resources", file);
			return File.Exists(path) ? path : null;
		}
	}
}
