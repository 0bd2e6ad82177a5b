// Stand-in for MonoMac (Cocoa cannot run here): the main thread's queue and timers, NSThread, NSTimer, NSRunLoop.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace MonoMac.Foundation
{
	/// <summary>
	/// The main run loop: a queue of actions and a list of timers, run by whoever pumps the main
	/// thread (NSApplication.Main, RunModalForWindow, NSRunLoop.RunUntil).
	/// </summary>
	internal static class MainLoop
	{
		sealed class Timer
		{
			public DateTime Due;
			public TimeSpan Interval;
			public Action Action;
			public NSTimer Owner;
		}

		static readonly object _lock = new object();
		static readonly Queue<Action> _queue = new Queue<Action>();
		static readonly List<Timer> _timers = new List<Timer>();
		static readonly AutoResetEvent _signal = new AutoResetEvent(false);
		static Thread _mainThread;

		/// <summary>
		/// The calling thread becomes the main thread; awaits on it come back to it through the main
		/// loop (unless the thread already has a synchronization context).
		/// </summary>
		public static void MarkMainThread()
		{
			_mainThread = Thread.CurrentThread;
			if (SynchronizationContext.Current == null)
			{
				SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
			}
		}

		sealed class MainLoopContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				MainLoop.Post(() => d(state));
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				Invoke(() => d(state));
			}

			public override SynchronizationContext CreateCopy()
			{
				return this;
			}
		}

		/// <summary>
		/// Before NSApplication.Init no thread is the main one, and every thread counts as main.
		/// </summary>
		public static bool IsMainThread
		{
			get { return _mainThread == null || _mainThread == Thread.CurrentThread; }
		}

		public static void Post(Action action)
		{
			lock (_lock)
			{
				_queue.Enqueue(action);
			}
			_signal.Set();
		}

		/// <summary>
		/// Runs inline on the main thread; from another thread queues the action and waits for it.
		/// </summary>
		public static void Invoke(Action action)
		{
			if (IsMainThread)
			{
				action();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim(false))
			{
				Post(() =>
				{
					try
					{
						action();
					}
					catch (Exception e)
					{
						error = e;
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
			if (error != null)
			{
				ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		public static object AddTimer(TimeSpan delay, TimeSpan interval, Action action, NSTimer owner)
		{
			var timer = new Timer { Due = DateTime.UtcNow + delay, Interval = interval, Action = action, Owner = owner };
			lock (_lock)
			{
				_timers.Add(timer);
			}
			_signal.Set();
			return timer;
		}

		public static void RemoveTimers(NSTimer owner)
		{
			lock (_lock)
			{
				_timers.RemoveAll(t => t.Owner == owner);
			}
		}

		/// <summary>
		/// Runs queued actions and due timers until the time passes or stop says so; returns when
		/// either happens. Exceptions thrown by an action propagate to the caller.
		/// </summary>
		public static void Run(DateTime untilUtc, Func<bool> stop)
		{
			while (true)
			{
				RunPending();
				if ((stop != null && stop()) || DateTime.UtcNow >= untilUtc)
				{
					return;
				}
				var wait = untilUtc - DateTime.UtcNow;
				lock (_lock)
				{
					if (_queue.Count > 0)
					{
						continue;
					}
					foreach (var t in _timers)
					{
						var left = t.Due - DateTime.UtcNow;
						if (left < wait)
						{
							wait = left;
						}
					}
				}
				if (wait > TimeSpan.Zero)
				{
					_signal.WaitOne(wait > TimeSpan.FromMilliseconds(200) ? TimeSpan.FromMilliseconds(200) : wait);
				}
			}
		}

		/// <summary>
		/// Runs what is queued now and the timers that are due; returns whether anything ran.
		/// </summary>
		public static bool RunPending()
		{
			var ran = false;
			while (true)
			{
				Action next = null;
				lock (_lock)
				{
					if (_queue.Count > 0)
					{
						next = _queue.Dequeue();
					}
					else
					{
						var now = DateTime.UtcNow;
						var due = _timers.Find(t => t.Due <= now);
						if (due != null)
						{
							if (due.Interval > TimeSpan.Zero)
							{
								due.Due = now + due.Interval;
							}
							else
							{
								_timers.Remove(due);
							}
							next = due.Action;
						}
					}
				}
				if (next == null)
				{
					return ran;
				}
				ran = true;
				next();
			}
		}
	}

	public class NSThread : NSObject
	{
		static readonly ThreadLocal<NSThread> _current = new ThreadLocal<NSThread>(() => new NSThread());

		public static NSThread Current
		{
			get { return _current.Value; }
		}

		public static bool IsMain
		{
			get { return MainLoop.IsMainThread; }
		}
	}

	public enum NSRunLoopMode
	{
		Default = 0
	}

	public class NSTimer : NSObject
	{
		readonly TimeSpan _interval;
		readonly bool _repeats;
		readonly NSAction _action;
		bool _scheduled;

		NSTimer(double seconds, bool repeats, NSAction action)
		{
			_interval = TimeSpan.FromSeconds(seconds);
			_repeats = repeats;
			_action = action;
		}

		/// <summary>
		/// Not scheduled: NSRunLoop.AddTimer runs it.
		/// </summary>
		public static NSTimer CreateRepeatingTimer(double seconds, NSAction action)
		{
			return new NSTimer(seconds, true, action);
		}

		public static NSTimer CreateTimer(double seconds, NSAction action)
		{
			return new NSTimer(seconds, false, action);
		}

		public static NSTimer CreateScheduledTimer(double seconds, NSAction action)
		{
			var timer = CreateTimer(seconds, action);
			timer.Schedule();
			return timer;
		}

		public virtual bool IsValid { get; private set; } = true;

		internal void Schedule()
		{
			if (_scheduled || !IsValid)
			{
				return;
			}
			_scheduled = true;
			MainLoop.AddTimer(_interval, _repeats ? (_interval > TimeSpan.Zero ? _interval : TimeSpan.FromMilliseconds(1)) : TimeSpan.Zero, Fire, this);
		}

		public virtual void Fire()
		{
			if (!IsValid)
			{
				return;
			}
			if (!_repeats)
			{
				IsValid = false;
			}
			_action();
		}

		public virtual void Invalidate()
		{
			IsValid = false;
			MainLoop.RemoveTimers(this);
		}
	}

	public class NSRunLoop : NSObject
	{
		static readonly NSRunLoop _main = new NSRunLoop();

		/// <summary>
		/// There is one run loop: the main thread's.
		/// </summary>
		public static NSRunLoop Main
		{
			get { return _main; }
		}

		public static NSRunLoop Current
		{
			get { return _main; }
		}

		public static NSString NSRunLoopEventTracking
		{
			get { return new NSString("NSEventTrackingRunLoopMode"); }
		}

		public void AddTimer(NSTimer timer, NSRunLoopMode forMode)
		{
			timer.Schedule();
		}

		/// <summary>
		/// Runs the main queue and timers until the date.
		/// </summary>
		public void RunUntil(NSDate date)
		{
			MainLoop.Run(((DateTime)date).ToUniversalTime(), null);
		}
	}
}
