/*
 * A turnover band from LowerLimit to UpperLimit with an integer PriceModifier, identified by a
 * GUID string created for each instance.
 */
using System;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsTurnoverRange
    {
        public string Id { get; internal set; }
        public int LowerLimit { get; set; }
        public int UpperLimit { get; set; }
        public int PriceModifier { get; set; }

        public OptionsTurnoverRange()
        {
            Id = System.Guid.NewGuid().ToString();
        }
        /// <summary>
        /// The limits are stored as given; nothing orders them or checks for overlap with other
        /// ranges.
        /// </summary>
        public OptionsTurnoverRange(int lowerLimit, int upperLimit, int priceModifier)
        {
            Id = System.Guid.NewGuid().ToString();
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
            PriceModifier = priceModifier;
        }
        /// <summary>
        /// Only Id is compared, so two ranges with the same limits and modifier are still unequal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Check for null values and compare run-time types.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return ((OptionsTurnoverRange)obj).Id == Id;
        }
        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
