/*
 * A service level option with a bundled discount percentage, a related document number and two
 * flags. As with the other option types, equality and hashing depend only on Id, so an instance
 * keeps matching itself after its other fields change.
 */
using System;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsServiceLevel
    {
        public string Id { get; internal set; }
        public string Name { get; set; }
        public int BundledDiscountPercentage { get; set; }
        public int RelatedDocumentId { get; set; }
        public bool AllowItemSelection { get; set; }
        public bool ZeroBaseFigure { get; set; }

        public OptionsServiceLevel()    
        {
            Id = System.Guid.NewGuid().ToString();
        }
        public OptionsServiceLevel(string name, int bundledDiscountPercentage, int relatedDocumentId, bool allowItemSelection, bool zeroBaseFigure)
        {
            Id = System.Guid.NewGuid().ToString();
            Name = name;
            BundledDiscountPercentage = bundledDiscountPercentage;
            RelatedDocumentId = relatedDocumentId;
            AllowItemSelection = allowItemSelection;
            ZeroBaseFigure = zeroBaseFigure;
        }
        /// <summary>
        /// Editing Name or the percentage does not change equality or the hash, so keys in hashed
        /// collections stay valid while those fields change.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Check for null values and compare run-time types.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return ((OptionsServiceLevel)obj).Id == Id;
        }
        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
        /// <summary>
        /// The chained constructor assigns a fresh GUID, and the following line replaces it with
        /// the supplied id.
        /// </summary>
        internal OptionsServiceLevel(string id, string name, int bundledDiscountPercentage, int relatedDocumentId, bool allowItemSelection, bool zeroBaseFigure) : this(name, bundledDiscountPercentage, relatedDocumentId, allowItemSelection, zeroBaseFigure)
        {
            Id = id;
        }
    }
}
