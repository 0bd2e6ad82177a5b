/*
 * Groups the data for a YourTax product: a description item, its option sets, its service-level
 * flags and the choice of monthly or upfront payment. Only code inside the assembly can create one
 * or read its Id.
 */
namespace App.JalvaVan.Common.Externals
{
    public class YourTax
    {
        public TextSetItem Description { get; set; }
        public Set[] YourTaxSets { get; set; }
        public bool MonthlyNotUpFront { get; set; }
        public BooleanSetItem[] ServiceLevels { get; set; }
        internal string Id { get; set; }

        internal YourTax(string id, TextSetItem description, Set[] yourTaxSets, bool monthlyNotUpFront, BooleanSetItem[] serviceLevels)
        {
            Id = id;
            Description = description;
            YourTaxSets = yourTaxSets;
            MonthlyNotUpFront = monthlyNotUpFront;
            ServiceLevels = serviceLevels;
        }
    }
}
