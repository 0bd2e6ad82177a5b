/*
 * Builds replacement fields for a detailed workings page in which Page.Distribute is deducted at
 * company level and shared among directors by shareholding. GenerateFields runs
 * CreateMasterFields, then CreateDirectorFields for each director in DataEntry order. It keeps
 * each director's extra tax and net amount as a pair for CreateSummaryFields to tabulate and
 * total. The flow matches DetailedHedgeFund but has no third-party fee and no PerContractVal
 * scaling, so the summary has two value columns.
 */
using App.RP.Common.RemunerationCalculations.RPEngine2.YourSolutions;
using Lib.Common.PDF;
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.Pages;
using App.RP.Common.Pages;
using App.RP.Common.Externals;

namespace App.RP.Common.RemunerationCalculations.RPEngine2.DetailedWorkings
{
    class DetailedInterest : BaseDetailed
    {
        private SolutionInterestFomulas _formulas;
        public DetailedInterest(ClientPage clientPage, IllustrationPage page, string currencySymbol) : base (clientPage, page, currencySymbol) { _formulas = new SolutionInterestFomulas(Page); }

        /// <summary>
        /// Returns Page.Directors + 2 field sets: master at index 0, directors at 1 to
        /// Page.Directors, and summary last.
        /// </summary>
        public override ReplacementField[][] GenerateFields()
        {
            ReplacementField[][] result = new ReplacementField[Page.Directors + 2][];

            //Page 15
            ReplacementField[] masterFields = CreateMasterFields();

            int count = 0;
            double[][] sumArr = new double[Page.Directors][];
            // Each director's position in DataEntry.Directors fixes both its result slot and its
            // summary row. Because the arrays are sized from Page.Directors, the two counts must
            // agree.
            foreach (Director d in Page.DataEntry.Directors)
            {
                double extraTaxLiabilities = 0;
                double extraTaxIncome = 0;
                ReplacementField[] directorFields = CreateDirectorFields(d, count, out extraTaxLiabilities, out extraTaxIncome);
                result[1 + count] = directorFields;
                // The pair order is extra tax then net amount, read back as indexes 0 and 1.
                sumArr[count] = new double[] { extraTaxLiabilities, extraTaxIncome };
                count++;
            }

            ReplacementField[] summaryFields = CreateSummaryFields(sumArr);
            result[Page.Directors + 1] = summaryFields;

            result[0] = masterFields;
            return result;
        }

