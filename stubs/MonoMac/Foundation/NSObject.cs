// Stand-in for MonoMac (Cocoa cannot run here): NSObject, the export attributes and selector dispatch.
using System;
using System.Reflection;
using System.Threading;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	/// <summary>
	/// Imitates the MonoMac Foundation types with no Objective-C runtime behind them: a handle is
	/// only a number from a shared counter, and selectors are answered by reflection on managed
	/// methods instead of by sending a native message.
	/// </summary>
	public delegate void NSAction();

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = true)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute()
		{
		}

		public ExportAttribute(string selector)
		{
			Selector = selector;
		}

		public string Selector { get; set; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ActionAttribute : ExportAttribute
	{
		public ActionAttribute()
		{
		}

		public ActionAttribute(string selector) : base(selector)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public sealed class OutletAttribute : ExportAttribute
	{
		public OutletAttribute()
		{
		}

		public OutletAttribute(string name) : base(name)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public sealed class ConnectAttribute : ExportAttribute
	{
		public ConnectAttribute()
		{
		}

		public ConnectAttribute(string name) : base(name)
		{
		}
	}

	public class NSObject : IDisposable, INativeObject
	{
		static long _lastHandle;

		public NSObject()
		{
			Handle = NewHandle();
		}

		public NSObject(IntPtr handle)
		{
			Handle = handle == IntPtr.Zero ? NewHandle() : handle;
		}

		public NSObject(NSCoder coder) : this()
		{
		}

		internal static IntPtr NewHandle()
		{
			return new IntPtr(Interlocked.Increment(ref _lastHandle));
		}

		public IntPtr Handle { get; set; }

		public virtual void AwakeFromNib()
		{
		}

		public void InvokeOnMainThread(NSAction action)
		{
			MainLoop.Invoke(() => action());
		}

		public void BeginInvokeOnMainThread(NSAction action)
		{
			MainLoop.Post(() => action());
		}

		/// <summary>
		/// Sends the selector to this object on the main run loop after the delay (as AppKit does, even for 0).
		/// </summary>
		public virtual void PerformSelector(Selector sel, NSObject obj, double delay)
		{
			// AppKit runs a delayed selector on the run loop of the calling thread; this stub
			// always uses the main loop.
			MainLoop.AddTimer(TimeSpan.FromSeconds(Math.Max(0, delay)), TimeSpan.Zero, () => Messaging.Send(this, sel, obj), null);
		}

		public virtual void CommitEditing(NSObject objDelegate, Selector didCommitSelector, IntPtr contextInfo)
		{
			if (objDelegate != null && didCommitSelector != null)
			{
				// AppKit's editor protocol sends the delegate the editor, whether the commit
				// succeeded and contextInfo; here contextInfo is dropped, only this object is
				// passed, and any later parameter of the target method gets its default value.
				Messaging.Send(objDelegate, didCommitSelector, this);
			}
		}

		public override string ToString()
		{
			return GetType().FullName;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Nothing native to release; the object keeps its state (designer files dispose outlets freely).
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
	}

	/// <summary>
	/// Finds and calls the method a selector names: [Export]/[Action] first, else a method named like the selector.
	/// </summary>
	internal static class Messaging
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static MethodInfo FindMethod(Type type, string selector)
		{
			if (string.IsNullOrEmpty(selector))
			{
				return null;
			}
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
				{
					foreach (ExportAttribute export in m.GetCustomAttributes(typeof(ExportAttribute), false))
					{
						if (export.Selector == selector)
						{
							return m;
						}
					}
				}
			}
			var name = selector.TrimEnd(':');
			if (name.Length == 0)
			{
				return null;
			}
			name = char.ToUpperInvariant(name[0]) + name.Substring(1);
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						return m;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns false when the target does not answer the selector.
		/// </summary>
		public static bool Send(object target, Selector sel, object argument)
		{
			if (target == null || sel == null)
			{
				return false;
			}
			var method = FindMethod(target.GetType(), sel.Name);
			if (method == null)
			{
				return false;
			}
			var parameters = method.GetParameters();
			var args = new object[parameters.Length];
			for (var i = 0; i < parameters.Length; i++)
			{
				var type = parameters[i].ParameterType;
				if (i == 0 && (argument == null || type.IsInstanceOfType(argument)))
				{
					args[i] = argument;
				}
				else
				{
					args[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
				}
			}
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
	}
}
