/*
 * Array and list helpers for editing ordered view model collections. Arrays cannot grow or shrink
 * in place, so AddNew, Remove and Insert return a new array that the caller must store. MoveUp and
 * MoveDown instead swap an item with its neighbour in place and report whether anything moved.
 * Items are found by equality, so with duplicates only the first match moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.JalvaVan.OSX
{
    public static class ViewModelUtils
    {
        public static T[] AddNew<T>(this T[] items, T item)
        {
            // A null array is returned unchanged and the item is not added.
            if (items == null)
            {
                return items;
            }
            var count = items.Length;
            // Array.Resize allocates a new array and rebinds only the local, so the caller sees
            // the change only through the return value. Example: length 3 grows to 4 and the item
            // lands at index 3.
            Array.Resize(ref items, count + 1);
            items[count] = item;
            return items;
        }

        /// <summary>
        /// minIndex is the lowest index the item may reach. Example: moving c in [a,b,c] with
        /// minIndex 2 targets 1, below the limit, so false; with the default it swaps to [a,c,b].
        /// </summary>
        public static bool MoveUp<T>(this T[] items, T item, int minIndex = int.MinValue)
        {
            if (items == null || items.Length == 0)
            {
                return false;
            }
            var index = Array.FindIndex(items, x => object.Equals(x, item));
            if (index < 0)
            {
                return false;
            }
            var dstIndex = index - 1;
            if (dstIndex < 0 || dstIndex < minIndex)
            {
                return false;
            }
            if (index == dstIndex)
            {
                return false;
            }
            Wrap(items, index, dstIndex);
            return true;
        }
        public static bool MoveDown<T>(this T[] items, T item, int maxIndex = int.MaxValue)
        {
            if (items == null || items.Length == 0)
            {
                return false;
            }
            var index = Array.FindIndex(items, x => object.Equals(x, item));
            if (index < 0)
            {
                return false;
            }
            var dstIndex = index + 1;
            // A target past the end or beyond maxIndex refuses the move. Example: the last item of
            // a 3-element array targets 3 and fails.
            if (dstIndex >= items.Length || dstIndex > maxIndex)
            {
                return false;
            }
            if (index == dstIndex)
            {
                return false;
            }
            Wrap(items, index, dstIndex);
            return true;
        }

        private static void Wrap<T>(T[] array, int index1, int index2)
        {
            var temp = array[index1];
            array[index1] = array[index2];
            array[index2] = temp;
        }


        public static bool MoveUp<T>(this IList<T> items, T item, int minIndex = int.MinValue)
        {
            if (items == null || items.Count == 0)
            {
                return false;
            }
            // Uses the list's own IndexOf, so equality follows the list implementation rather than
            // object.Equals as in the array overloads.
            var index = items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            var dstIndex = index - 1;
            if (dstIndex < 0 || dstIndex < minIndex)
            {
                return false;
            }
            if (index == dstIndex)
            {
                return false;
            }
            Wrap(items, index, dstIndex);
            return true;
        }
        public static bool MoveDown<T>(this IList<T> items, T item, int maxIndex = int.MaxValue)
        {
            if (items == null || items.Count == 0)
            {
                return false;
            }
            var index = items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            var dstIndex = index + 1;
            // The same bounds as the array overload, checked against Count instead of Length.
            if (dstIndex >= items.Count|| dstIndex > maxIndex)
            {
                return false;
            }
            if (index == dstIndex)
            {
                return false;
            }
            Wrap(items, index, dstIndex);
            return true;
        }

        private static void Wrap<T>(IList<T> array, int index1, int index2)
        {
            var temp = array[index1];
            array[index1] = array[index2];
            array[index2] = temp;
        }


        public static T[] Remove<T>(this T[] items, T item)
        {
            // Removes every element equal to item, not only the first, and builds a new array each
            // time.
            return items.Where(x => !x.Equals(item)).ToArray();
        }

        public static T[] Insert<T>(this T[] items, T item, int index)
        {
            if (items == null)
            {
                return items;
            }
            var list = items.ToList();
            // List.Insert accepts an index from 0 to Count; any other index throws
            // ArgumentOutOfRangeException.
            list.Insert(index, item);
            return list.ToArray();
        }
    }
}
