/*
 * Builds a four-column comparison of the default, salary, dividend and your-route results. The
 * internal constructor takes one Result per route and copies or rounds each route's tax, national
 * insurance and take-home figures into SummaryIntRow rows, always in that column order. It also
 * stores the taxable profit and required income it was given. Rows lists the heading and value
 * rows in display order. ShowIllegalDividend flags when your route leaves the company with a
 * negative balance.
 */
using App.ITP.Common.Internals;
using App.ITP.Common.Rows;
using System;
using Lib.Common.OptionsTool;

namespace App.ITP.Common.Externals
{
    /// <summary>
    /// External Reference 'Summary' - Class for passing scope values between modules of calculations and results
    /// </summary>
    public class Summary
    {
        /// <summary>
        /// Button titles of the four routes, in the same order as each row's columns.
        /// </summary>
        public readonly string[]            Titles;
        public readonly GenericLabelRow<string> Tax;
        public readonly SummaryIntRow       CorporationTax;
        public readonly SummaryIntRow       IncomeTax;
        public readonly GenericLabelRow<string> NIC;
        public readonly SummaryIntRow       ClassINIC;
        public readonly SummaryIntRow       ClassIIPlusIVNIC;
        public readonly SummaryIntRow       TotalTax;
        public readonly SummaryIntRow       NetInPocket;
        public readonly SummaryIntRow       LeftInCompany;
        public readonly SummaryIntRow       PotentialTaxSaved;
        public readonly int                 TaxableProfit;
        public readonly int                 RequiredIncome;
        /// <summary>
        /// Gate set at construction; while it is false, ShowIllegalDividend stays false whatever
        /// the figures are.
        /// </summary>
        private readonly bool               _canShowIllegalDividend;

        public bool ShowIllegalDividend
        {
            // True only when the gate is on and your route's left-in-company value is below zero;
            // -500 shows the warning, while 0 does not.
            get { return _canShowIllegalDividend && LeftInCompany.YourRouteValue < 0; }
        }

        /// <summary>
        /// A fresh array is built on each access, in display order, with the Tax and NIC headings
        /// placed before the rows they group.
        /// </summary>
        public LabelRow[] Rows
        {
            get
            {
                return new LabelRow[]
                {
                    Tax,
                    CorporationTax,
                    IncomeTax,
                    NIC,
                    ClassINIC,
                    ClassIIPlusIVNIC,
                    TotalTax,
                    NetInPocket,
                    LeftInCompany,
                    PotentialTaxSaved
                };
            }
        }


        /// <summary>
        /// All four Result arguments must be non-null, because each one is dereferenced straight
        /// away.
        /// </summary>
        internal Summary(string currencySymbol, int taxableProfit, int requiredIncome, Result defaultRoute, Result salaryRoute, Result dividendRoute, Result yourRoute, bool canShowIllegalDividend)
        {
            Titles                  = new []{defaultRoute.ButtonTitle, salaryRoute.ButtonTitle, dividendRoute.ButtonTitle, yourRoute.ButtonTitle};
            // Heading rows take the currency symbol rather than a number.
            Tax                     = new GenericLabelRow<string>("Tax", currencySymbol);
            CorporationTax          = new SummaryIntRow("Corporation tax", defaultRoute.CorporationTax.Value, salaryRoute.CorporationTax.Value, dividendRoute.CorporationTax.Value, yourRoute.CorporationTax.Value);
            IncomeTax               = new SummaryIntRow("Income tax",      defaultRoute.IncomeTax.Value,      salaryRoute.IncomeTax.Value,      dividendRoute.IncomeTax.Value,      yourRoute.IncomeTax.Value);
            NIC                     = new GenericLabelRow<string>("National insurance", currencySymbol);
            // The national insurance doubles are rounded half away from zero before the int cast,
            // so 2.5 gives 3 where banker's rounding would give 2.
            ClassINIC               = new SummaryIntRow("Class I EES + ERS", (int)Math.Round(defaultRoute.ClassINIC, MidpointRounding.AwayFromZero), (int)Math.Round(salaryRoute.ClassINIC, MidpointRounding.AwayFromZero), (int)Math.Round(dividendRoute.ClassINIC, MidpointRounding.AwayFromZero), (int)Math.Round(yourRoute.ClassINIC, MidpointRounding.AwayFromZero));
            ClassIIPlusIVNIC        = new SummaryIntRow("Class II + IV", (int)Math.Round(defaultRoute.ClassIIPlusClassIVNIC, MidpointRounding.AwayFromZero), (int)Math.Round(salaryRoute.ClassIIPlusClassIVNIC, MidpointRounding.AwayFromZero), (int)Math.Round(dividendRoute.ClassIIPlusClassIVNIC, MidpointRounding.AwayFromZero), (int)Math.Round(yourRoute.ClassIIPlusClassIVNIC, MidpointRounding.AwayFromZero));
            // Total tax and potential tax saved pass an extra true flag, which the other value
            // rows do not.
            TotalTax                = new SummaryIntRow("Total tax", true, defaultRoute.TotalTax.Value, salaryRoute.TotalTax.Value, dividendRoute.TotalTax.Value, yourRoute.TotalTax.Value);
            NetInPocket             = new SummaryIntRow("Net in pocket", defaultRoute.NetInPocket, salaryRoute.NetInPocket, dividendRoute.NetInPocket, yourRoute.NetInPocket);
            LeftInCompany           = new SummaryIntRow("Left in company", defaultRoute.LeftInCompany, salaryRoute.LeftInCompany, dividendRoute.LeftInCompany, yourRoute.LeftInCompany);
            // The default-route column is null via default(int?); the other three columns are
            // rounded the same way as the national insurance rows.
            PotentialTaxSaved       = new SummaryIntRow("Potential Tax Saved", true, default(int?), (int)Math.Round(salaryRoute.PotentialTaxSaving, MidpointRounding.AwayFromZero), (int)Math.Round(dividendRoute.PotentialTaxSaving, MidpointRounding.AwayFromZero), (int)Math.Round(yourRoute.PotentialTaxSaving, MidpointRounding.AwayFromZero));
            TaxableProfit           = taxableProfit;
            RequiredIncome          = requiredIncome;
            _canShowIllegalDividend = canShowIllegalDividend;
        }
    }
}
