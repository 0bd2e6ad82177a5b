/*
 * Holds one labelled summary line with four whole-number figures: an optional default value, and
 * salary, dividend and your-route values. Both constructors pass true as the base's second flag.
 * The shorter one always passes false for bold, and the longer one passes its bold argument
 * through.
 */
using Lib.Common.OptionsTool;

namespace App.ITP.Common.Rows
{
    public class SummaryIntRow : LabelRow
    {
        /// <summary>
        /// Nullable, unlike the other three, so a row can carry no default figure.
        /// </summary>
        public int? DefaultValue { get; internal set; }

        public int SalaryValue { get; internal set; }

        public int DividendValue { get; internal set; }

        public int YourRouteValue { get; internal set; }

        internal SummaryIntRow(string label, int? defaultValue, int salaryValue, int dividendRoute, int yourRouteValue)
            : base(label, true, false)
        {
            DefaultValue = defaultValue;
            SalaryValue = salaryValue;
            DividendValue = dividendRoute;
            YourRouteValue = yourRouteValue;
        }

        internal SummaryIntRow(string label, bool bold, int? defaultValue, int salaryValue, int dividendRoute, int yourRouteValue)
            : base(label, true, bold)
        {
            DefaultValue = defaultValue;
            SalaryValue = salaryValue;
            DividendValue = dividendRoute;
            YourRouteValue = yourRouteValue;
        }
    }
}
