/*
 * Routes messages to System.Diagnostics.Debug output, formatting with string.Format first, and
 * offers DebugConsole, whose calls the compiler removes from callers not built with DEBUG.
 */
namespace Lib.OSX
{
    using System;
    using System.Diagnostics;

    public static class DebugUtils
    {
        public static void WriteLine(string message)
        {
            Debug.WriteLine(message);
        }

        public static void WriteLine(string format, params object[] args)
        {
            Debug.WriteLine(string.Format(format, args));
        }

        /// <summary>
        /// Runs the action in debug builds only.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugConsole(Action action)
        {
            action();
        }
    }
}
