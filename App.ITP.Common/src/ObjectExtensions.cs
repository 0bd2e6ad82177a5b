/*
 * Deep-copies an object graph by reflection. Copy starts InternalCopy with a visited map keyed by
 * object identity. InternalCopy shallow-clones each object, records the clone, then replaces every
 * field or array element that is not a string or primitive with its own copy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.ITP.Common.ArrayExtensions;

namespace App.ITP.Common
{
    public static class ObjectExtensions
    {
        private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Deep copy: every object reachable from the original is cloned once, so references shared
        /// inside the original stay shared inside the copy. Strings, primitives and delegates are kept.
        /// </summary>
        public static T Copy<T>(this T original)
        {
            return (T)InternalCopy(original, new Dictionary<object, object>(new ReferenceEqualityComparer()));
        }

        private static bool IsPrimitive(Type type)
        {
            return type == typeof(string) || type.IsPrimitive;
        }

        private static object InternalCopy(object original, IDictionary<object, object> visited)
        {
            if (original == null) return null;
            Type type = original.GetType();
            if (IsPrimitive(type) || original is Delegate) return original;
            object copy;
            if (visited.TryGetValue(original, out copy)) return copy;
            copy = CloneMethod.Invoke(original, null);
            // Recorded before the fields are walked, so a cycle back to this object returns this
            // half-built copy instead of recursing forever.
            visited.Add(original, copy);
            if (type.IsArray)
            {
                // Arrays of strings or primitives are already complete after the shallow clone.
                if (!IsPrimitive(type.GetElementType()))
                {
                    Array array = (Array)copy;
                    array.ForEach((a, indices) => a.SetValue(InternalCopy(a.GetValue(indices), visited), indices));
                }
                return copy;
            }
            // DeclaredOnly returns only the fields declared on t, so walking up the base types
            // also reaches private fields of base classes.
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // This is decided by the declared type, so a field typed object that holds a
                    // string still goes through InternalCopy, which returns it unchanged.
                    if (IsPrimitive(field.FieldType)) continue;
                    field.SetValue(copy, InternalCopy(field.GetValue(original), visited));
                }
            }
            return copy;
        }
    }

    internal class ReferenceEqualityComparer : EqualityComparer<object>
    {
        public override bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public override int GetHashCode(object obj)
        {
            // The identity hash matches ReferenceEquals.
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
