/*
 * Walks every index combination of an array of any rank and calls the action once per element.
 * Step advances the shared Position like an odometer, with the first dimension changing fastest:
 * for a 2×3 array the order is (0,0), (1,0), (0,1), (1,1), (0,2), (1,2).
 */
using System;

namespace App.ITP.Common.ArrayExtensions
{
    public static class ArrayExtensions
    {
        public static void ForEach(this Array array, Action<Array, int[]> action)
        {
            // An empty array returns at once; otherwise the do-while would call the action once
            // with an all-zero position that has no element.
            if (array.LongLength == 0) return;
            ArrayTraverse walker = new ArrayTraverse(array);
            // The same Position instance is passed on every call and changed in place, so an
            // action that keeps it must copy it.
            do action(array, walker.Position);
            while (walker.Step());
        }
    }
    internal class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(Array array)
        {
            maxLengths = new int[array.Rank];
            for (var i = 0; i < array.Rank; ++i)
            {
                // Holds the last valid index of each dimension, not its length.
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }

        /// <summary>
        /// Returns false once every dimension is at its last index, which ends the ForEach loop.
        /// </summary>
        public bool Step()
        {
            for (var i = 0; i < Position.Length; ++i)
            {
                if (Position[i] < maxLengths[i])
                {
                    Position[i]++;
                    // Every lower dimension resets to zero when a higher one advances.
                    for (var j = 0; j < i; j++)
                    {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
