/*
 * Extension helpers for arrays. Adding or removing an element builds a new array from a List copy.
 * Move shifts the elements in place.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lib.Common.OptionsTool;

namespace Lib.OSX
{
    public static class ArrayUtils
    {
        /// <summary>
        /// A null source comes back as null. Otherwise the item goes on the end of a new array one
        /// element longer, and the original array is left as it was.
        /// </summary>
        public static T[] AddItem<T>(this T[] source, T item) {
            if (source != null) {
                var list = source.ToList();
                list.Add(item);
                return list.ToArray();
            }
            return source;
        }

        /// <summary>
        /// The in-place shift is done with one overlapping Array.Copy. Example: on [a,b,c,d,e] with
        /// oldIndex 1 and newIndex 3, temp is b and c,d move left one slot, giving [a,c,d,b,e]. A
        /// newIndex outside the array, or equal to oldIndex, leaves the array unchanged.
        /// </summary>
        public static void Move<T>(this T[] source, int oldIndex, int newIndex) {
            if (oldIndex == newIndex || newIndex < 0 || newIndex >= source.Length) {
                return;
            }
            var temp = source[oldIndex];
            if (newIndex < oldIndex) {
                Array.Copy(source, newIndex, source, newIndex + 1, oldIndex - newIndex);
            } else {
                Array.Copy(source, oldIndex + 1, source, oldIndex, newIndex - oldIndex);
            }
            source[newIndex] = temp;
        }

        /// <summary>
        /// List.Remove drops only the first equal element. An absent item yields an unchanged copy,
        /// and a null source yields null.
        /// </summary>
        public static T[] Remove<T>(this T[] source, T item) {
            if (source != null) {
                var list = source.ToList();
                list.Remove(item);
                return list.ToArray();
            }
            return source;
        }
    }
}
