/*
 * Builds the placeholder values for a detailed-workings document. The company's profit, after the
 * amount in Page.Distribute is taken out, is taxed across three bands. Each director's share of
 * Page.Distribute is then taxed personally across three income bands. GenerateFields drives the
 * work: slot 0 receives the company-level fields, each director gets a slot, and the last slot
 * holds a summary table. That table is built from the extra tax and net amount each director pass
 * returns through out parameters. Pre-distribution figures come from a SolutionInterestFomulas
 * instance made in the constructor; the rest comes from Page and the BaseDetailed base class.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions;
using Lib.Common.PDF;
using Lib.Common.Pages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.RP.Common.RemunerationCalculations.RPEngine1.DetailedWorkings
{
    class DetailedInterest : BaseDetailed
    {
        /// <summary>
        /// Made once from Page in the constructor; only the company-level step reads it.
        /// </summary>
        private SolutionInterestFomulas _formulas;

        public DetailedInterest(ClientPage clientPage, IllustrationPage page, string currencySymbol) : base(clientPage, page, currencySymbol)
        {
            _formulas = new SolutionInterestFomulas(Page);
        }

        public override ReplacementField[][] GenerateFields()
        {
            // Slot 0 holds company-level fields, 1 to Page.Directors one director each, and
            // Page.Directors + 1 the summary. Three directors give five slots.
            ReplacementField[][] fields = new ReplacementField[Page.Directors + 2][];
            ReplacementField[] masterFields = CreateMasterFields();

            int index = 0;
            double[][] summaries = new double[Page.Directors][];
            // Each director writes to slot 1 + index and summaries[index], so
            // Page.DataEntry.Directors must not hold more entries than Page.Directors.
            foreach (Director director in Page.DataEntry.Directors)
            {
                double extraIncomeTaxL = 0;
                double netAmountL = 0;
                ReplacementField[] row = CreateDirectorFields(director, index, out extraIncomeTaxL, out netAmountL);
                fields[1 + index] = row;

                // Stored by position as extra income tax then net amount; CreateSummaryFields
                // reads them as indexes 0 and 1.
                summaries[index] = new double[] { extraIncomeTaxL, netAmountL };
                index++;
            }
            ReplacementField[] summaryFields = CreateSummaryFields(summaries);
            fields[Page.Directors + 1] = summaryFields;

            fields[0] = masterFields;
            return fields;
        }

        /// <summary>
        /// Takes PBDS1 less LDS1 and LENW1 as e9, deducts Page.Distribute to get e13, and taxes e13
        /// in three bands; e16 is what remains.
        /// </summary>
        private ReplacementField[] CreateMasterFields()
        {
            double e6 = _formulas.PBDS1();
            double e7 = -_formulas.LDS1();
            double e8 = -_formulas.LENW1();
            double e9 = e6 + e7 + e8;
            // Page.Distribute is the only deduction after e9, held negative so e13 is a plain sum.
            double e11 = -Page.Distribute;
            double e13 = e9 + e11;
            // With e13 = 120,000, CTProfitSmall = 50,000 and CTProfitBig = 250,000: sc = 50,000,
            // mr = min(70,000, 200,000) = 70,000, fc = 0, and i10 = 120,000. A negative e13 lands
            // wholly in sc, giving a negative tax.
            double sc = Math.Min(e13, Page.CTProfitSmall);
            double mr = Math.Min(Math.Max(e13 - Page.CTProfitSmall, 0), (Page.CTProfitBig - Page.CTProfitSmall));
            double fc = Math.Max(e13 - Page.CTProfitBig, 0);
            double i10 = sc + mr + fc;

            double k6 = Page.CTSmall;
            double k7 = Page.MRTaxRate;
            double k8 = Page.CTFull;
            // Each slice is taxed at its own rate; e15 negates the total l10 so e16 is e13 after
            // tax.
            double l6 = sc * k6;
            double l7 = mr * k7;
            double l8 = fc * k8;
            double l10 = l6 + l7 + l8;
            double e15 = -l10;
            double e16 = e13 + e15;

            // Tags must match the template; rates are shown as percentages and the l10 total goes
            // under <Formulas15L15>.
            ReplacementField[] masterFields = new ReplacementField[]
            {
                new ReplacementField("<BusinessName>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", ClientPage.Name) }),
                new ReplacementField("<Formulas15E6>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e6)) }),
                new ReplacementField("<Formulas15E7>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e7)) }),
                new ReplacementField("<Formulas15E8>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e8)) }),
                new ReplacementField("<Formulas15E9>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e9)) }),
                new ReplacementField("<Formulas15E11>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e11)) }),
                new ReplacementField("<Formulas15E13>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e13)) }),
                new ReplacementField("<Formulas15E15>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e15)) }),
                new ReplacementField("<Formulas15E16>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e16)) }),
                new ReplacementField("<currency>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", CurrencySymbol) }),

                new ReplacementField("<Formulas15I6>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(sc)) }),
                new ReplacementField("<Formulas15I7>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(mr)) }),
                new ReplacementField("<Formulas15I8>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(fc)) }),

                new ReplacementField("<Formulas15I10>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(i10)) }),
                new ReplacementField("<Formulas15K6>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", FormatPercent(k6)) }),
                new ReplacementField("<Formulas15K7>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", FormatPercent(k7)) }),
                new ReplacementField("<Formulas15K8>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", FormatPercent(k8)) }),
                new ReplacementField("<Formulas15L6>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(l6)) }),
                new ReplacementField("<Formulas15L7>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(l7)) }),
                new ReplacementField("<Formulas15L8>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(l8)) }),
                new ReplacementField("<Formulas15L15>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(l10)) }),
            };
            return masterFields;
        }

        /// <summary>
        /// Works out one director's personal tax on their share of Page.Distribute and returns the
        /// base class's before-tax fields followed by this director's fields. e54 and e57 return
        /// the extra tax and net amount for the summary.
        /// </summary>
        private ReplacementField[] CreateDirectorFields(Director director, int index, out double e54, out double e57)
        {
            double beforeTax = 0;
            // The extra tax e55 is measured against this beforeTax figure from the base class.
            List<ReplacementField> beforeTaxFields = GenerateBeforeTaxFields(director, out beforeTax);

            // Only the first director's block gets the section heading.
            string titleRow = index == 0 ? "Personal tax liabilities on interest" : "";

            // The director's share of Page.Distribute is added to salary and other taxable income
            // to form d16.
            double e41 = Page.Distribute * director.GetPercentageOfShares();
            int ac = 2;
            double d16 = director.SalaryAlreadyPaid + director.OtherTaxableIncome + e41;

            double e16 = 0;
            double d17 = d16;
            // The allowance ITPA shrinks by half of the income above AllAdd, down to 0. With ITPA
            // = 10,000 and AllAdd = 100,000: 95,000 keeps 10,000, 106,000 keeps 7,000, and 120,000
            // or more keeps 0.
            if (d17 < Page.AllAdd) e16 = Page.ITPA;
            else if ((d17 - Page.AllAdd) / 2 < Page.ITPA) e16 = Page.ITPA - (d17 - Page.AllAdd) / 2;
            else e16 = Page.ITPA - Page.ITPA;

            // Made negative so the sum below deducts it.
            e16 = 0 - Math.Abs(e16);

            double d18 = d17 + e16;
            // Floored at 0 so an allowance larger than income leaves no negative band.
            double d19 = d18 < 0 ? 0 : d18;
            // d20 is income up to ITHighBand, d21 the slice up to ITAddBand, and d22 the excess
            // above ITAddBand. With d19 = 60,000, ITHighBand = 40,000 and ITAddBand = 125,000: d20
            // = 40,000, d21 = 20,000, d22 = 0.
            double d20 = d19 < Page.ITHighBand ? d19 : Page.ITHighBand;
            // Band taxes are rounded to two decimals and passed through float before being kept as
            // doubles.
            double e20 = (float)Math.Round(Page.ITBasic * d20, ac);
            double d21 = (d19 - d20) < Page.ITAddBand - Page.ITHighBand ? d19 - d20 : Page.ITAddBand - Page.ITHighBand;
            double e21 = (float)Math.Round(Page.ITHigher * d21, ac);
            double d22 = d19 > Page.ITAddBand ? d19 - Page.ITAddBand : 0;
            double e22 = (float)Math.Round(Page.ITAdd * d22, ac);
            double d23 = d20 + d21 + d22;
            double e23 = e20 + e21 + e22;

            // Tax beyond the before-tax figure; negative when beforeTax exceeds e23.
            double e55 = e23 - beforeTax;

            e54 = e55;
            // Net amount kept: the share e41 less the extra tax.
            e57 = e41 - e55;

            // <Formulas15E45> shows the floored taxable amount d19, and <Formulas15E51> the total
            // tax e23.
            ReplacementField[] directorFields = new ReplacementField[]
            {
                new ReplacementField("<SectionTitle>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", titleRow) }),
                new ReplacementField("<Formulas15E41>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e41)) }),

                new ReplacementField("<Formulas15E44>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e16)) }),
                new ReplacementField("<Formulas15E45>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(d19)) }),

                new ReplacementField("<Formulas15D47>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(d20)) }),
                new ReplacementField("<Formulas15D48>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(d21)) }),
                new ReplacementField("<Formulas15D49>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(d22)) }),
                new ReplacementField("<Formulas15E47>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e20)) }),
                new ReplacementField("<Formulas15E48>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e21)) }),
                new ReplacementField("<Formulas15E49>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e22)) }),
                new ReplacementField("<Formulas15E51>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e23)) }),

                new ReplacementField("<Formulas15E54>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e54)) }),
                new ReplacementField("<Formulas15E57>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e57)) }),
            };

            // Before-tax fields lead the returned array, followed by this director's fields.
            beforeTaxFields.AddRange(directorFields);

            return beforeTaxFields.ToArray();
        }

        /// <summary>
        /// Builds a table with a header row, one row per director and a totals row, from the
        /// positional values GenerateFields stored.
        /// </summary>
        private ReplacementField[] CreateSummaryFields(double[][] summaries)
        {
            // Rows span from 0 for headers to Page.Directors + 1 for totals. Column 0 holds names,
            // columns 1 and 2 the amounts, and the header's column 0 stays unset.
            TableReplacementFieldSection table = new TableReplacementFieldSection(Page.Directors + 2, 3);
            table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Right);
            table[0, 2] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Right);

            double extraIncomeTotalL = 0;
            double netAmountTotal = 0;
            for (int i = 0; i < Page.DataEntry.Directors.Length; i++)
            {
                if (summaries.Length > i)
                {
                    // Entries missing or with fewer than two values leave their row unset and are
                    // left out of the totals.
                    if (summaries[i].Length > 1)
                    {
                        Director director = Page.DataEntry.Directors[i];
                        double extraIncomeTax = summaries[i][0];
                        double netAmount = summaries[i][1];

                        table[i + 1, 0] = new TableReplacementFieldSectionCell(director.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
                        table[i + 1, 1] = new TableReplacementFieldSectionCell(Format(extraIncomeTax), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
                        table[i + 1, 2] = new TableReplacementFieldSectionCell(Format(netAmount), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);

                        extraIncomeTotalL += extraIncomeTax;
                        netAmountTotal += netAmount;
                    }
                }
            }

            // The totals row always sits at Page.Directors + 1, however many director rows were
            // filled.
            table[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell("Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, TintColor);
            table[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(Format(extraIncomeTotalL), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
            table[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(Format(netAmountTotal), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);

            // Repeats <BusinessName> and <currency> so the summary section can fill them on its
            // own.
            return new ReplacementField[] {
                new ReplacementField("<BusinessName>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", ClientPage.Name) }),
                new ReplacementField("<currency>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", CurrencySymbol) }),
                new ReplacementField("<TableSummary>", false, new ReplacementFieldSection[]{ table })
            };
        }


    }
}
