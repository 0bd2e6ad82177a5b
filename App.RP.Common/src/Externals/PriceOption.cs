/*
 * Describes one pricing choice for display: its texts, the tax saved, the investment amount and
 * whether it is chosen. Only this assembly sets these values.
 */
namespace App.RP.Common.Externals
{
    public class PriceOption
    {
        public string Title { get; internal set; }
        public string Description { get; internal set; }
        public string ButtonTitle { get; internal set; }
        public double AmountOfTaxSaved { get; internal set; }
        public double AmountInvestment { get; internal set; }
        public bool Selected { get; internal set; }
    }
}
