using System.Linq;

namespace App.ITP.Common.Internals
{
    /// <summary>
    /// Named set of optional extras.
    /// </summary>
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
            if (obj.GetType() != GetType()) return false;
            return Equals((OptionalExtraGroup)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash uses the array reference while Equals compares items, so equal groups
                // with different arrays can hash differently.
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (Items != null ? Items.GetHashCode() : 0);
            }
        }

        protected bool Equals(OptionalExtraGroup other)
        {
            // Compares items in order; a null Items on either side throws here.
            return string.Equals(Name, other.Name) && Items.SequenceEqual(other.Items);
        }

        #endregion
    }
}
