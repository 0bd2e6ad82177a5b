/*
 * Predicates that tell whether a value can be read as a double or an int. Null and boxed doubles
 * count, strings must parse, and any other IConvertible value counts without an actual conversion
 * being tried.
 */
using System;

namespace Lib.OSX
{
    public static class ConvertUtils
    {
        /// <summary>
        /// can convert to double
        /// </summary>
        public static bool CanConvertToDouble(this System.Object obj)
        {
            if (obj == null)
            {
                return true;
            }
            if (obj is double)
            {
                return true;
            }
            if (obj is string)
            {
                double v;
                // Parsing follows the current culture's number format.
                if (double.TryParse((string)obj, out v))
                    return true;
                return false;
            }

            return obj is System.IConvertible;
        }

        public static bool CanConvertToInt(System.Object obj)
        {
            if (obj == null)
            {
                return true;
            }
            // Any double counts here, including fractional or out-of-range values such as 1.5.
            if (obj is double)
            {
                return true;
            }
            if (obj is string)
            {
                int v;
                if (int.TryParse((string)obj, out v))
                    return true;
                return false;
            }

            return obj is System.IConvertible;
        }
    }
}
