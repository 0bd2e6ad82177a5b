/*
 * Groups three routes, dividend, interest and hedge fund, each an on/off flag with an amount; the
 * constructor creates all three, so none starts null.
 */
namespace App.RP.Common.Externals
{
    public class CustomRouteEntry
    {
        public CustomRouteEntry()
        {
            DividendRoute = new NumberBooleanItem();
            InterestRoute = new NumberBooleanItem();
            HedgeFundRoute = new NumberBooleanItem();
        }

        public NumberBooleanItem DividendRoute { get; set; }
        public NumberBooleanItem InterestRoute { get; set; }
        public NumberBooleanItem HedgeFundRoute { get; set; }
    }
}
