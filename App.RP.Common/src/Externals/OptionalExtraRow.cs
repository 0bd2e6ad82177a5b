/*
 * One priced line in a section of extras; Selected is internal, so only this assembly can see it
 * or set it.
 */
namespace App.RP.Common.Externals
{
    public class OptionalExtraRow
    {
        public string Title { get; set; }
        public double Price { get; set; }
        internal bool Selected { get; set; }
    }
}
