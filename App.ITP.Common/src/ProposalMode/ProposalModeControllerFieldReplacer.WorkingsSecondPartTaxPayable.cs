/*
 * Builds the template replacement fields for the second part of the tax workings. There are three
 * sets: a partner's other income without dividends, the same for that partner's spouse, and the
 * spouse's income with dividends, ending in the spouse's difference between the two totals. Each
 * method walks an ITaxCalculator chain, allowance, taxable income, band portions and band taxes,
 * where later steps take earlier results as arguments, so the step order matters. Out values pass
 * income and totals between methods: the spouse Excluding method supplies otherIncomeSp and
 * totalTaxPayableSp to the Including method. Shared helpers format amounts as text, spell numbers
 * in words and lay cells out as tables.
 */
using AF.Common;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;
using Lib.Common.PDF;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.ITP.Common.ProposalMode
{
    internal static partial class ProposalModeControllerFieldReplacer
    {
        #region Workings Second Part - Tax Payable Excluding

        /// <summary>
        /// Partner working without dividends. The otherIncome and totalPersonalIncome out values
        /// both equal selectedPartner.OIncome, and totalTaxPayable is the combined band tax. When
        /// showPartnerName is false, &lt;PartnerName&gt; is filled with an empty string.
        /// </summary>
        private static ReplacementField[] GetWorkingsSecondPartTaxPayableExcludingReplacementFields(Lib.Common.Externals.HMRCYear hmrc, Lib.Common.Pages.CountryInfoPage countryInfoPage, ITaxCalculator calculator, InternalPartner selectedPartner, bool showPartnerName, out int otherIncome, out int totalPersonalIncome, out int totalTaxPayable)
        {
            List<ReplacementField> list = new List<ReplacementField>();

            // CurrencySymbol

            list.Add(new ReplacementField("<CurrencySymbol>", false, new ParaReplacementFieldSection("", countryInfoPage.CurrencySymbol)));

            // PartnerName

            string partnerName = (showPartnerName ? selectedPartner.Name : "");

            list.Add(new ReplacementField("<PartnerName>", false, new ParaReplacementFieldSection("", partnerName)));

            // Other Income

            otherIncome = selectedPartner.OIncome;

            list.Add(new ReplacementField("<OtherIncome>", false, new ParaReplacementFieldSection("", otherIncome.FormatDoubleToCurrency(string.Empty))));

            // Total Personal Income

            totalPersonalIncome = selectedPartner.OIncome;

            // Personal Allowance

            var personalAllowance = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalPersonalIncome);

            list.Add(new ReplacementField("<PersonalAllowance>", false, new ParaReplacementFieldSection("", personalAllowance.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income

            var taxableIncome = (int)calculator.TaxableIncome(totalPersonalIncome, personalAllowance);

            list.Add(new ReplacementField("<TaxableIncome>", false, new ParaReplacementFieldSection("", taxableIncome.FormatDoubleToCurrency(string.Empty))));

            // ITBasic

            list.Add(new ReplacementField("<ITBasic>", false, new ParaReplacementFieldSection("", (hmrc.ITBasic * 100).ToString())));

            // Taxable Income at ITBasic

            var taxableAtITBasic = (int)calculator.TaxedAt20(taxableIncome, 0, hmrc.ITHighBand);

            list.Add(new ReplacementField("<TaxableAtITBasic>", false, new ParaReplacementFieldSection("", taxableAtITBasic.FormatDoubleToCurrency(string.Empty))));

            // Total Tax ITBasic

            var totalTaxITBasic = (int)calculator.TaxedAtTotal(taxableAtITBasic, hmrc.ITBasic);

            list.Add(new ReplacementField("<TaxedAtITBasic>", false, new ParaReplacementFieldSection("", totalTaxITBasic.FormatDoubleToCurrency(string.Empty))));

            // ITHigher

            list.Add(new ReplacementField("<ITHigher>", false, new ParaReplacementFieldSection("", (hmrc.ITHigher * 100).ToString())));

            // Taxable Income at ITHigher

            var taxableAtITHigher = (int)calculator.TaxedAt40(taxableIncome, 0, taxableAtITBasic, hmrc.ITHighBand, hmrc.ITAddBand);

            list.Add(new ReplacementField("<TaxableAtITHigher>", false, new ParaReplacementFieldSection("", taxableAtITHigher.FormatDoubleToCurrency(string.Empty))));

            // Total Tax ITHigher

            var totalTaxITHigher = (int)calculator.TaxedAtTotal(taxableAtITHigher, hmrc.ITHigher);

            list.Add(new ReplacementField("<TaxedAtITHigher>", false, new ParaReplacementFieldSection("", totalTaxITHigher.FormatDoubleToCurrency(string.Empty))));

            // ITAdd

            list.Add(new ReplacementField("<ITAdd>", false, new ParaReplacementFieldSection("", (hmrc.ITAdd * 100).ToString())));

            // Taxable Income at ITAdd

            var taxableAtITAdd = (int)calculator.TaxedAt45(taxableIncome, hmrc.ITAddBand);

            list.Add(new ReplacementField("<TaxableAtITAdd>", false, new ParaReplacementFieldSection("", taxableAtITAdd.FormatDoubleToCurrency(string.Empty))));

            // Total Tax ITAdd

            var totalTaxITAdd = (int)calculator.TaxedAtTotal(taxableAtITAdd, hmrc.ITAdd);

            list.Add(new ReplacementField("<TaxedAtITAdd>", false, new ParaReplacementFieldSection("", totalTaxITAdd.FormatDoubleToCurrency(string.Empty))));

            // Tax Payable Excluding

            totalTaxPayable = (int)calculator.TotalTaxPayable(new double[] { totalTaxITBasic, totalTaxITHigher, totalTaxITAdd });

            list.Add(new ReplacementField("<TaxPayableExcluding>", false, new ParaReplacementFieldSection("", totalTaxPayable.FormatDoubleToCurrency(string.Empty))));

            // Finish

            return list.ToArray();
        }

        #endregion

        #region Workings Second Part - Spouse - Tax Payable Excluding

        /// <summary>
        /// Same chain as the partner method but driven by SpIncome and written to Sp-suffixed tags;
        /// no currency tag is added here. Its otherIncomeSp and totalTaxPayable outputs are the
        /// inputs the Including method needs.
        /// </summary>
        private static ReplacementField[] GetWorkingsSecondPartSpouseTaxPayableExcludingReplacementFields(Lib.Common.Externals.HMRCYear hmrc, ITaxCalculator calculator, InternalPartner selectedPartner, bool showPartnerName, out int otherIncomeSp, out int totalTaxPayable)
        {
            List<ReplacementField> list = new List<ReplacementField>();

            // Spouse Partner Name

            string partnerName = (showPartnerName ? "Spouse of " + selectedPartner.Name : "");

            list.Add(new ReplacementField("<SpousePartnerName>", false, new ParaReplacementFieldSection("", partnerName)));

            // Other Income Sp

            otherIncomeSp = selectedPartner.SpIncome;

            list.Add(new ReplacementField("<OtherIncomeSp>", false, new ParaReplacementFieldSection("", otherIncomeSp.FormatDoubleToCurrency(string.Empty))));

            // Total Personal Income of Spouse

            int totalPersonalIncome = otherIncomeSp;

            // Personal Allowance of Spouse

            var personalAllowance = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalPersonalIncome);

            list.Add(new ReplacementField("<PersonalAllowanceSp>", false, new ParaReplacementFieldSection("", personalAllowance.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse

            var taxableIncome = (int)calculator.TaxableIncome(totalPersonalIncome, personalAllowance);

            list.Add(new ReplacementField("<TaxableIncomeSp>", false, new ParaReplacementFieldSection("", taxableIncome.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse at ITBasic

            var taxableAtITBasic = (int)calculator.TaxedAt20(taxableIncome, 0, hmrc.ITHighBand);

            list.Add(new ReplacementField("<TaxableAtITBasicSp>", false, new ParaReplacementFieldSection("", taxableAtITBasic.FormatDoubleToCurrency(string.Empty))));

            // Total Tax of Spouse at ITBasic

            var totalTaxITBasic = (int)calculator.TaxedAtTotal(taxableAtITBasic, hmrc.ITBasic);

            list.Add(new ReplacementField("<TaxedAtITBasicSp>", false, new ParaReplacementFieldSection("", totalTaxITBasic.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse at ITHigher

            var taxableAtITHigher = (int)calculator.TaxedAt40(taxableIncome, 0, taxableAtITBasic, hmrc.ITHighBand, hmrc.ITAddBand);

            list.Add(new ReplacementField("<TaxableAtITHigherSp>", false, new ParaReplacementFieldSection("", taxableAtITHigher.FormatDoubleToCurrency(string.Empty))));

            // Total Tax of Spouse at ITHigher

            var totalTaxITHigher = (int)calculator.TaxedAtTotal(taxableAtITHigher, hmrc.ITHigher);

            list.Add(new ReplacementField("<TaxedAtITHigherSp>", false, new ParaReplacementFieldSection("", totalTaxITHigher.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse at ITAdd

            var taxableAtITAdd = (int)calculator.TaxedAt45(taxableIncome, hmrc.ITAddBand);

            list.Add(new ReplacementField("<TaxableAtITAddSp>", false, new ParaReplacementFieldSection("", taxableAtITAdd.FormatDoubleToCurrency(string.Empty))));

            // Total Tax of Spouse at ITAdd

            var totalTaxITAdd = (int)calculator.TaxedAtTotal(taxableAtITAdd, hmrc.ITAdd);

            list.Add(new ReplacementField("<TaxedAtITAddSp>", false, new ParaReplacementFieldSection("", totalTaxITAdd.FormatDoubleToCurrency(string.Empty))));

            // Tax Payable Excluding

            totalTaxPayable = (int)calculator.TotalTaxPayable(new double[] { totalTaxITBasic, totalTaxITHigher, totalTaxITAdd });

            list.Add(new ReplacementField("<TaxPayableExcludingSp>", false, new ParaReplacementFieldSection("", totalTaxPayable.FormatDoubleToCurrency(string.Empty))));

            // Finish

            return list.ToArray();
        }

        #endregion

        #region Workings Second Part - Spouse - Tax Payable Including

        /// <summary>
        /// Builds the spouse workings that include dividends, and takes the excluding total given in
        /// totalTaxPayableSp off the including total. That argument comes from the Excluding
        /// method's out value, so the Excluding method must run first.
        /// </summary>
        private static ReplacementField[] GetWorkingsSecondPartSpouseTaxPayableIncludingReplacementFields(Lib.Common.Externals.HMRCYear hmrc, ITaxCalculator calculator, InternalPartner selectedPartner, int otherIncomeSp, int totalTaxPayableSp)
        {
            List<ReplacementField> list = new List<ReplacementField>();

            // Gross dividend of Spouse

            var grossDividend = (int)Math.Round(calculator.GrossDividendSpouse(selectedPartner.RIncome, selectedPartner.SpDiv, 0, hmrc.CTCredit, hmrc.DivAll), MidpointRounding.AwayFromZero);

            list.Add(new ReplacementField("<GrossDividendSp>", false, new ParaReplacementFieldSection("", grossDividend.FormatDoubleToCurrency(string.Empty))));

            // Total Personal Income of Spouse

            int totalPersonalIncome = grossDividend + otherIncomeSp;

            // Personal Allowance of Spouse

            var personalAllowance = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalPersonalIncome);

            list.Add(new ReplacementField("<PersonalAllowanceIncSp>", false, new ParaReplacementFieldSection("", personalAllowance.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse

            var taxableIncome = (int)calculator.TaxableIncome(totalPersonalIncome, personalAllowance);

            list.Add(new ReplacementField("<TaxableIncomeIncSp>", false, new ParaReplacementFieldSection("", taxableIncome.FormatDoubleToCurrency(string.Empty))));

            // Amount from Remaining Bands to BRDividend and ARDividend

            double remainingBasicRateBandSpouse = calculator.UnusedBasicRateBandsBeforeDiv(0, 0, otherIncomeSp, hmrc.ITHighBand, personalAllowance, hmrc.DivAll, grossDividend);
            // The unused basic and higher band amounts are rounded before being given to
            // DividendTaxedAt325. The call for BRDivs below passes the unrounded basic value
            // instead.
            var amountNotUsedFromBasicRateBandSpouse = (int)Math.Round(remainingBasicRateBandSpouse, MidpointRounding.AwayFromZero);

            double remainingHigherRateBandSpouse = calculator.UnusedHigherRateBandsBeforeDiv(0, 0, otherIncomeSp, hmrc.ITAddBand, personalAllowance, hmrc.DivAll, grossDividend);
            var amountNotUsedFromHigherRateBandSpouse = (int)Math.Round(remainingHigherRateBandSpouse, MidpointRounding.AwayFromZero);

            // Taxable Income of Spouse at ITBasic

            var taxableAtITBasic = (int)calculator.TaxedAt20Gross(grossDividend, taxableIncome, 0, totalPersonalIncome, hmrc.ITHighBand, hmrc.ITPA, hmrc.DivAll);

            list.Add(new ReplacementField("<TaxableAtITBasicIncSp>", false, new ParaReplacementFieldSection("", taxableAtITBasic.FormatDoubleToCurrency(string.Empty))));

            // Total Tax of Spouse at ITBasic

            var totalTaxITBasic = (int)calculator.TaxedAtTotal(taxableAtITBasic, hmrc.ITBasic);

            list.Add(new ReplacementField("<TaxedAtITBasicIncSp>", false, new ParaReplacementFieldSection("", totalTaxITBasic.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse at ITHigher

            var taxableAtITHigher = (int)calculator.TaxedAt40Gross(grossDividend, taxableIncome, taxableAtITBasic, hmrc.ITHighBand, hmrc.ITAddBand);

            list.Add(new ReplacementField("<TaxableAtITHigherIncSp>", false, new ParaReplacementFieldSection("", taxableAtITHigher.FormatDoubleToCurrency(string.Empty))));

            // Total Tax of Spouse at ITHigher

            var totalTaxITHigher = (int)calculator.TaxedAtTotal(taxableAtITHigher, hmrc.ITHigher);

            list.Add(new ReplacementField("<TaxedAtITHigherIncSp>", false, new ParaReplacementFieldSection("", totalTaxITHigher.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse at BRDivs

            double remainingBasicRateBand = calculator.UnusedBasicRateBandsBeforeDiv(0, 0, otherIncomeSp, hmrc.ITHighBand, personalAllowance, hmrc.DivAll, grossDividend);

            // The zero-rate dividend portion needs taxableAtITBasic, so it must follow the basic
            // step.
            var taxableAtBRDivs = (int)calculator.DividendTaxedAt0(grossDividend, taxableIncome, taxableAtITBasic, hmrc.ITHighBand, remainingBasicRateBand);

            list.Add(new ReplacementField("<TaxableAtBRDivsSp>", false, new ParaReplacementFieldSection("", taxableAtBRDivs.FormatDoubleToCurrency(string.Empty))));

            // Total Tax of Spouse at BRDivs

            var totalTaxBRDivs = (int)calculator.TaxedAtTotal(taxableAtBRDivs, hmrc.BRDivs);

            list.Add(new ReplacementField("<TaxedAtBRDivsSp>", false, new ParaReplacementFieldSection("", totalTaxBRDivs.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse at CTDivs

            var taxableAtCTDivs = (int)calculator.DividendTaxedAt325(grossDividend, amountNotUsedFromBasicRateBandSpouse, amountNotUsedFromHigherRateBandSpouse);

            list.Add(new ReplacementField("<TaxableAtCTDivsSp>", false, new ParaReplacementFieldSection("", taxableAtCTDivs.FormatDoubleToCurrency(string.Empty))));

            // Total Tax of Spouse at CTDivs

            var totalTaxCTDivs = (int)calculator.TaxedAtDividendTotal(taxableAtCTDivs, hmrc.CTCredit, hmrc.CTDivs);

            list.Add(new ReplacementField("<TaxedAtCTDivsSp>", false, new ParaReplacementFieldSection("", totalTaxCTDivs.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse at ITAdd

            var taxableAtITAdd = (int)calculator.TaxedAt45Gross(grossDividend, taxableIncome, taxableAtITBasic, taxableAtITHigher, hmrc.ITAddBand);

            list.Add(new ReplacementField("<TaxableAtITAddIncSp>", false, new ParaReplacementFieldSection("", taxableAtITAdd.FormatDoubleToCurrency(string.Empty))));

            // Total Tax of Spouse at ITAdd

            var totalTaxITAdd = (int)calculator.TaxedAtTotal(taxableAtITAdd, hmrc.ITAdd);

            list.Add(new ReplacementField("<TaxedAtITAddIncSp>", false, new ParaReplacementFieldSection("", totalTaxITAdd.FormatDoubleToCurrency(string.Empty))));

            // Taxable Income of Spouse at ARDivs

            var taxableAtARDivs = (int)calculator.DividendTaxedAt375(grossDividend, taxableIncome, taxableAtBRDivs, taxableAtCTDivs, hmrc.ITAddBand);

            list.Add(new ReplacementField("<TaxableAtARDivsSp>", false, new ParaReplacementFieldSection("", taxableAtARDivs.FormatDoubleToCurrency(string.Empty))));

            // Total Tax of Spouse at ARDivs

            var totalTaxARDivs = (int)calculator.TaxedAtDividendTotal(taxableAtARDivs, hmrc.CTCredit, hmrc.ARDivs);

            list.Add(new ReplacementField("<TaxedAtARDivsSp>", false, new ParaReplacementFieldSection("", totalTaxARDivs.FormatDoubleToCurrency(string.Empty))));

            // Total Tax Payable of Spouse Including Dividends

            var totalTaxPayableIncluding = (int)calculator.TotalTaxPayable(new double[] { totalTaxITBasic, totalTaxBRDivs, totalTaxITHigher, totalTaxITAdd, totalTaxCTDivs, totalTaxARDivs });

            list.Add(new ReplacementField("<TaxPayableIncludingSp>", false, new ParaReplacementFieldSection("", totalTaxPayableIncluding.FormatDoubleToCurrency(string.Empty))));

            // Total Tax Payable of Spouse: Including less Excluding Dividends

            var totalTaxPayableSpouse = (int)calculator.TaxPayableForBusinessIncome(totalTaxPayableSp, totalTaxPayableIncluding);

            list.Add(new ReplacementField("<TaxPayableTotalSp>", false, new ParaReplacementFieldSection("", totalTaxPayableSpouse.FormatDoubleToCurrency(string.Empty))));

            // Finish

            return list.ToArray();
        }

        #endregion



        #region Pagination Fields

        private static ReplacementField GetTradingEntityReplacementField(ITaxCalculator calculator, InternalPartner[] partners)
        {
            // The trading entity text comes from ITPUtils, using the calculator and the full
            // partner array, and fills a single tag.
            var tradingEntity = ITPUtils.GetTradingEntity(calculator, partners);

            return new ReplacementField("<TradingEntity>", false, new ParaReplacementFieldSection("", tradingEntity));
        }

        #endregion

        /// <summary>
        /// Double overload: thousands separators, two decimals and negatives in parentheses, so
        /// 1234.5 gives "1,234.50" and -1234.5 gives "(1,234.50)". An exact zero returns "-" before
        /// formatting, so the format's zero section is never reached. A non-empty symbol is
        /// prefixed with a space.
        /// </summary>
        private static string FormatDoubleToCurrency(this double value, string currencySymbol = "")
        {
            if (value == 0)
                return "-";

            if (string.IsNullOrEmpty(currencySymbol))
                return string.Format("{0:#,##0.00;(#,##0.00);0.00}", value);

            return currencySymbol + " " + string.Format("{0:#,##0.00;(#,##0.00);0.00}", value);
        }

        /// <summary>
        /// Int overload with no decimals: 1234567 gives "1,234,567", -1500 gives "(1,500)", and 20
        /// with "£" gives "£ 20". Int arguments, as used throughout this file, bind here as the
        /// exact match.
        /// </summary>
        public static string FormatDoubleToCurrency(this int value, string currencySymbol = "")
        {
            if (value == 0)
                return "-";

            if (string.IsNullOrEmpty(currencySymbol))
                return string.Format("{0:#,##0;(#,##0);0}", value);

            return currencySymbol + " " + string.Format("{0:#,##0;(#,##0);0}", value);
        }

        // This function converts a number to text
        private static string NumberToWords(int number)
        {
            // Spells an int in words by peeling off millions, thousands and hundreds in turn. Each
            // count is spelled by a recursive call, and the remainder below 100 is then spelled
            // from the word maps.
            if (number == 0)
                return "zero";

            if (number < 0)
                return "minus " + NumberToWords(Math.Abs(number));

            string words = string.Empty;

            // Each scale divides out its count, recurses on it and keeps the remainder; 2500000,
            // for example, spells 2 as millions and leaves 500000 for the thousands step.
            if ((number / 1000000) > 0)
            {
                words += NumberToWords(number / 1000000) + " million ";
                number %= 1000000;
            }

            if ((number / 1000) > 0)
            {
                words += NumberToWords(number / 1000) + " thousand ";
                number %= 1000;
            }

            if ((number / 100) > 0)
            {
                words += NumberToWords(number / 100) + " hundred ";
                number %= 100;
            }

            if (number > 0)
            {
                // "and " is inserted only when larger parts were already written, so 115 becomes
                // "One hundred " + "and " + "fifteen", while 15 alone is just "fifteen".
                if (words != "")
                    words += "and ";

                string[] unitsMap = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
                string[] tensMap = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

                // Values below 20 index unitsMap directly; others use the tens word plus a
                // hyphenated unit, so 45 gives "forty-five" and 40 gives "forty".
                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += "-" + unitsMap[number % 10];
                }
            }

            // Upper-cases only the first character, so "forty-five" is returned as "Forty-five".
            return words.Length < 2 ? words : char.ToUpper(words[0]) + words.Substring(1);
        }

        private static TableReplacementFieldSection CreateTableFromCells(List<TableCell> tableCells, int columns)
        {
            var tableSection = new TableReplacementFieldSection(0, 0);

            // A real table is built only when there are cells, columns is not more than the cell
            // count, and the count divides evenly by columns; otherwise a 0x0 table is returned.
            // Six cells in 3 columns give 2 rows, while 5 cells give 5/3 with a fraction, so the
            // table stays empty. Zero columns make the quotient infinite and the remainder NaN,
            // which also leaves it empty.
            if (tableCells.Count > 0 && columns <= tableCells.Count && tableCells.Count / (double)columns % 1 == 0)
            {
                tableSection = new TableReplacementFieldSection(tableCells.Count / columns, columns);

                int row = 0;
                int column = 0;

                // Fills row by row: the column index advances until the last column, then wraps to
                // 0 and the row index goes up. With 3 columns, cells 0 to 2 fill row 0 and cells 3
                // to 5 fill row 1.
                foreach (var tableCell in tableCells)
                {
                    tableSection[row, column] = new TableReplacementFieldSectionCell(tableCell.Text, tableCell.Bold, tableCell.Alignment);

                    if (column < (columns - 1))
                        column++;
                    else
                    {
                        column = 0;
                        row++;
                    }
                }
            }


            return tableSection;
        }

        private class TableCell
        {
            /// <summary>
            /// Immutable description of one cell; Bold defaults to false and Alignment to the
            /// enum's default value.
            /// </summary>
            public TableCell(string text, bool bold = false, TableReplacementFieldSectionCell.CellAlignment alignment = default(TableReplacementFieldSectionCell.CellAlignment))
            {
                Text = text;
                Bold = bold;
                Alignment = alignment;
            }

            public string Text { get; private set; }
            public bool Bold { get; private set; }
            public TableReplacementFieldSectionCell.CellAlignment Alignment { get; private set; }
        }
    }
}
