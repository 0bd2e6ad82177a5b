// Stand-in for MonoMac (Cocoa cannot run here): selectors and the lookup of classes by their [Register] name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public interface INativeObject
	{
		IntPtr Handle { get; }
	}

	public class Selector : IEquatable<Selector>
	{
		public Selector(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public IntPtr Handle
		{
			get { return IntPtr.Zero; }
		}

		public bool Equals(Selector other)
		{
			return !ReferenceEquals(other, null) && other.Name == Name;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Selector);
		}

		public override int GetHashCode()
		{
			return Name == null ? 0 : Name.GetHashCode();
		}

		public static bool operator ==(Selector left, Selector right)
		{
			return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
		}

		public static bool operator !=(Selector left, Selector right)
		{
			return !(left == right);
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public static class Runtime
	{
		static readonly List<Assembly> _registered = new List<Assembly>();

		/// <summary>
		/// The assembly is searched first when a nib names a class.
		/// </summary>
		public static void RegisterAssembly(Assembly a)
		{
			lock (_registered)
			{
				if (!_registered.Contains(a))
				{
					_registered.Add(a);
				}
			}
		}

		internal static IEnumerable<Assembly> SearchAssemblies()
		{
			List<Assembly> result;
			lock (_registered)
			{
				result = new List<Assembly>(_registered);
			}
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!a.IsDynamic && !result.Contains(a))
				{
					result.Add(a);
				}
			}
			return result;
		}

		/// <summary>
		/// The NSObject class registered under the name, else the NSObject class named so; the
		/// preferred assembly (the nib owner's) wins over the others.
		/// </summary>
		internal static Type FindClass(string name, Assembly preferred)
		{
			var assemblies = SearchAssemblies().ToList();
			if (preferred != null)
			{
				assemblies.Remove(preferred);
				assemblies.Insert(0, preferred);
			}
			Type byName = null;
			foreach (var assembly in assemblies)
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				catch (Exception)
				{
					continue;
				}
				foreach (var type in types)
				{
					if (!typeof(NSObject).IsAssignableFrom(type) || type.IsAbstract)
					{
						continue;
					}
					var register = (RegisterAttribute)Attribute.GetCustomAttribute(type, typeof(RegisterAttribute), false);
					if (register != null && register.Name == name)
					{
						return type;
					}
					if (byName == null && type.Name == name)
					{
						byName = type;
					}
				}
			}
			return byName;
		}
	}
}
