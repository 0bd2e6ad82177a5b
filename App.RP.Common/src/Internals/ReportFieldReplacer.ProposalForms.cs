/*
 * Builds the placeholder fields that fill the proposal's payment forms and its optional-extras and
 * total-price sections. Each method pairs a tag with a paragraph, image or table section, and the
 * caller receives either a flat array for a whole form or a single field. The extras table and the
 * total price read the same category array, so an item ticked in the table is also counted in the
 * total. Both payment forms get their signature from SignatureField.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AF.Common;
using Lib.Common.Pages;
using Lib.Common.PDF;

namespace App.RP.Common.Internals
{
    /// <summary>
    /// The payment forms that go with the proposal, and the optional extras and total price fields
    /// of the proposal itself.
    /// </summary>
    internal partial class ReportFieldReplacer
    {
        /// <summary>
        /// The direct debit form: the client's bank details as given, today's date and the
        /// signature (an empty text when there is none).
        /// </summary>
        public static ReplacementField[] ProposalDirectDebitReplacementFields(string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature)
        {
            // The date uses the current culture's short date pattern, so the same day can print
            // differently on devices with different settings.
            return new[]
            {
                new ReplacementField("<BankAccountName>", false, new ParaReplacementFieldSection("", bankAccountName)),
                new ReplacementField("<accnumber>", false, new ParaReplacementFieldSection("", bankAccountNumber)),
                new ReplacementField("<sortco>", false, new ParaReplacementFieldSection("", bankSortCode)),
                new ReplacementField("<BankNameAddress>", false, new ParaReplacementFieldSection("", bankAddress)),
                new ReplacementField("<Date>", false, new ParaReplacementFieldSection("", DateTime.Now.ToShortDateString())),
                SignatureField(signature)
            };
        }

        /// <summary>
        /// The standing order form: the client's bank details beside the accountant's from the
        /// company settings, and the total price, rounded to whole units, in figures and in words.
        /// </summary>
        public static ReplacementField[] ProposalStandingOrderReplacementFields(IApplicationInterface aI, CompanySettingsPage companySettings, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature, double totalPrice, string currencySymbol)
        {
            // Rounding away from zero turns 1234.5 into 1235, where the default banker's rounding
            // would give 1234. The figures and the words both use this one integer, so they always
            // agree.
            int total = (int)Math.Round(totalPrice, MidpointRounding.AwayFromZero);
            // The start date is always today, and the pay day and pay months are always the text
            // "1".
            return new[]
            {
                new ReplacementField("<banknameaddress>", false, new ParaReplacementFieldSection("", bankAddress)),
                new ReplacementField("<accountantbanknameaddress>", false, new ParaReplacementFieldSection("", companySettings.BankAddress)),
                new ReplacementField("<divisionname>", false, new ParaReplacementFieldSection("", aI.UserDivisionName)),
                new ReplacementField("<accountantbankaccountnumber>", false, new ParaReplacementFieldSection("", companySettings.BankAccountNumber)),
                new ReplacementField("<accountantbanksortcode>", false, new ParaReplacementFieldSection("", companySettings.BankSortCode)),
                new ReplacementField("<bankaccountname>", false, new ParaReplacementFieldSection("", bankAccountName)),
                new ReplacementField("<accnumber>", false, new ParaReplacementFieldSection("", bankAccountNumber)),
                new ReplacementField("<sortco>", false, new ParaReplacementFieldSection("", bankSortCode)),
                SignatureField(signature),
                new ReplacementField("<Date>", false, new ParaReplacementFieldSection("", DateTime.Now.ToShortDateString())),
                new ReplacementField("<MonthlyTotal>", false, new ParaReplacementFieldSection("", FormatCurrency(total, currencySymbol))),
                new ReplacementField("<MonthlyTotalWorded>", false, new ParaReplacementFieldSection("", NumberToWords(total))),
                new ReplacementField("<startdate>", false, new ParaReplacementFieldSection("", DateTime.Now.ToShortDateString())),
                new ReplacementField("<payday>", false, new ParaReplacementFieldSection("", "1")),
                new ReplacementField("<PayMonths>", false, new ParaReplacementFieldSection("", "1"))
            };
        }

        /// <summary>
        /// A three-column table of the optional extras in display order: each category's title in
        /// bold, then one row per item with a tick when selected and its price.
        /// </summary>
        public static ReplacementField CreateOptionalExtralField(OptionsExtraCategory[] categories, string currencySymbol)
        {
            // Rows are gathered first because the table section needs its row count when it is
            // built.
            var rows = new List<TableReplacementFieldSectionCell[]>();
            // Null categories give a table with no rows, but the field is still returned.
            if (categories != null)
            {
                // OrderBy is stable, so categories with the same Order keep their order in the
                // array.
                foreach (var category in categories.OrderBy(c => c.Order))
                {
                    // The header row is padded with two blank cells so that every row has the
                    // three cells the copy loop reads.
                    rows.Add(new[]
                    {
                        new TableReplacementFieldSectionCell(category.Title, true, TableReplacementFieldSectionCell.CellAlignment.Left),
                        new TableReplacementFieldSectionCell("", false, TableReplacementFieldSectionCell.CellAlignment.Left),
                        new TableReplacementFieldSectionCell("", false, TableReplacementFieldSectionCell.CellAlignment.Left)
                    });
                    // A category whose Items is null still gets its header row, just with no item
                    // rows under it.
                    foreach (var item in (category.Items ?? new OptionsExtraItem[0]).OrderBy(i => i.Order))
                    {
                        // The tick cell is empty for an unselected item, but its price is shown
                        // either way.
                        rows.Add(new[]
                        {
                            new TableReplacementFieldSectionCell(item.Title, false, TableReplacementFieldSectionCell.CellAlignment.Left),
                            new TableReplacementFieldSectionCell(item.Selected ? "√" : "", false, TableReplacementFieldSectionCell.CellAlignment.Center),
                            new TableReplacementFieldSectionCell(FormatCurrency(item.Price, currencySymbol), false, TableReplacementFieldSectionCell.CellAlignment.Right)
                        });
                    }
                }
            }

            // The table has three columns: the title, the tick and the price.
            var table = new TableReplacementFieldSection(rows.Count, 3);
            for (int row = 0; row < rows.Count; row++)
            {
                for (int column = 0; column < 3; column++)
                {
                    // Row lists are copied cell by cell into the table's two-dimensional indexer.
                    table[row, column] = rows[row][column];
                }
            }
            return new ReplacementField("<OptionalExtras>", false, table);
        }

        /// <summary>
        /// The price of the chosen service plus every selected optional extra.
        /// </summary>
        public static ReplacementField CreateTotalPriceField(OptionsExtraCategory[] categories, double totalInvestment, string currencySymbol)
        {
            // For example, an investment of 1000 with selected extras of 150 and 50 and an
            // unselected one of 75 gives 1200.
            var total = totalInvestment;
            if (categories != null)
            {
                // Categories with null Items are skipped and unselected items add nothing. The sum
                // is not rounded here, unlike the standing order total.
                total += categories.Where(c => c.Items != null).SelectMany(c => c.Items).Where(i => i.Selected).Sum(i => i.Price);
            }
            return new ReplacementField("<TotalPrice>", false, new ParaReplacementFieldSection("", FormatCurrency(total, currencySymbol)));
        }

        private static ReplacementField SignatureField(IImage signature)
        {
            // A signature image replaces the tag with the picture.
            if (signature != null)
                return new ReplacementField("<signature>", false, new ImageReplacementFieldSection(signature));
            // With no signature, the field is still supplied, holding an empty text.
            return new ReplacementField("<signature>", false, new ParaReplacementFieldSection("", ""));
        }
    }
}
