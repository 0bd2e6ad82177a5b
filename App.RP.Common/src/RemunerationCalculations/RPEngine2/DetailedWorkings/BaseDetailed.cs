/*
 * Provides the shared pieces of the detailed-working pages. It keeps the client page, illustration
 * page and currency symbol given at construction. GenerateBeforeTaxFields turns a director's
 * income-tax figures into a list of placeholder-to-text replacements. It adds salary to other
 * taxable income, lowers the total by the tapered allowance from PersonalAllowance, splits the
 * result across the basic, higher and additional bands read from Page, and prints each figure
 * through Format. Subclasses supply their own field groups through GenerateFields.
 */
using App.RP.Common.Externals;
using Lib.Common.Pages;
using System.Collections.Generic;
using App.RP.Common.Pages;
using System.Linq;
using Lib.Common.PDF;
using System;

namespace App.RP.Common.RemunerationCalculations.RPEngine2.DetailedWorkings
{
    /// <summary>
    /// Base for detailed working
    /// </summary>
    abstract class BaseDetailed
    {
        /// <summary>
        /// Builds a new Color on every read instead of keeping one instance.
        /// </summary>
        protected Color TintColor => new Color(80, 129, 63, 1);
        protected ClientPage ClientPage { get; private set; }
        protected IllustrationPage Page { get; private set; }
        protected string CurrencySymbol { get; private set; }
        protected BaseDetailed(ClientPage clientPage, IllustrationPage page, string currencySymbol)
        {
            ClientPage = clientPage;
            Page = page;
            CurrencySymbol = currencySymbol;
        }

        public abstract ReplacementField[][] GenerateFields();

        /// <summary>
        /// totalTaxable receives the tax summed over all three bands, not the taxable amount.
        /// </summary>
        protected List<ReplacementField> GenerateBeforeTaxFields(Director director, out double totalTaxable)
        {
            var buff = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
            var personalAllowance = PersonalAllowance(director);
            // personalAllowance is zero or negative, so adding it lowers income; a result below
            // zero is clamped to 0.
            var taxable = Math.Max(buff + personalAllowance, 0);

            var rateBasic = Page.ITBasic;
            var rateHigher = Page.ITHigher;
            var rateAdditional = Page.ITAdd;

            // The band limits are cumulative thresholds. For taxable 60000 with ITHighBand 50000
            // and ITAddBand 150000, basic gets 50000, higher gets min(10000, 100000) = 10000, and
            // additional gets 0.
            var taxablePortionBasic = Math.Min(taxable, Page.ITHighBand);
            var taxablePortionHigher = Math.Min((taxable - taxablePortionBasic), (Page.ITAddBand - Page.ITHighBand));
            var taxablePortionAdditional = taxable > Page.ITAddBand ? taxable - Page.ITAddBand : 0;

            var taxDueBasic = rateBasic * taxablePortionBasic;
            var taxDueHigher = rateHigher * taxablePortionHigher;
            var taxDueAdditional = rateAdditional * taxablePortionAdditional;
            var totalTax = taxDueBasic + taxDueHigher + taxDueAdditional;
            totalTaxable = totalTax;
            return new ReplacementField[]
            {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", ClientPage.Name)),
                new ReplacementField("<DirectorName>", false, new ParaReplacementFieldSection("", director.Name)),
                new ReplacementField("<currency>", false, new ParaReplacementFieldSection("", CurrencySymbol)),
                new ReplacementField("<Salary>", false, new ParaReplacementFieldSection("", Format(director.SalaryAlreadyPaid))),
                new ReplacementField("<OtherIn>", false, new ParaReplacementFieldSection("", Format(director.OtherTaxableIncome))),
                new ReplacementField("<FormulasD45>", false, new ParaReplacementFieldSection("", Format(personalAllowance))),
                new ReplacementField("<FormulasD46>", false, new ParaReplacementFieldSection("", Format(taxable))),
                new ReplacementField("<FormulasC48>", false, new ParaReplacementFieldSection("", Format(taxablePortionBasic))),
                new ReplacementField("<FormulasC49>", false, new ParaReplacementFieldSection("", Format(taxablePortionHigher))),
                new ReplacementField("<FormulasC50>", false, new ParaReplacementFieldSection("", Format(taxablePortionAdditional))),
                new ReplacementField("<FormulasD48>", false, new ParaReplacementFieldSection("", Format(taxDueBasic))),
                new ReplacementField("<FormulasD49>", false, new ParaReplacementFieldSection("", Format(taxDueHigher))),
                new ReplacementField("<FormulasD50>", false, new ParaReplacementFieldSection("", Format(taxDueAdditional))),
                new ReplacementField("<FormulasD52>", false, new ParaReplacementFieldSection("", Format(totalTax))),
            }.ToList();
        }
        protected string Format(double price)
        {
            // A zero amount is shown as a dash rather than as a formatted zero.
            if (price == 0) return "-";
            else return Helpers.Format(price);
        }

        protected string FormatPercent(double value)
        {
            // Expects a fraction: 0.2 is shown as twenty percent in the current culture's percent
            // format.
            return value.ToString("P");
        }

        public double PersonalAllowance(Director director)
        {
            var buff = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
            // Returns the allowance as a negative number. Above AllAdd it loses one unit for every
            // two units of income until it reaches zero. With ITPA 10000 and AllAdd 100000, income
            // 110000 gives -(10000 - 5000) = -5000, and income of 120000 or more gives 0.
            if (buff < Page.AllAdd) return -Page.ITPA;
            return -(Page.ITPA - Math.Min((buff - Page.AllAdd) / 2, Page.ITPA));
        }
    }
}
