/*
 * Builds the replacement fields that a PDF page uses to show a director's detailed workings. A
 * subclass supplies the client page, the illustration page and the currency symbol through the
 * constructor, and these stay fixed for the object's lifetime. GenerateBeforeTaxFields works out
 * the director's income tax across the basic, higher and additional bands, using rates and band
 * limits from the illustration page. It returns that tax through an out parameter and also as
 * placeholder fields. PersonalAllowance supplies the negative, tapered allowance that the band
 * calculation adds to income.
 */
using System.Collections.Generic;
using System.Linq;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using Lib.Common.Pages;
using Lib.Common.PDF;

namespace App.RP.Common.RemunerationCalculations.RPEngine1.DetailedWorkings
{
    abstract class BaseDetailed
    {
        /// <summary>
        /// Each subclass decides how many groups of fields to return and what goes in each group.
        /// </summary>
        public abstract ReplacementField[][] GenerateFields();

        protected Color TintColor
        {
            get
            {
                // A new Color instance is built on every read.
                return  new Color(80, 129, 63, 1);
            }
        }

        protected ClientPage ClientPage { get; private set; }
        protected IllustrationPage Page { get; private set; }
        protected string CurrencySymbol { get; private set; }


   

        protected BaseDetailed(ClientPage clientPage, IllustrationPage page, string currencySymbol)
        {
            ClientPage = clientPage;
            Page = page;
            CurrencySymbol = currencySymbol;
        }

        /// <summary>
        /// Computes income tax on salary plus other taxable income. First it adds the negative
        /// allowance, then it slices the result into bands. The basic slice is capped at
        /// ITHighBand, and the higher slice is capped at the width ITAddBand minus ITHighBand. The
        /// additional slice is whatever exceeds ITAddBand. Example with ITHighBand 30000 and
        /// ITAddBand 150000: taxable income of 40000 gives a basic slice of 30000, a higher slice
        /// of 10000 and no additional slice.
        /// </summary>
        protected List<ReplacementField> GenerateBeforeTaxFields(Director director, out double totalTaxable)
        {
            var gti1 = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
            var personalAllowance = PersonalAllowance(director);
            // The clamp stops an allowance larger than the income from producing negative taxable
            // income, and therefore negative tax.
            var gtiI1 = System.Math.Max(gti1 + personalAllowance,0);

            var rateBasic = Page.ITBasic;
            var rateHigher = Page.ITHigher;
            var rateAdditional = Page.ITAdd;

            var taxableBasicRate = System.Math.Min(gtiI1 , Page.ITHighBand);
            var taxableHigherRate = System.Math.Min(gtiI1 - taxableBasicRate, Page.ITAddBand - Page.ITHighBand);
            var taxableAdditionalRate = gtiI1 > Page.ITAddBand ? gtiI1 - Page.ITAddBand : 0;

            var taxBasicRate = rateBasic*taxableBasicRate;
            var taxHigherRate = rateHigher*taxableHigherRate;
            var taxAdditionalRate = rateAdditional*taxableAdditionalRate;

            var totalTax = taxBasicRate + taxHigherRate + taxAdditionalRate;
            // The out value holds the total tax, not the taxable amount.
            totalTaxable = totalTax;

            // Each placeholder token maps to a formatted value, and Format shows zero amounts as a
            // dash.
            return
                new[]
                {
                    new ReplacementField("<BusinessName>", false,
                        new ParaReplacementFieldSection("", ClientPage.Name)),
                    new ReplacementField("<DirectorName>", false,
                        new ParaReplacementFieldSection("", director.Name)),
                    new ReplacementField("<currency>", false, new ParaReplacementFieldSection("", CurrencySymbol)),
                    new ReplacementField("<Salary>", false,
                        new ParaReplacementFieldSection("", Format(director.SalaryAlreadyPaid))),
                    new ReplacementField("<OtherIn>", false,
                        new ParaReplacementFieldSection("", Format(director.OtherTaxableIncome))),
                    new ReplacementField("<FormulasD45>", false,
                        new ParaReplacementFieldSection("", Format(personalAllowance))),
                    new ReplacementField("<FormulasD46>", false,
                        new ParaReplacementFieldSection("", Format(gtiI1))),
                    new ReplacementField("<FormulasC48>", false,
                        new ParaReplacementFieldSection("", Format(taxableBasicRate))),
                    new ReplacementField("<FormulasC49>", false,
                        new ParaReplacementFieldSection("", Format(taxableHigherRate))),
                    new ReplacementField("<FormulasC50>", false,
                        new ParaReplacementFieldSection("", Format(taxableAdditionalRate))),
                    new ReplacementField("<FormulasD48>", false,
                        new ParaReplacementFieldSection("", Format(taxBasicRate))),
                    new ReplacementField("<FormulasD49>", false,
                        new ParaReplacementFieldSection("", Format(taxHigherRate))),
                    new ReplacementField("<FormulasD50>", false,
                        new ParaReplacementFieldSection("", Format(taxAdditionalRate))),
                    new ReplacementField("<FormulasD52>", false,
                        new ParaReplacementFieldSection("", Format(totalTax))),
                }.ToList();
        }

        protected string Format(double price)
        {
            // Only an exact zero becomes "-"; every other value, including tiny fractions, goes to
            // Helpers.Format.
            if (price == 0) return "-";
            return Helpers.Format(price);
        }


        protected string FormatPercent(double value)
        {
            // The standard "P" format multiplies by 100 and adds the culture's percent sign with
            // two decimals, so 0.2 gives roughly "20.00 %".
            return value.ToString("P");
        }

        /// <summary>
        /// The result is always zero or negative, so callers add it to income. Above AllAdd the
        /// allowance shrinks by half of the excess and never goes below zero. Example with ITPA
        /// 10000 and AllAdd 100000: income of 110000 gives -5000, and income of 130000 gives 0.
        /// </summary>
        public double PersonalAllowance(Director director)
        {
            var gti1 = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
            if (gti1 < Page.AllAdd)
                return -Page.ITPA;
            else
                return -(Page.ITPA - System.Math.Min((gti1 - Page.AllAdd)/2, Page.ITPA));
        }
    }
}