        /// <summary>
        /// Runs the same corporation tax working as the AFD6 page, but Page.Distribute is the only
        /// deduction after e9 and there is no e12 line, so e13 is e9 − Distribute.
        /// </summary>
        private ReplacementField[] CreateMasterFields()
        {
            //Page 15

            double e6 = _formulas.PBDS1();
            double e7 = -_formulas.LDS1();
            double e8 = -_formulas.LENW1();
            double e9 = e6 + e7 + e8;
            double e11 = -Page.Distribute;
            double e13 = (e9 + e11);

            //table
            double eA = (Math.Min(e13, Page.CTProfitSmall));
            // e13 is split into slices bounded by CTProfitSmall and CTProfitBig. Thresholds 50,000
            // and 250,000 with e13 = 120,000 give eA = 50,000, eB = 70,000 and eC = 0, so eD
            // equals e13.
            double eB = Math.Min(Math.Max(e13 - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);
            double eC = Math.Max(e13 - Page.CTProfitBig, 0);
            double eD = eA + eB + eC;

            double eE = Page.CTSmall;
            double eF = Page.MRTaxRate;
            double eG = Page.CTFull;

            double eH = eA * eE;
            double eI = eB * eF;
            double eJ = eC * eG;

            // eK is the total corporation tax, shown negated as e15; e16 is what remains of e13.
            double eK = eH + eI + eJ;
            double e15 = -eK;
            double e16 = e13 + e15;

            return new ReplacementField[]
            {
                new ReplacementField("<BusinessName>", false,
                    new ParaReplacementFieldSection("", ClientPage.Name)),
                new ReplacementField("<Formulas15E6>", false,
                    new ParaReplacementFieldSection("", Format(e6))),
                new ReplacementField("<Formulas15E7>", false,
                    new ParaReplacementFieldSection("", Format(e7))),
                new ReplacementField("<Formulas15E8>", false,
                    new ParaReplacementFieldSection("", Format(e8))),
                new ReplacementField("<Formulas15E9>", false,
                    new ParaReplacementFieldSection("", Format(e9))),
                new ReplacementField("<Formulas15E11>", false,
                    new ParaReplacementFieldSection("", Format(e11))),
                new ReplacementField("<Formulas15E13>", false,
                    new ParaReplacementFieldSection("", Format(e13))),
                new ReplacementField("<Formulas15E15>", false,
                    new ParaReplacementFieldSection("", Format(e15))),
                new ReplacementField("<Formulas15E16>", false,
                    new ParaReplacementFieldSection("", Format(e16))),
                new ReplacementField("<currency>", false,
                    new ParaReplacementFieldSection("", CurrencySymbol)),
                new ReplacementField("<Formulas15I6>", false,
                    new ParaReplacementFieldSection("", Format(eA))),
                new ReplacementField("<Formulas15I7>", false,
                    new ParaReplacementFieldSection("", Format(eB))),
                new ReplacementField("<Formulas15I8>", false,
                    new ParaReplacementFieldSection("", Format(eC))),
                new ReplacementField("<Formulas15I10>", false,
                    new ParaReplacementFieldSection("", Format(eD))),
                new ReplacementField("<Formulas15K6>", false,
                    new ParaReplacementFieldSection("", FormatPercent(eE))),
                new ReplacementField("<Formulas15K7>", false,
                    new ParaReplacementFieldSection("", FormatPercent(eF))),
                new ReplacementField("<Formulas15K8>", false,
                    new ParaReplacementFieldSection("", FormatPercent(eG))),
                new ReplacementField("<Formulas15L6>", false,
                    new ParaReplacementFieldSection("", Format(eH))),
                new ReplacementField("<Formulas15L7>", false,
                    new ParaReplacementFieldSection("", Format(eI))),
                new ReplacementField("<Formulas15L8>", false,
                    new ParaReplacementFieldSection("", Format(eJ))),
                new ReplacementField("<Formulas15L15>", false,
                    new ParaReplacementFieldSection("", Format(eK)))
            };
        }

        /// <summary>
        /// Computes one director's income tax on salary, other taxable income and their share e41
        /// of Page.Distribute. Reports e54, the tax over and above e40 from the base working, and
        /// e57, the share left after that tax.
        /// </summary>
        private ReplacementField[] CreateDirectorFields(Director director, int index, out double e54, out double e57)
        {
            double e40 = 0;

            var list = GenerateBeforeTaxFields(director, out e40);

            string title = (index == 0) ? "Personal tax liabilities on interest" : "";

            // Here the share enters income unscaled, and the E41 tag shows this same e41.
            double e41 = Page.Distribute * director.GetPercentageOfShares();
            int sigFig = 2;
            double e43 = director.SalaryAlreadyPaid + director.OtherTaxableIncome + e41;
            double e47 = 0;
            double e48 = 0;
            double e46 = e43;
            double e44 = 0;
            // Allowance taper: the full ITPA below AllAdd, otherwise ITPA less half the excess,
            // never below zero. With ITPA 10,000 and AllAdd 100,000, income of 104,000 keeps
            // 8,000, while income of 130,000 keeps none.
            if(e46 < Page.AllAdd)
            {
                e44 = Page.ITPA;
            }
            else
            {
                if((e46 - Page.AllAdd)/2d < Page.ITPA)
                {
                    e44 = Page.ITPA - (e46 - Page.AllAdd) / 2d;
                }
                else
                {
                    e44 = (Page.ITPA - Page.ITPA);
                }
            }
            // -Math.Abs makes the allowance non-positive whatever the sign of the tapered value. A
            // negative taxable figure is then floored at zero.
            e44 = -Math.Abs(e44);
            double e45 = (e46 + e44);
            if (e45 < 0)
                e45 = 0;

            // Band example with ITHighBand 40,000 and ITAddBand 150,000. An e45 of 60,000 gives
            // eA1 = 40,000, eB1 = 20,000 and eC1 = 0. An e45 of 170,000 gives 40,000, 110,000 and
            // 20,000.
            double eA1 = 0;
            if(e45 < Page.ITHighBand)
            {
                eA1 = e45;
            }
            else
            {
                eA1 = Page.ITHighBand;
            }
            // Each band's tax is rounded to sigFig (2) decimal places before being summed into
            // e48.
            double e47a = (float)Math.Round(Page.ITBasic * eA1, sigFig);

            double eB1 = 0;
            if ((e45 - eA1) < (Page.ITAddBand - Page.ITHighBand))
            {
                eB1 = e45 - eA1;
            }
            else
            {
                eB1 = (Page.ITAddBand - Page.ITHighBand);
            }
            double e48a = (float)Math.Round(Page.ITHigher * eB1, sigFig);

            double eC1 = 0;
            if (e45 > Page.ITAddBand)
            {
                eC1 = e45 - Page.ITAddBand;
            }
            else
            {
                eC1 = 0;
            }
            double e49 = (float)Math.Round(Page.ITAdd * eC1, sigFig);
            e47 = eA1 + eB1 + eC1;
            e48 = e47a + e48a + e49;

            // Subtracting e40 from GenerateBeforeTaxFields leaves e53 as the extra tax caused by
            // adding the share.
            double e53 = e48 - e40;
            double e54a = e53;
            e54 = e54a;
            // The net amount is the share less only the extra tax; no fee is deducted on this
            // page.
            double e58 = e41 - e54a;
            e57 = e58;

            // Both out values are also written into the director's own fields, so the director
            // block and the summary show the same numbers.
            ReplacementField[] fields = new ReplacementField[]
            {
                new ReplacementField("<SectionTitle>", false,
                    new ParaReplacementFieldSection("", title)),
                new ReplacementField("<Formulas15E41>", false,
                    new ParaReplacementFieldSection("", Format(e41))),
                new ReplacementField("<Formulas15E44>", false,
                    new ParaReplacementFieldSection("", Format(e44))),
                new ReplacementField("<Formulas15E45>", false,
                    new ParaReplacementFieldSection("", Format(e45))),
                new ReplacementField("<Formulas15D47>", false,
                    new ParaReplacementFieldSection("", Format(eA1))),
                new ReplacementField("<Formulas15D48>", false,
                    new ParaReplacementFieldSection("", Format(eB1))),
                new ReplacementField("<Formulas15D49>", false,
                    new ParaReplacementFieldSection("", Format(eC1))),
                new ReplacementField("<Formulas15E47>", false,
                    new ParaReplacementFieldSection("", Format(e47a))),
                new ReplacementField("<Formulas15E48>", false,
                    new ParaReplacementFieldSection("", Format(e48a))),
                new ReplacementField("<Formulas15E49>", false,
                    new ParaReplacementFieldSection("", Format(e49))),
                new ReplacementField("<Formulas15E51>", false,
                    new ParaReplacementFieldSection("", Format(e48))),
                new ReplacementField("<Formulas15E54>", false,
                    new ParaReplacementFieldSection("", Format(e54))),
                new ReplacementField("<Formulas15E57>", false,
                    new ParaReplacementFieldSection("", Format(e57)))
            };
            list.AddRange(fields);
            return list.ToArray();
        }

        /// <summary>
        /// Builds a three-column table of names, extra income tax and net amount, with a header row
        /// and a closing totals row.
        /// </summary>
        private ReplacementField[] CreateSummaryFields(double[][] summaries)
        {
            var table = new TableReplacementFieldSection(Page.Directors + 2, 3);
            table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Centre);
            table[0, 2] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Centre);

