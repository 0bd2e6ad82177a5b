/*
 * Builds the text replacement sets for a dividend illustration. There is one business-level set
 * showing profit, tax split across bands and what is left, one set per director tracing personal
 * tax on that director's dividend, and a closing summary table. GenerateFields drives the other
 * three builders and returns the business set first, then the directors in DataEntry order, then
 * the summary. Each director pass hands back two numbers, extra tax and net amount, which are
 * gathered and totalled in the summary table.
 */
using System;
using System.Collections.Generic;
using Lib.Common;
using Lib.Common.Pages;
using Lib.Common.PDF;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations.RPEngine2.YourSolutions;

namespace App.RP.Common.RemunerationCalculations.RPEngine2.DetailedWorkings
{
    class DetailedDividend : BaseDetailed
    {       
        /// <summary>
        /// Built from the same page as the base class. It supplies the business profit figures and
        /// each director's gross dividend and allowance.
        /// </summary>
        private SolutionDividendFomulas _formulas;
        public DetailedDividend(ClientPage clientPage, IllustrationPage page, string currencySymbol) : base(clientPage, page, currencySymbol)
        {
            _formulas = new SolutionDividendFomulas(page);
        }

        public override ReplacementField[][] GenerateFields()
        {                      
            // Slot 0 holds the business fields, slots 1 to Directors hold one set per director,
            // and the last slot holds the summary; with 2 directors the array has 4 entries.
            // Page.Directors must equal the length of DataEntry.Directors, or the writes into
            // result and newSummaries run past their ends.
            ReplacementField[][] result = new ReplacementField[Page.Directors + 2][];

            ReplacementField[] master = CreateMasterFields();

            int idx = 0;
            double[][] newSummaries = new double[Page.Directors][];            
            foreach (Externals.Director director in Page.DataEntry.Directors)
            {
                double e58;
                double e60;
                ReplacementField[] fields = CreateDirectorFields(director, idx, out e58, out e60);
                result[1 + idx] = fields;
                // Position 0 is extra tax and position 1 is net amount, the order
                // CreateSummaryFields reads them in.
                newSummaries[idx] = new double[] { e58, e60 };
                ++idx;
            }

            ReplacementField[] summaries = CreateSummaryFields(newSummaries);
            result[Page.Directors + 1] = summaries;

            result[0] = master;

            return result;
        }

