/*
 * Holds a named, ordered list of OptionalExtra items with value equality. Two groups match when
 * their names are equal and their items match one by one, in the same order, under OptionalExtra's
 * own Equals.
 */
using System.Linq;

namespace App.ITP.Common.Internals
{
    public class OptionalExtraGroup
    {
        #region Properties

        public string Name { get; set; }

        public OptionalExtra[] Items { get; set; }

        #endregion

        #region API

        public OptionalExtraGroup()
        {
        }

        internal OptionalExtraGroup(string name, OptionalExtra[] items)
        {
            Name = name;
            Items = items;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact runtime-type match is required, so a derived group never equals a plain
            // OptionalExtraGroup.
            if (obj.GetType() != GetType()) return false;
            return Equals((OptionalExtraGroup)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash combines the items in order, matching the sequence comparison in Equals.
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (Items != null ? Items.Aggregate(17, (h, item) => h * 31 + (item != null ? item.GetHashCode() : 0)) : 0);
            }
        }

        protected bool Equals(OptionalExtraGroup other)
        {
            // SequenceEqual throws ArgumentNullException when either Items array is null, so both
            // groups need an array here; two empty arrays compare as equal.
            return string.Equals(Name, other.Name) && Items.SequenceEqual(other.Items);
        }

        #endregion
    }
}