            double y1 = 0;
            double y2 = 0;
            for (int i = 0; i < Page.DataEntry.Directors.Length; i++)
            {
                if (summaries.Length > i)
                {
                    // A row needs both values; a missing or short pair leaves the row empty and
                    // out of the totals.
                    if (summaries[i].Length > 1)
                    {
                        Director d = Page.DataEntry.Directors[i];
                        double x1 = summaries[i][0];
                        double x2 = summaries[i][1];

                        table[i + 1, 0] = new TableReplacementFieldSectionCell(d.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
                        table[i + 1, 1] = new TableReplacementFieldSectionCell(Format(x1), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);
                        table[i + 1, 2] = new TableReplacementFieldSectionCell(Format(x2), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);
                        
                        y1 += x1;
                        y2 += x2;
                    }
                }
            }
            // The totals row is always at Page.Directors + 1, the last table row, however many
            // director rows were filled.
            table[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell("Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, TintColor);
            table[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(Format(y1), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);
            table[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(Format(y2), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);

            ReplacementField[] f = new ReplacementField[] {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", ClientPage.Name)),
                new ReplacementField("<currency>", false, new ParaReplacementFieldSection("", CurrencySymbol)),
                new ReplacementField("<TableSummary>", false, new ReplacementFieldSection[]
                {
                    table
                })
            };

            return f;
        }
    }
}
