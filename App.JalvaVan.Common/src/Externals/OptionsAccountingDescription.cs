/*
 * Describes one accounting description with a name and an integer price modifier, identified by an
 * Id taken from a fresh GUID at construction.
 */
using System;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsAccountingDescription
    {
        public string Id { get; internal set; }
        public string Name { get; set; }
        public int PriceModifier { get; set; }

        public OptionsAccountingDescription()
        {
            Id = Guid.NewGuid().ToString();
        }

        public OptionsAccountingDescription(string name, int priceModifier)
        {
            Id = Guid.NewGuid().ToString();
            Name = name;
            PriceModifier = priceModifier;
        }

        /// <summary>
        /// Equality rests on Id alone. Two instances built separately with the same name and
        /// modifier are unequal, while a copy with a matching Id and other values is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj) || GetType() != obj.GetType()) return false;
            var description = (OptionsAccountingDescription)obj;
            return description.Id == Id;
        }

        public override int GetHashCode()
        {
            // Uses the Id hash, so an equal pair hashes alike.
            return Id?.GetHashCode() ?? 0;
        }
    }
}
