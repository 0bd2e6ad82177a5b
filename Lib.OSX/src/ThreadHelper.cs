/*
 * Runs delegates on the main thread, calling them directly when the caller is already on it.
 * EnsureOnMainThread queues the work and returns at once. EnsureInvokeOnMainThread and
 * EnsureResultOnMainThread wait until it finishes, and the latter hands back the delegate's
 * result.
 */
using MonoMac.Foundation;
using System;

namespace Lib.OSX
{
    public static class ThreadHelper
    {
        public static void EnsureOnMainThread(Action action)
        {
            if (NSThread.IsMain)
            {
                action();
            }
            else
            {
                NSThread.Current.BeginInvokeOnMainThread(() =>
                  {
                      action();
                  });
            }
        }

        public static void EnsureInvokeOnMainThread(Action action)
        {
            if (NSThread.IsMain)
            {
                action();
            }
            else
            {
                NSThread.Current.InvokeOnMainThread(() =>
                  {
                      action();
                  });
            }
        }

        public static T EnsureResultOnMainThread<T>(Func<T> func)
        {
            if (NSThread.IsMain)
            {
                return func();
            }
            T result = default(T);
            NSThread.Current.InvokeOnMainThread(() =>
            {
                // The captured local is written on the main thread; because InvokeOnMainThread
                // waits, it is set before being returned.
                result = func();
            });
            return result;
        }
    }
}
