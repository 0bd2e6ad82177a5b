/*
 * Models one selectable extra with a name, a price and a selected flag. Two extras are equal when
 * all three match, and the hash mixes the same three values so that it agrees with Equals.
 */
namespace App.ITP.Common.Internals
{
    public class OptionalExtra
    {
        #region Properties

        public string Name { get; set; }

        public double Price { get; set; }

        public bool Selected { get; set; }

        #endregion

        #region API

        public OptionalExtra()
        {
        }

        internal OptionalExtra(string name, double price)
        {
            Name = name;
            Price = price;
        }

        internal OptionalExtra(string name, double price, bool selected)
            : this(name, price)
        {
            Selected = selected;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a plain OptionalExtra.
            if (obj.GetType() != GetType()) return false;
            return Equals((OptionalExtra)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 steps wrap on overflow instead of throwing in a
            // checked build.
            unchecked
            {
                // A null name hashes as 0, which fits string.Equals treating two null names as
                // equal.
                var hashCode = (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Price.GetHashCode();
                hashCode = (hashCode * 397) ^ Selected.GetHashCode();
                return hashCode;
            }
        }

        protected bool Equals(OptionalExtra other)
        {
            return string.Equals(Name, other.Name) && Price.Equals(other.Price) && Selected.Equals(other.Selected);
        }

        #endregion
    }
}
