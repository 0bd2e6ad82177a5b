using System;
using MonoMac.Foundation;

namespace Lib.OSX
{
	/// <summary>
	/// Wraps a block of work in its own autorelease pool for `using`; the name is written to the
	/// debug output when the block starts and ends.
	/// </summary>
	public sealed class AutoreleaseSubscription : IDisposable
	{
		private readonly string _name;
		private NSAutoreleasePool _pool;

		public AutoreleaseSubscription(string name)
		{
			_name = name;
			_pool = new NSAutoreleasePool();
			DebugUtils.WriteLine("Begin autorelease: {0}", _name);
		}

		public string Name
		{
			get { return _name; }
		}

		public void Dispose()
		{
			if (_pool == null)
				return;
			_pool.Dispose();
			_pool = null;
			DebugUtils.WriteLine("End autorelease: {0}", _name);
		}
	}
}
