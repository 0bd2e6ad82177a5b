/*
 * Holds one calculation route's figures as labelled rows. The income rows run from turnover down
 * to retained profit, and the tax rows cover corporation tax, income tax and the national
 * insurance classes. The constructor sets only the titles, the hint and the row labels and flags.
 * Summary later reads each route's row values and internal totals to compare the routes side by
 * side.
 */
using System;
using App.ITP.Common.Internals;
using Lib.Common;
using Lib.Common.OptionsTool;


namespace App.ITP.Common.Externals
{
    /// <summary>
    /// External Reference 'Results' - Class for passing scope values between modules of calculations and results
    /// </summary>
    public class Result
    {
        public readonly string Title;
        public readonly string ButtonTitle;
        public readonly GenericLabelRow<int> TotalTax;
        public readonly GenericLabelRow<int> Turnover;
        public readonly GenericLabelRow<int> CostOfSales;
        public readonly GenericLabelRow<int> GrossProfit;
        public readonly GenericLabelRow<int> OverHeads;
        public readonly GenericLabelRow<int> DirectorsRemuneration;
        public readonly GenericLabelRow<int> EmployersNIC;
        public readonly GenericLabelRow<int> TaxableProfit;
        public readonly GenericLabelRow<int> Drawings;
        public readonly GenericLabelRow<int> Dividends;
        public readonly GenericLabelRow<int> RetainedProfit;
        public readonly LabelRow TaxLiabilites;
        public readonly GenericLabelRow<int> CorporationTax;
        public readonly GenericLabelRow<int> IncomeTax;
        public readonly LabelRow NIC;
        public readonly GenericLabelRow<int> ClassIEES;
        public readonly GenericLabelRow<int> ClassIERS;
        public readonly GenericLabelRow<int> ClassII;
        public readonly GenericLabelRow<int> ClassIV;
        /// <summary>
        /// Optional hint factory, null when none was given to the constructor; only code in this
        /// assembly can replace it.
        /// </summary>
        public Func<Hint> Hint { get; internal set; }

      //  Internal Project Calculations - For Class Usage Only
        internal int NetInPocket { get; set; }
        /// <summary>
        /// Whole-number totals kept outside the row set; Summary copies NetInPocket and
        /// LeftInCompany straight into its comparison rows without rounding.
        /// </summary>
        internal int LeftInCompany { get; set; }
        internal int Totals { get; set; }

      //  Internal Calculations - For Tax Calculator Usage Only
        internal double ClassINIC { get; set; }
        /// <summary>
        /// Together with ClassINIC, kept as a double; Summary rounds both half away from zero
        /// before casting, so 1234.5 becomes 1235 and -2.5 becomes -3.
        /// </summary>
        internal double ClassIIPlusClassIVNIC { get; set; }

      //  For new Additional User Requirements July 2016
        internal double DifferenceInTaxAsResultOfDividend { get; set; }
        /// <summary>
        /// Summary rounds this the same way for the salary, dividend and your-route columns, and
        /// leaves the default-route column null.
        /// </summary>
        internal double PotentialTaxSaving { get; set; }

        /// <summary>
        /// Internal, so only this assembly creates results; hint defaults to null.
        /// </summary>
        internal Result(string title, string buttonTitle, Func<Hint> hint = null)
        {
            Title                   = title;
            ButtonTitle             = buttonTitle;
            Hint                    = hint;
            Turnover                = new GenericLabelRow<int>("Turnover");
            CostOfSales             = new GenericLabelRow<int>("Cost of sales");
            // Subtotal rows (gross profit, taxable profit, retained profit) pass an explicit 0 and
            // two true flags, while plain rows pass only a label.
            GrossProfit             = new GenericLabelRow<int>("Gross profit", 0, true, true);
            OverHeads               = new GenericLabelRow<int>("Overheads");
            DirectorsRemuneration   = new GenericLabelRow<int>("Directors remuneration");
            EmployersNIC            = new GenericLabelRow<int>("Employers NIC");
            TaxableProfit           = new GenericLabelRow<int>("Taxable profit", 0, true, true);
            Drawings                = new GenericLabelRow<int>("Drawings");
            Dividends               = new GenericLabelRow<int>("Dividends (Net)");
            RetainedProfit          = new GenericLabelRow<int>("\"Retained\" profit", 0, true, true);
            // The tax liabilities and national insurance headings are plain LabelRow objects
            // rather than integer rows, and they take the same two true flags.
            TaxLiabilites           = new LabelRow("Tax liabilities", true, true);
            CorporationTax          = new GenericLabelRow<int>("Corporation tax");
            IncomeTax               = new GenericLabelRow<int>("Income tax");
            NIC                     = new LabelRow("National insurance", true, true);
            ClassIEES               = new GenericLabelRow<int>("Class I EES");
            ClassIERS               = new GenericLabelRow<int>("Class I ERS");
            ClassII                 = new GenericLabelRow<int>("Class II");
            ClassIV                 = new GenericLabelRow<int>("Class IV");
            // Summary reads this row's Value, along with CorporationTax and IncomeTax, when it
            // compares routes.
            TotalTax                = new GenericLabelRow<int>("Total tax");
        }

    }
}