        private ReplacementField[] CreateMasterFields()
        {
            double e6 = _formulas.PBDS1();
            double e7 = -_formulas.LDS1();
            double e8 = -_formulas.LENW1();
            // The two formula amounts are negated so that e9 is PBDS1 minus both of them. e13
            // carries the same value into the banding below.
            double e9 = e6 + e7 + e8;
            double e13 = e9;
            
            // Splits e13 into three bands. With CTProfitSmall 50000, CTProfitBig 250000 and e13
            // 100000, i6 is 50000, i7 is min(50000, 200000) = 50000 and i8 is 0. A negative e13
            // lands wholly in i6 as a negative amount.
            double i6 = Math.Min(e13, Page.CTProfitSmall);
            double i7 = Math.Min(Math.Max(e13 - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);
            double i8 = Math.Max(e13 - Page.CTProfitBig, 0);
            double i10 = i6 + i7 + i8;

            double k6 = Page.CTSmall;
            double k7 = Page.MRTaxRate;
            double k8 = Page.CTFull;

            // Tax for each band is band amount times band rate, and l15 totals the three.
            double l6 = i6 * k6;
            double l7 = i7 * k7;
            double l8 = i8 * k8;
            double l15 = l6 + l7 + l8;

            double e15 = -l15;

            double e16 = -_formulas.AFD3();

            // e17 is profit less the banded tax and the AFD3 amount, since e15 and e16 are both
            // stored negated.
            double e17 = e13 + e15 + e16;
                     
            ReplacementField[] fields = new[] {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", ClientPage.Name)),

                new ReplacementField("<Formulas14E6>", false, new ParaReplacementFieldSection("", Format(e6))),
                new ReplacementField("<Formulas14E7>", false, new ParaReplacementFieldSection("", Format(e7))),
                new ReplacementField("<Formulas14E8>", false, new ParaReplacementFieldSection("", Format(e8))),
                new ReplacementField("<Formulas14E9>", false, new ParaReplacementFieldSection("", Format(e9))),
                new ReplacementField("<Formulas14E13>", false, new ParaReplacementFieldSection("", Format(e13))),
                new ReplacementField("<Formulas14E15>", false, new ParaReplacementFieldSection("", Format(e15))),
                new ReplacementField("<Formulas14E16>", false, new ParaReplacementFieldSection("", Format(e16))),
                new ReplacementField("<Formulas14E17>", false, new ParaReplacementFieldSection("", Format(e17))),                

                new ReplacementField("<currency>", false, new ParaReplacementFieldSection("", CurrencySymbol)),

                new ReplacementField("<Formulas14I6>", false, new ParaReplacementFieldSection("", Format(i6))),
                new ReplacementField("<Formulas14I7>", false, new ParaReplacementFieldSection("", Format(i7))),
                new ReplacementField("<Formulas14I8>", false, new ParaReplacementFieldSection("", Format(i8))),
                new ReplacementField("<Formulas14I10>", false, new ParaReplacementFieldSection("", Format(i10))),

                new ReplacementField("<Formulas14K6>", false, new ParaReplacementFieldSection("", FormatPercent(k6))),
                new ReplacementField("<Formulas14K7>", false, new ParaReplacementFieldSection("", FormatPercent(k7))),
                new ReplacementField("<Formulas14K8>", false, new ParaReplacementFieldSection("", FormatPercent(k8))),

                new ReplacementField("<Formulas14L6>", false, new ParaReplacementFieldSection("", Format(l6))),
                new ReplacementField("<Formulas14L7>", false, new ParaReplacementFieldSection("", Format(l7))),
                new ReplacementField("<Formulas14L8>", false, new ParaReplacementFieldSection("", Format(l8))),
                new ReplacementField("<Formulas14L15>", false, new ParaReplacementFieldSection("", Format(l15))),
            };

            return fields;
        }

        private ReplacementField[] CreateDirectorFields(Externals.Director director, int index, out double e58, out double e60)
        {            
            double e46;
            // The base builder supplies the leading fields and e46, which is later subtracted from
            // this director's total personal tax.
            List<ReplacementField> beforeFields = GenerateBeforeTaxFields(director, out e46);

            // Only the first director's set carries the heading, so it prints once above all
            // directors.
            string sectionTitle = index == 0 ? "Personal tax liabilities on dividend" : "";

            double e45 = _formulas.CalDividendGross(director);
            double e48 = _formulas.CalAllowance(director);

            // d48 is non-dividend income, and d50 adds the gross dividend and allowance to it. d53
            // is the room left below ITHighBand after d48 and e48. d51 is the width between
            // ITAddBand and ITHighBand, reduced when d48 already passes ITHighBand.
            double d48 = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
            double d50 = director.SalaryAlreadyPaid + director.OtherTaxableIncome + e45 + e48;
            double d53 = Math.Max(0, Page.ITHighBand - (d48 + e48));
            double d51 = Math.Max(0, Math.Min(Page.ITAddBand - d48, Page.ITAddBand - Page.ITHighBand));            
            // Shown only under TaxAt7P5Amount; it takes no part in e55.
            double e58_taxat = Math.Round(Page.BRDivs * (e45 - Page.DivAll), 0);

            // d_48 is d48 + e48 capped at ITHighBand, and floored at zero by the check below.
            double d_48 = 0;
            if (d48 + e48 < Page.ITHighBand)
            {
                d_48 = d48 + e48;
            }
            else
            {
                d_48 = Page.ITHighBand;
            }

            if (d_48 < 0)
                d_48 = 0;
            
            // Math.Round without a mode rounds halves to even, so 2.5 becomes 2. The result passes
            // through float before being stored.
            double e48_basic = (float)Math.Round(Page.ITBasic * d_48, 0);

            double d_53 = 0;
            // d_53 is the part of the dividend that fits in the room d53.
            if (e45 < d53)
            {
                d_53 = e45;
            }
            else
            {
                d_53 = d53;
            }

            double d_50 = 0;
            // d50 - e45 equals d48 + e48, so d_50 is non-dividend income above the part counted in
            // d_48, capped at ITAddBand - ITHighBand.
            if (d50 - e45 - d_48 < Page.ITAddBand - Page.ITHighBand)
            {
                d_50 = d50 - e45 - d_48;
            }
            else
            {
                d_50 = Page.ITAddBand - Page.ITHighBand;
            }

            if (d_50 < 0)
                d_50 = 0;
            
            double e50 = (float)Math.Round(Page.ITHigher * d_50, 0);

            double d_51 = 0;
            // d_51 is the next slice of dividend, limited to whatever d_53 did not take.
            if (d51 < e45 - d_53)
            {
                d_51 = d51;
            }
            else
            {
                d_51 = e45 - d_53;
            }

            // The rate applied is CTDivs reduced by 0.1.
            double e51 = (float)Math.Round((Page.CTDivs - 0.1) * d_51, 0);

            double d52 = 0;
            // Because d50 - e45 is d48 + e48, d52 is non-dividend income above ITAddBand.
            if (d50 > Page.ITAddBand)
            {
                d52 = d50 - e45 - Page.ITAddBand;
            }
            else
            {
                d52 = 0;
            }

            if (d52 < 0)
                d52 = 0;
            
            double e52 = (float)Math.Round(Page.ITAdd * d52, 0);
            // The dividend left after the d_53 and d_51 slices. For example, d48 10000, e48 0,
            // ITHighBand 50000, ITAddBand 150000 and e45 60000 give d_53 40000, d_51 min(100000,
            // 20000) = 20000, and 0 here.
            double e53_taxat7p5 = e45 - d_53 - d_51;
            double e55_taxat7p5 = (float)Math.Round(e53_taxat7p5 * (Page.ARDivs - 0.1), 0);

            double e55 = e48_basic + e50 + e51 + e52 + e55_taxat7p5;
            // e58 is the extra tax over e46. e60 is 90% of the gross dividend less that extra tax.
            e58 = e55 - e46;
            e60 = e45 * 0.9 - e58;


            // Placeholder names do not always match the variable they show: <Formulas14E45> shows
            // e48, <Formulas14E46> shows d50 and <Formulas14D53> shows e53_taxat7p5. Go by the
            // variable when changing either side.
            var directorFields = new[]
            {
                new ReplacementField("<SectionTitle>", false, new ParaReplacementFieldSection("", sectionTitle)),
                new ReplacementField("<GrossDiv>", false, new ParaReplacementFieldSection("", Format(e45))),
                new ReplacementField("<Formulas14E45>", false, new ParaReplacementFieldSection("", Format(e48))),
                new ReplacementField("<Formulas14E46>", false, new ParaReplacementFieldSection("", Format(d50))),

                new ReplacementField("<TaxAt7P5Text>", false, new ParaReplacementFieldSection("", "Taxed at 7.5%")),
                new ReplacementField("<TaxAt7P5Amount>", false, new ParaReplacementFieldSection("", Format(e58_taxat))),

                new ReplacementField("<Formulas14D48>", false, new ParaReplacementFieldSection("", Format(d_48))),
                new ReplacementField("<Formulas14D50>", false, new ParaReplacementFieldSection("", Format(d_50))),
                new ReplacementField("<Formulas14D51>", false, new ParaReplacementFieldSection("", Format(d_51))),
                new ReplacementField("<Formulas14D52>", false, new ParaReplacementFieldSection("", Format(d52))),
                new ReplacementField("<Formulas14D53>", false, new ParaReplacementFieldSection("", Format(e53_taxat7p5))),

                new ReplacementField("<Formulas14E48>", false, new ParaReplacementFieldSection("", Format(e48_basic))),
                new ReplacementField("<Formulas14E50>", false, new ParaReplacementFieldSection("", Format(e50))),
                new ReplacementField("<Formulas14E51>", false, new ParaReplacementFieldSection("", Format(e51))),
                new ReplacementField("<Formulas14E52>", false, new ParaReplacementFieldSection("", Format(e52))),
                new ReplacementField("<Formulas14E53>", false, new ParaReplacementFieldSection("", Format(e55_taxat7p5))),

                new ReplacementField("<Formulas14E55>", false, new ParaReplacementFieldSection("", Format(e55))),
                new ReplacementField("<Formulas14E58>", false, new ParaReplacementFieldSection("", Format(e58))),
                new ReplacementField("<Formulas14E60>", false, new ParaReplacementFieldSection("", Format(e60))),
            };

            // The director fields follow the base fields in the returned array.
            beforeFields.AddRange(directorFields);

            return beforeFields.ToArray();
        }

        private ReplacementField[] CreateSummaryFields(double[][] summaries)
        {
            // Row 0 is the header, rows 1 to Directors hold one director each, and the last row
            // holds the totals. Column 0 of the header row is left unset.
            TableReplacementFieldSection summaryTable = new TableReplacementFieldSection(Page.Directors + 2, 3);
            summaryTable[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Right);
            summaryTable[0, 2] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Right);

            double totalExtraTax = 0;
            double totalPersonalNetAmount = 0;
            // The loop bound is the DataEntry length, so summaries must have one entry per
            // director in the same order.
            for (int i = 0; i < Page.DataEntry.Directors.Length; ++i)
            {
                Externals.Director director = Page.DataEntry.Directors[i];
                double tax = summaries[i][0];
                double personalNetAmount = summaries[i][1];
                summaryTable[i + 1, 0] = new TableReplacementFieldSectionCell(director.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
                summaryTable[i + 1, 1] = new TableReplacementFieldSectionCell(Format(tax), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
                summaryTable[i + 1, 2] = new TableReplacementFieldSectionCell(Format(personalNetAmount), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
                totalExtraTax += tax;
                totalPersonalNetAmount += personalNetAmount;
            }
            // The totals row sums the per-director extra tax and net amounts gathered in the loop.
            summaryTable[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell("Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, TintColor);
            summaryTable[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(Format(totalExtraTax), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
            summaryTable[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(Format(totalPersonalNetAmount), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);

            // Business name and currency are set again here, because this set is filled separately
            // from the business set.
            return new[]{
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", ClientPage.Name)),
                new ReplacementField("<currency>", false, new ParaReplacementFieldSection("", CurrencySymbol)),
                new ReplacementField("<TableSummary>", false, new ReplacementFieldSection[]{
                    summaryTable
                })
            };
        }

    }
}
