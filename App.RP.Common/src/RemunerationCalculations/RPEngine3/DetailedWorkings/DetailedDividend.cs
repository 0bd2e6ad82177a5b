/*
 * Builds the replacement fields for a detailed-workings page that follows company profit through
 * corporation tax and then through each director's personal tax on a dividend. GenerateFields
 * returns a jagged array: slot 0 holds the company-level figures, slots 1 to Page.Directors hold
 * one director each, and the last slot holds a summary table. Each director's calculation returns
 * its extra tax and net receipt through out parameters. These are collected and then passed to
 * CreateSummaryFields, so every director must be processed before the summary is built. The one
 * _formulas instance, built from the same page, supplies the shared base figures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions;
using Lib.Common.PDF;
using Lib.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.DetailedWorkings
{
    internal class DetailedDividend : BaseDetailed
    {
        /// <summary>
        /// Created once in the constructor from the page, so the master and director calculations
        /// draw their formula values from the same page object.
        /// </summary>
        private SolutionDividendFomulas _formulas;

        public DetailedDividend(ClientPage clientPage, IllustrationPage page, string currencySymbol)
            : base(clientPage, page, currencySymbol)
        {
            _formulas = new SolutionDividendFomulas(page);
        }

        public override ReplacementField[][] GenerateFields()
        {
            // One slot for the master fields, one per director and one for the summary. The loop
            // below writes slot 1 + index for each entry in Page.DataEntry.Directors, so that list
            // must hold exactly Page.Directors entries.
            ReplacementField[][] fields = new ReplacementField[Page.Directors + 2][];

            // Master
            ReplacementField[] masterFields = CreateMasterFields();

            // Directors
            int index = 0;
            // Each row is {extra tax, net amount}, in the order CreateSummaryFields reads them at
            // [0] and [1].
            double[][] directorSummaries = new double[Page.Directors][];
            foreach (var d in Page.DataEntry.Directors)
            {
                // These starting values are always overwritten by the out parameters of
                // CreateDirectorFields.
                double e58 = 0.0;
                double e60 = 0.0;
                ReplacementField[] directorFields = CreateDirectorFields(d, index, out e58, out e60);
                fields[1 + index] = (directorFields);
                directorSummaries[index] = (new double[] { e58, e60 });
                index++;
            }

            // Summaries
            ReplacementField[] summaryFields = CreateSummaryFields(directorSummaries);
            // Filled only after the loop, because the summary needs every director's results.
            fields[Page.Directors + 1] = (summaryFields);

            // Details
            fields[0] = (masterFields);
            return fields;
        }

        private ReplacementField[] CreateMasterFields()
        {
            // BEGIN CALCULATIONS
            //
            double pbds1 = _formulas.PBDS1();
            // LDS1 and LENW1 are negated so that adding them into e9 subtracts them from PBDS1.
            double lds1 = -_formulas.LDS1();
            double lenw1 = -_formulas.LENW1();

            double e9 = pbds1 + lds1 + lenw1;

            double e12 = e9;

            // Splits profit e12 into three bands. With CTProfitSmall 50,000, CTProfitBig 250,000
            // and e12 100,000, the bands are e13 = 50,000, e14 = min(max(50,000, 0), 200,000) =
            // 50,000 and e15 = max(-150,000, 0) = 0. Their sum e17 is 100,000, equal to e12. A
            // negative e12 lands wholly in e13.
            double e13 = Math.Min(e12, Page.CTProfitSmall);
            double e14 = Math.Min(Math.Max(e12 - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);
            double e15 = Math.Max(e12 - Page.CTProfitBig, 0);
            double e17 = e13 + e14 + e15;

            double e6 = Page.CTSmall;
            double e7 = Page.MRTaxRate;
            double e8 = Page.CTFull;

            // Each band is taxed at its own rate, and r15 is the total corporation tax shown on
            // the page.
            double r6 = e13 * e6;
            double r7 = e14 * e7;
            double r8 = e15 * e8;
            double r15 = r6 + r7 + r8;

            // Tax and the AFD3 amount are negated so that e20 is the profit left after subtracting
            // both.
            double e18 = -(r15);
            double d3_2 = -_formulas.AFD3();

            double e20 = e12 + e18 + d3_2;
            //
            // END CALCULATIONS

            ReplacementField[] fields = new ReplacementField[]
            {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection(
                    "", ClientPage.Name)),
                new ReplacementField("<Formulas14E6>", false, new ParaReplacementFieldSection(
                    "", Format(pbds1))),
                new ReplacementField("<Formulas14E7>", false, new ParaReplacementFieldSection(
                    "", Format(lds1))),
                new ReplacementField("<Formulas14E8>", false, new ParaReplacementFieldSection(
                    "", Format(lenw1))),
                new ReplacementField("<Formulas14E9>", false, new ParaReplacementFieldSection(
                    "", Format(e9))),
                new ReplacementField("<Formulas14E13>", false, new ParaReplacementFieldSection(
                    "", Format(e12))),
                new ReplacementField("<Formulas14E15>", false, new ParaReplacementFieldSection(
                    "", Format(e18))),
                new ReplacementField("<Formulas14E16>", false, new ParaReplacementFieldSection(
                    "", Format(d3_2))),
                new ReplacementField("<Formulas14E17>", false, new ParaReplacementFieldSection(
                    "", Format(e20))),
                new ReplacementField("<currency>", false, new ParaReplacementFieldSection(
                    "", CurrencySymbol)),
                new ReplacementField("<Formulas14I6>", false, new ParaReplacementFieldSection(
                    "", Format(e13))),
                new ReplacementField("<Formulas14I7>", false, new ParaReplacementFieldSection(
                    "", Format(e14))),
                new ReplacementField("<Formulas14I8>", false, new ParaReplacementFieldSection(
                    "", Format(e15))),
                new ReplacementField("<Formulas14I10>", false, new ParaReplacementFieldSection(
                    "", Format(e17))),
                new ReplacementField("<Formulas14K6>", false, new ParaReplacementFieldSection(
                    "", FormatPercent(e6))),
                new ReplacementField("<Formulas14K7>", false, new ParaReplacementFieldSection(
                    "", FormatPercent(e7))),
                new ReplacementField("<Formulas14K8>", false, new ParaReplacementFieldSection(
                    "", FormatPercent(e8))),
                new ReplacementField("<Formulas14L6>", false, new ParaReplacementFieldSection(
                    "", Format(r6))),
                new ReplacementField("<Formulas14L7>", false, new ParaReplacementFieldSection(
                    "", Format(r7))),
                new ReplacementField("<Formulas14L8>", false, new ParaReplacementFieldSection(
                    "", Format(r8))),
                new ReplacementField("<Formulas14L15>", false, new ParaReplacementFieldSection(
                    "", Format(r15))),
            };
            return fields;
        }

        /// <summary>
        /// Starts with the before-tax fields from GenerateBeforeTaxFields, which also supplies
        /// psa60 through its out parameter. It then splits the gross dividend and other income into
        /// band slices, taxes each slice, and appends this method's fields after the before-tax
        /// ones.
        /// </summary>
        private ReplacementField[] CreateDirectorFields(App.RP.Common.Externals.Director director, int index,
            out double e58, out double e60)
        {
            // BEGIN CALCULATIONS
            //
            double psa60 = 0;
            var before = GenerateBeforeTaxFields(director, out psa60);

            // The heading text is given only to the first director, so it appears once across all
            // director sections.
            string sectionTitle = index == 0 ? "Personal tax liabilities on dividend" : "";
            double dg33 = _formulas.CalDividendGross(director);
            double ea7 = _formulas.CalAllowance(director);

            // e12 is income without the dividend. e13 adds the gross dividend dg33 and the amount
            // ea7.
            double e12 = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
            double e13 = director.SalaryAlreadyPaid + director.OtherTaxableIncome + dg33 + ea7;

            // g20_2 is the room left below ITHighBand after e12 + ea7, never negative. g22_2 is
            // the room below ITAddBand, capped at the width between ITHighBand and ITAddBand and
            // floored at 0.
            double g20_2 = Math.Max(0, Page.ITHighBand - (e12 + ea7));
            double g22_2 = Math.Max(0, Math.Min((Page.ITAddBand - e12), (Page.ITAddBand - Page.ITHighBand)));
            // Shown only as a field and not added into ea23. Math.Round with zero digits rounds
            // halves to the nearest even whole number.
            double i24 = Math.Round(Page.BRDivs * (dg33 - Page.DivAll),
                0);

            double d13_2 = 0;
            // d13_2 is the smaller of e12 + ea7 and ITHighBand, floored at 0. With ITHighBand
            // 37,700 and e12 + ea7 of 22,000 it is 22,000. At 40,000 it is 37,700.
            if (e12 + ea7 < Page.ITHighBand)
            {
                d13_2 = e12 + ea7;
            }
            else
            {
                d13_2 = Page.ITHighBand;
            }
            if (d13_2 < 0)
            {
                d13_2 = 0;
            }

            // The cast through float keeps a rounded whole number exact only up to 16,777,216.
            double ea8 = (float)Math.Round(Page.ITBasic * d13_2, 0);
            double ea9_2 = 0;
            // ea9_2 is the part of the dividend that fits into the room g20_2 below ITHighBand.
            if (dg33 < g20_2)
            {
                ea9_2 = dg33;
            }
            else
            {
                ea9_2 = g20_2;
            }
            // Multiplying by zero makes ea10 always 0, and it is left out of ea23.
            double ea10 = (float)Math.Round(0 * ea9_2, 0);
            double ea13_2 = 0;
            // e13 - dg33 - d13_2 equals e12 + ea7 - d13_2, the non-dividend income above the first
            // slice. It is capped at the band width and floored at 0.
            if (e13 - dg33 - d13_2 <
                Page.ITAddBand - Page.ITHighBand)
            {
                ea13_2 = e13 - dg33 - d13_2;
            }
            else
            {
                ea13_2 = Page.ITAddBand - Page.ITHighBand;
            }
            if (ea13_2 < 0)
            {
                ea13_2 = 0;
            }

            double ea14 = (float)Math.Round(Page.ITHigher * ea13_2, 0);
            double ea15_2 = 0;
            // ea15_2 is the dividend left after ea9_2, limited to the room g22_2 in the next band.
            if (g22_2 < dg33 - ea9_2)
            {
                ea15_2 = g22_2;
            }
            else
            {
                ea15_2 = dg33 - ea9_2;
            }
            double ea16 = (float)Math.Round((Page.CTDivs - 0.1)*ea15_2, 0);
            double ea18_2 = 0;
            // The test uses e13, which includes the dividend, but the amount excludes it. When
            // only the dividend pushes income past ITAddBand, the difference is negative and is
            // clipped to 0 below.
            if (e13 > Page.ITAddBand)
            {
                ea18_2 = e13 - dg33 - Page.ITAddBand;
            }
            else
            {
                ea18_2 = 0;
            }
            if (ea18_2 < 0)
            {
                ea18_2 = 0;
            }
            double ea19 = (float)Math.Round(Page.ITAdd * ea18_2, 0);
            // Whatever dividend remains after the two lower slices is taxed here at ARDivs - 0.1.
            double ea21_2 = dg33 - ea9_2 - ea15_2;
            double ea22 = (float)Math.Round(ea21_2*(Page.ARDivs - 0.1), 0);
            // Total personal tax across the slices: ea8, ea14, ea16, ea19 and ea22.
            double ea23 = ea8 + ea14 + ea16 + ea19 + ea22;
            // Extra tax is the total less psa60 from the before-tax workings. The net amount is
            // 0.9 of the gross dividend less that extra tax.
            e58 = ea23 - psa60;
            e60 = dg33*0.9 - e58;

            //
            // END CALCULATIONS

            var fields = new ReplacementField[]
            {
                new ReplacementField("<SectionTitle>", false, new ParaReplacementFieldSection(
                    "", sectionTitle)),
                new ReplacementField("<GrossDiv>", false, new ParaReplacementFieldSection(
                    "", Format(dg33))),
                new ReplacementField("<Formulas14E45>", false, new ParaReplacementFieldSection(
                    "", Format(ea7))),
                new ReplacementField("<Formulas14E46>", false, new ParaReplacementFieldSection(
                    "", Format(e13))),
                new ReplacementField("<TaxAt7P5Text>", false, new ParaReplacementFieldSection(
                    "", "Taxed at 7.5%")),
                new ReplacementField("<TaxAt7P5Amount>", false, new ParaReplacementFieldSection(
                    "", Format(i24))),
                new ReplacementField("<Formulas14D48>", false, new ParaReplacementFieldSection(
                    "", Format(d13_2))),
                new ReplacementField("<Formulas14D50>", false, new ParaReplacementFieldSection(
                    "", Format(ea13_2))),
                new ReplacementField("<Formulas14D51>", false, new ParaReplacementFieldSection(
                    "", Format(ea15_2))),
                new ReplacementField("<Formulas14D52>", false, new ParaReplacementFieldSection(
                    "", Format(ea18_2))),
                new ReplacementField("<Formulas14D53>", false, new ParaReplacementFieldSection(
                    "", Format(ea21_2))),
                new ReplacementField("<Formulas14E48>", false, new ParaReplacementFieldSection(
                    "", Format(ea8))),
                new ReplacementField("<Formulas14E50>", false, new ParaReplacementFieldSection(
                    "", Format(ea14))),
                new ReplacementField("<Formulas14E51>", false, new ParaReplacementFieldSection(
                    "", Format(ea16))),
                new ReplacementField("<Formulas14E52>", false, new ParaReplacementFieldSection(
                    "", Format(ea19))),
                new ReplacementField("<Formulas14E53>", false, new ParaReplacementFieldSection(
                    "", Format(ea22))),
                new ReplacementField("<Formulas14E55>", false, new ParaReplacementFieldSection(
                    "", Format(ea23))),
                new ReplacementField("<Formulas14E58>", false, new ParaReplacementFieldSection(
                    "", Format(e58))),
                new ReplacementField("<Formulas14E60>", false, new ParaReplacementFieldSection(
                    "", Format(e60))),
            };
            // The before-tax fields come first in the returned array, followed by this method's
            // dividend fields.
            before.AddRange(fields);
            return before.ToArray();
        }

        /// <summary>
        /// Builds a table of Page.Directors + 2 rows and 3 columns: a header row, one row per
        /// director and a totals row. The header's first cell is left unset.
        /// </summary>
        private ReplacementField[] CreateSummaryFields(double[][] summaries)
        {
            var table = new TableReplacementFieldSection(Page.Directors + 2, 3);
            // Header
            table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true,
                TableReplacementFieldSectionCell.CellAlignment.Right);
            table[0, 2] = new TableReplacementFieldSectionCell("Net amount personally receive", true,
                TableReplacementFieldSectionCell.CellAlignment.Right);

            double totalTax = 0;
            double totalNet = 0;
            // The loop runs over DataEntry.Directors.Length while the totals row sits at
            // Page.Directors + 1, so both counts must match for the table to have no gaps.
            for (int directorIndex = 0; directorIndex < Page.DataEntry.Directors.Length; directorIndex++)
            {
                var d = Page.DataEntry.Directors[directorIndex];
                // Column 0 of each summary row is the extra tax and column 1 is the net amount, as
                // stored in GenerateFields.
                double tax = summaries[directorIndex][0];
                double net = summaries[directorIndex][1];

                table[directorIndex + 1, 0] = new TableReplacementFieldSectionCell(
                    d.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
                table[directorIndex + 1, 1] = new TableReplacementFieldSectionCell(
                    Format(tax), true, TableReplacementFieldSectionCell.CellAlignment.Right, this.TintColor);
                table[directorIndex + 1, 2] = new TableReplacementFieldSectionCell(
                    Format(net), true, TableReplacementFieldSectionCell.CellAlignment.Right, this.TintColor);

                totalTax += tax;
                totalNet += net;
            }
            // The totals row, including its label cell, uses the tint colour like the director
            // figures.
            table[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell(
                    "Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left,
                    this.TintColor);
            table[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(
                Format(totalTax), true, TableReplacementFieldSectionCell.CellAlignment.Right, this.TintColor);
            table[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(
                Format(totalNet), true, TableReplacementFieldSectionCell.CellAlignment.Right, this.TintColor);

            var fields = new ReplacementField[]
            {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection(
                    "", ClientPage.Name)),
                new ReplacementField("<currency>", false, new ParaReplacementFieldSection(
                    "", CurrencySymbol)),
                new ReplacementField("<TableSummary>", false, table),
            };

            return fields;
        }
    }
}
