/*
 * Bundles a custom result: bonus amount, route entries, a list of scenario strings and the
 * computed Solution, all set only within this assembly.
 */
using System.Collections.Generic;

namespace App.RP.Common.Externals
{
    public class CustomSolution
    {
        public double BonusRoute { get; internal set; }
        public CustomRouteEntry CustomRouteEntry { get; internal set; }
        public IList<string> Scenarios { get; internal set; }
        public Solution Solution { get; internal set; }
    }
}
