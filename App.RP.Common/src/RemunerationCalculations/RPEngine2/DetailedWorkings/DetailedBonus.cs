/*
 * Builds the text and table fields for a multi-page PDF that works through a bonus paid to
 * directors. The fields cover the company's corporation tax, each director's personal tax and a
 * summary. GenerateFields is the entry point and returns one field array per page. Slot 0 holds
 * the company-level profit and corporation tax workings from CreateMasterFields. Each director
 * then gets the next slot, from CreateDirectorFields, which hands back that director's extra
 * income tax, extra NIC and net receipt through out parameters. The last slot holds a summary
 * table that CreateSummaryFields builds from those collected values, so directors must be
 * processed before the summary is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.Pages;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using Lib.Common.PDF;
using Lib.Common;
using App.RP.Common.RemunerationCalculations.RPEngine2.YourSolutions;

namespace App.RP.Common.RemunerationCalculations.RPEngine2.DetailedWorkings
{
    /// <summary>
    /// Page-level values such as bands, rates and thresholds come from Page, while the bonus and
    /// NIC sums come from the shared formulas helper.
    /// </summary>
    internal class DetailedBonus : BaseDetailed
    {
        /// <summary>
        /// Built once from the same illustration page and shared by every master and director
        /// calculation below.
        /// </summary>
        private SolutionBonusFomulas _formulas;
        public DetailedBonus(ClientPage clientPage, IllustrationPage page, string currencySymbol)
            : base(clientPage, page, currencySymbol)
        {
            _formulas = new SolutionBonusFomulas(page);
        }

        public override ReplacementField[][] GenerateFields()
        {
            // Layout is one array per page: index 0 for the master page, 1 to Page.Directors for
            // the directors, and Page.Directors + 1 for the summary.
            ReplacementField[][] pdfFields = new ReplacementField[Page.Directors + 2][];
            ReplacementField[] masterFields = CreateMasterFields();
            int index = 0;
            // One row per director, filled in the loop and read back by position in
            // CreateSummaryFields.
            double[][] dirSummaries = new double[Page.Directors][];
            // Directors are numbered in array order, so this order must match the order
            // CreateSummaryFields walks; the loop also expects Page.DataEntry.Directors to hold
            // Page.Directors entries.
            foreach (Director director in Page.DataEntry.Directors)
            {
                double e54 = 0;
                double e56 = 0;
                double e58 = 0;
                ReplacementField[] fields = CreateDirectorFields(director, index, out e54, out e56, out e58);
                pdfFields[1 + index] = fields;
                // Position matters: 0 is the extra income tax, 1 the extra employee NIC and 2 the
                // net amount.
                dirSummaries[index] = new double[3] { e54, e56, e58 };
                index++;
            }
            ReplacementField[] summaryFields = CreateSummaryFields(dirSummaries);
            pdfFields[Page.Directors + 1] = summaryFields;

            // The master fields were computed before the loop and do not depend on any director,
            // so they can be placed last.
            pdfFields[0] = masterFields;
            return pdfFields;
        }

        private ReplacementField[] CreateMasterFields()
        {
            // Profit before the directors' salaries
            double f13e6 = _formulas.PBDS1();
            // less: Salaries already paid to all directors
            double f13e7 = -_formulas.LDS1();
            // less: Employer's NIC already paid on those salaries
            double f13e8 = -_formulas.LENW1();
            // sum part one
            double f13e9 = f13e6 + f13e7 + f13e8;
            // less: The bonus (for all directors)
            double f13e11 = -_formulas.LB2(-1);
            // less: Employer's NIC on the bonus
            double f13e12 = -_formulas.LEN2();
            // Profit left for corporation tax after the salaries, the bonus and the employer's NIC
            // on both are taken out. The LB2 argument -1 totals every director.
            double f13e13 = f13e9 + f13e11 + f13e12;

            // Working out CT
            double profitSmall = Math.Min(f13e13, Page.CTProfitSmall);
            // Example with CTProfitSmall 50,000, CTProfitBig 250,000 and profit 300,000: the small
            // slice is 50,000, this middle slice is min(250,000, 200,000) = 200,000, and the high
            // slice is 50,000.
            double profitMR = Math.Min(Math.Max(f13e13 - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);
            // Negative or zero profit leaves both upper slices at zero, but profitSmall keeps
            // the negative value, so the small-rate liability can come out negative.
            double profitHigh = Math.Max(f13e13 - Page.CTProfitBig, 0);
            // As long as CTProfitBig is at least CTProfitSmall, the three slices add back to
            // f13e13 in every case, including negative profit, so this total equals the profit
            // being taxed.
            double f13i10 = profitSmall + profitMR + profitHigh;

            double ctSmallrate = Page.CTSmall;
            double mrRate = Page.MRTaxRate;
            double ctFullRate = Page.CTFull;

            // Each slice is charged at its own rate, so only the profit inside a band pays that
            // band's rate.
            double smallLiability = profitSmall * ctSmallrate;
            double mrLiability = profitMR * mrRate;
            double highLiability = profitHigh * ctFullRate;
            // l15 is the total corporation tax; it is shown positive in L15 and negated as a
            // deduction in E15.
            double l15 = smallLiability + mrLiability + highLiability;
            // summary fields
            double f13e15 = -l15;
            // Profit left after corporation tax, which is the final line of the master page.
            double f13e16 = f13e13 + f13e15;

            // Each tag is swapped for its formatted value in the master page template; money goes
            // through Format and rates go through FormatPercent.
            return new ReplacementField[]
            {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", ClientPage.Name) ),
                new ReplacementField("<Formulas13E6>", false, new ParaReplacementFieldSection("", Format(f13e6)) ),
                new ReplacementField("<Formulas13E7>", false, new ParaReplacementFieldSection("", Format(f13e7)) ),
                new ReplacementField("<Formulas13E8>", false, new ParaReplacementFieldSection("", Format(f13e8)) ),
                new ReplacementField("<Formulas13E9>", false, new ParaReplacementFieldSection("", Format(f13e9)) ),
                new ReplacementField("<Formulas13E11>", false, new ParaReplacementFieldSection("", Format(f13e11)) ),
                new ReplacementField("<Formulas13E12>", false, new ParaReplacementFieldSection("", Format(f13e12)) ),
                new ReplacementField("<Formulas13E13>", false, new ParaReplacementFieldSection("", Format(f13e13)) ),
                new ReplacementField("<Formulas13E15>", false, new ParaReplacementFieldSection("", Format(f13e15)) ),
                new ReplacementField("<Formulas13E16>", false, new ParaReplacementFieldSection("", Format(f13e16)) ),
                new ReplacementField("<currency>", false, new ParaReplacementFieldSection("", CurrencySymbol) ),
                new ReplacementField("<Formulas13I6>", false, new ParaReplacementFieldSection("", Format(profitSmall)) ),
                new ReplacementField("<Formulas13I7>", false, new ParaReplacementFieldSection("", Format(profitMR)) ),
                new ReplacementField("<Formulas13I8>", false, new ParaReplacementFieldSection("", Format(profitHigh)) ),
                new ReplacementField("<Formulas13I10>", false, new ParaReplacementFieldSection("", Format(f13i10)) ),
                new ReplacementField("<Formulas13K6>", false, new ParaReplacementFieldSection("", FormatPercent(ctSmallrate)) ),
                new ReplacementField("<Formulas13K7>", false, new ParaReplacementFieldSection("", FormatPercent(mrRate)) ),
                new ReplacementField("<Formulas13K8>", false, new ParaReplacementFieldSection("", FormatPercent(ctFullRate)) ),
                new ReplacementField("<Formulas13L6>", false, new ParaReplacementFieldSection("", Format(smallLiability)) ),
                new ReplacementField("<Formulas13L7>", false, new ParaReplacementFieldSection("", Format(mrLiability)) ),
                new ReplacementField("<Formulas13L8>", false, new ParaReplacementFieldSection("", Format(highLiability)) ),
                new ReplacementField("<Formulas13L15>", false, new ParaReplacementFieldSection("", Format(l15)) ),
            };
        }

        /// <summary>
        /// Computes one director's income tax with the bonus and reports the part caused by the
        /// bonus. Extra tax, extra employee NIC and net bonus are returned through e54, e56 and e58
        /// so that GenerateFields can total them.
        /// </summary>
        private ReplacementField[] CreateDirectorFields(Director director, int index, out double e54, out double e56, out double e58)
        {
            // The income tax on salary and other income before the bonus
            double taxBeforeBonus = 0;
            // Must run before e54 is computed, since it supplies taxBeforeBonus.
            List<ReplacementField> before = GenerateBeforeTaxFields(director, out taxBeforeBonus);

            // The gross bonus
            double c11 = _formulas.GrossBonus(director, Page.Distribute);

            // c31
            double e31Income = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
            // Total income for the year with the bonus added; this drives both the allowance taper
            // and the bands.
            double e31 = e31Income + c11;

            // d59, ADA
            double c31 = e31;
            // The allowance is stored negative. Income at or above AllAdd loses half the excess,
            // capped at ITPA, so the allowance falls to zero. Example with ITPA 10,000, AllAdd
            // 100,000 and income 110,000: the reduction is 5,000, giving -5,000.
            double allowace = -(c31 < Page.AllAdd ? Page.ITPA : Page.ITPA - Math.Min(((c31 - Page.AllAdd) / 2), Page.ITPA));

            // d60
            double taxableIncome = Math.Max(c31 + allowace, 0);

            // c62, Basic rateband, BB
            double e62 = Math.Min(taxableIncome, Page.ITHighBand);
            // c63, Higher rate band
            double e63 = Math.Min(taxableIncome - e62, Page.ITAddBand - Page.ITHighBand);
            // c64, additional rate band;
            double e64 = taxableIncome > Page.ITAddBand ? taxableIncome - Page.ITAddBand : 0;

            // Rates line up with the three band slices above: the basic rate for e62, the higher
            // rate for e63 and the additional rate for e64.
            double basicRate = Page.ITBasic;
            double higherRate = Page.ITHigher;
            double additionalRate = Page.ITAdd;

            // Income tax comes in three bands at different rates
            // Basic rate band
            double e62Total = e62 * basicRate;
            // Higher rate band
            double e63Total = e63 * higherRate;
            // Additional rate band
            double e64Total = e64 * additionalRate;

            // Overall total income tax
            double d66 = e62Total + e63Total + e64Total;

            // Which leaves c54, Additional PDF of income tax

            double total = d66;
            // The tax already due on salary and other income before the bonus is taken off, so e54
            // is only the extra income tax the bonus causes.
            e54 = total - taxBeforeBonus;

            // Additional employees NIC
            e56 = _formulas.CalExtraEmployeeNIC(director);

            // Then: C58, Net amount person receives
            e58 = c11 - e54 - e56;
            // Only the first director's page carries the heading, so it appears once at the top of
            // the section.
            string sectionTitle = index == 0 ? "Personal tax liabilities on bonus" : "";
            // Tag names do not follow the variable names: e54 fills C29, e56 fills C22 and e58
            // fills C31.
            ReplacementField[] fields = new ReplacementField[]
            {
                new ReplacementField("<SectionTitle>", false, new ParaReplacementFieldSection("", sectionTitle) ),
                new ReplacementField("<FormulasC11>", false, new ParaReplacementFieldSection("", Format(c11)) ),
                new ReplacementField("<FormulasD59>", false, new ParaReplacementFieldSection("", Format(allowace)) ),
                new ReplacementField("<FormulasD60>", false, new ParaReplacementFieldSection("", Format(taxableIncome)) ),
                new ReplacementField("<FormulasC62>", false, new ParaReplacementFieldSection("", Format(e62)) ),
                new ReplacementField("<FormulasC63>", false, new ParaReplacementFieldSection("", Format(e63)) ),
                new ReplacementField("<FormulasC64>", false, new ParaReplacementFieldSection("", Format(e64)) ),
                new ReplacementField("<FormulasD62>", false, new ParaReplacementFieldSection("", Format(e62Total)) ),
                new ReplacementField("<FormulasD63>", false, new ParaReplacementFieldSection("", Format(e63Total)) ),
                new ReplacementField("<FormulasD64>", false, new ParaReplacementFieldSection("", Format(e64Total)) ),
                new ReplacementField("<FormulasD66>", false, new ParaReplacementFieldSection("", Format(d66)) ),
                new ReplacementField("<FormulasC29>", false, new ParaReplacementFieldSection("", Format(e54)) ),
                new ReplacementField("<FormulasC22>", false, new ParaReplacementFieldSection("", Format(e56)) ),
                new ReplacementField("<FormulasC31>", false, new ParaReplacementFieldSection("", Format(e58)) )
            };

            // The before-bonus workings come first on the page, followed by the with-bonus
            // workings.
            before.AddRange(fields);
            return before.ToArray();
        }

        private ReplacementField[] CreateSummaryFields(double[][] summaries)
        {
            // The table has Page.Directors + 2 rows and 4 columns: a header row, one row per
            // director, and a totals row; the header's first column is left unset.
            TableReplacementFieldSection summary = new TableReplacementFieldSection(Page.Directors + 2, 4);
            summary[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Centre);
            summary[0, 2] = new TableReplacementFieldSectionCell("Extra employees NIC", true, TableReplacementFieldSectionCell.CellAlignment.Centre);
            summary[0, 3] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Centre);

            // Color for total cells
            Color c = TintColor;
            // Running totals across all directors, shown in the last row.
            double totalTax = 0;
            double totalNICs = 0;
            double totalNeats = 0;
            // Row i + 1 pairs director i with summaries[i], so this relies on the same director
            // order used in GenerateFields.
            for (int i = 0; i < Page.DataEntry.Directors.Length; i++)
            {
                Director director = Page.DataEntry.Directors[i];
                double tax = summaries[i][0];
                double nic = summaries[i][1];
                double netAmount = summaries[i][2];
                summary[i + 1, 0] = new TableReplacementFieldSectionCell(director.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
                summary[i + 1, 1] = new TableReplacementFieldSectionCell(Format(tax), true, TableReplacementFieldSectionCell.CellAlignment.Centre, c);
                summary[i + 1, 2] = new TableReplacementFieldSectionCell(Format(nic), true, TableReplacementFieldSectionCell.CellAlignment.Centre, c);
                summary[i + 1, 3] = new TableReplacementFieldSectionCell(Format(netAmount), true, TableReplacementFieldSectionCell.CellAlignment.Centre, c);
                totalTax += tax;
                totalNICs += nic;
                totalNeats += netAmount;
            }
            // The totals row uses the tint colour in its label column as well, which sets it apart
            // from the director rows.
            summary[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell("Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, c);
            summary[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(Format(totalTax), true, TableReplacementFieldSectionCell.CellAlignment.Centre, c);
            summary[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(Format(totalNICs), true, TableReplacementFieldSectionCell.CellAlignment.Centre, c);
            summary[Page.Directors + 1, 3] = new TableReplacementFieldSectionCell(Format(totalNeats), true, TableReplacementFieldSectionCell.CellAlignment.Centre, c);

            // The business name and currency are supplied again because each page array is filled
            // separately from its own field set.
            return new ReplacementField[]
            {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", ClientPage.Name) ),
                new ReplacementField("<currency>", false, new ParaReplacementFieldSection("", CurrencySymbol) ),
                new ReplacementField("<TableSummary>", false, summary ),
            };
        }
    }
}
