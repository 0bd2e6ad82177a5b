/*
 * Builds the replacement fields for a detailed workings page: a company-level corporation tax
 * block, one personal tax block per director and a closing summary table. GenerateFields calls
 * CreateMasterFields once, then CreateDirectorFields for each director in order. Each director
 * call hands back its extra tax, third-party fee and net amount through out parameters. Those
 * triples are gathered into an array that CreateSummaryFields turns into table rows and totals.
 * Every figure comes from the base class's Page and from a SolutionHedgeFundFomulas object built
 * over that same Page.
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
    class DetailedHedgeFund : BaseDetailed
    {
        private SolutionHedgeFundFomulas _formulas;
        public DetailedHedgeFund(ClientPage clientPage, IllustrationPage page, string currencySymbol) : base (clientPage, page, currencySymbol) { _formulas = new SolutionHedgeFundFomulas(Page); }

        /// <summary>
        /// Returns Page.Directors + 2 field sets. Slot 0 is the master block, slots 1 to
        /// Page.Directors hold each director's block in DataEntry order, and the last slot is the
        /// summary.
        /// </summary>
        public override ReplacementField[][] GenerateFields()
        {
            ReplacementField[][] result = new ReplacementField[Page.Directors + 2][];
            //Page 16
            ReplacementField[] masterFields = CreateMasterFields();

            int count = 0;
            double[][] sumArr = new double[Page.Directors][];
            // Assumes Page.DataEntry.Directors holds exactly Page.Directors entries. More would
            // index past the end of result and sumArr, and fewer would leave trailing slots null.
            foreach(Director d in Page.DataEntry.Directors)
            {
                double extraTaxLiabilities = 0;
                double thirdPartyFee = 0;
                double netPersonal = 0;
                ReplacementField[] directorFields = CreateDirectorFields(d, count, out extraTaxLiabilities, out thirdPartyFee, out netPersonal);
                result[1 + count] = directorFields;
                // CreateSummaryFields reads each triple back by index: 0 is extra tax, 1 is fee, 2
                // is net amount.
                sumArr[count] = new double[] { extraTaxLiabilities, thirdPartyFee, netPersonal };
                count++;
            }

            ReplacementField[] summaryFields = CreateSummaryFields(sumArr);
            result[Page.Directors + 1] = summaryFields;

            result[0] = masterFields;
            return result;
        }

        /// <summary>
        /// Works out the company figure after deductions, splits it across three corporation tax
        /// bands and taxes each band at its own rate. It returns a placeholder for every step so
        /// the page can show the whole working.
        /// </summary>
        private ReplacementField[] CreateMasterFields()
        {
            //Page 16

            double e6 = _formulas.PBDS1();
            // Deductions are negated here so every line on the page is added; e9 is the plain sum
            // of e6, e7 and e8.
            double e7 = -_formulas.LDS1();
            double e8 = -_formulas.LENW1();
            double e9 = e6 + e7 + e8;
            // AFD6 is subtracted at company level here and is the same amount CreateDirectorFields
            // shares among directors.
            double e11 = -_formulas.AFD6();
            double e12 = -_formulas.EOFFTP6();
            double e13 = (e9 + e11 + e12);

            //table
            double eA = (Math.Min(e13, Page.CTProfitSmall));
            // eA is the slice up to CTProfitSmall, eB the slice between CTProfitSmall and
            // CTProfitBig, and eC the part above CTProfitBig. With thresholds 50,000 and 250,000
            // and e13 = 300,000, this gives eA = 50,000, eB = 200,000 and eC = 50,000. A negative
            // e13 falls entirely into eA, so eB and eC stay zero.
            double eB = Math.Min(Math.Max(e13 - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);
            double eC = Math.Max(e13 - Page.CTProfitBig, 0);
            // Provided CTProfitBig is at least CTProfitSmall, eD always equals e13.
            double eD = eA + eB + eC;

            double eE = Page.CTSmall;
            double eF = Page.MRTaxRate;
            double eG = Page.CTFull;

            double eH = eA * eE;
            double eI = eB * eF;
            double eJ = eC * eG;

            double eK = eH + eI + eJ;
            // Tax is shown negated, so e16 is e13 plus e15, the amount left after corporation tax;
            // a negative e13 makes eK negative too.
            double e15 = -eK;
            double e16 = e13 + e15;

            return new ReplacementField[]
            {
                new ReplacementField("<BusinessName>", false,
                    new ParaReplacementFieldSection("", ClientPage.Name)),
                new ReplacementField("<Formulas16E6>", false,
                    new ParaReplacementFieldSection("", Format(e6))),
                new ReplacementField("<Formulas16E7>", false,
                    new ParaReplacementFieldSection("", Format(e7))),
                new ReplacementField("<Formulas16E8>", false,
                    new ParaReplacementFieldSection("", Format(e8))),
                new ReplacementField("<Formulas16E9>", false,
                    new ParaReplacementFieldSection("", Format(e9))),
                new ReplacementField("<Formulas16E11>", false,
                    new ParaReplacementFieldSection("", Format(e11))),
                new ReplacementField("<Formulas16E12>", false,
                    new ParaReplacementFieldSection("", Format(e12))),
                new ReplacementField("<Formulas16E13>", false,
                    new ParaReplacementFieldSection("", Format(e13))),
                new ReplacementField("<Formulas16E15>", false,
                    new ParaReplacementFieldSection("", Format(e15))),
                new ReplacementField("<Formulas16E16>", false,
                    new ParaReplacementFieldSection("", Format(e16))),
                new ReplacementField("<currency>", false,
                    new ParaReplacementFieldSection("", CurrencySymbol)),
                new ReplacementField("<Formulas16I6>", false,
                    new ParaReplacementFieldSection("", Format(eA))),
                new ReplacementField("<Formulas16I7>", false,
                    new ParaReplacementFieldSection("", Format(eB))),
                new ReplacementField("<Formulas16I8>", false,
                    new ParaReplacementFieldSection("", Format(eC))),
                new ReplacementField("<Formulas16I10>", false,
                    new ParaReplacementFieldSection("", Format(eD))),
                new ReplacementField("<Formulas16K6>", false,
                    new ParaReplacementFieldSection("", FormatPercent(eE))),
                new ReplacementField("<Formulas16K7>", false,
                    new ParaReplacementFieldSection("", FormatPercent(eF))),
                new ReplacementField("<Formulas16K8>", false,
                    new ParaReplacementFieldSection("", FormatPercent(eG))),
                new ReplacementField("<Formulas16L6>", false,
                    new ParaReplacementFieldSection("", Format(eH))),
                new ReplacementField("<Formulas16L7>", false,
                    new ParaReplacementFieldSection("", Format(eI))),
                new ReplacementField("<Formulas16L8>", false,
                    new ParaReplacementFieldSection("", Format(eJ))),
                new ReplacementField("<Formulas16L15>", false,
                    new ParaReplacementFieldSection("", Format(eK)))
            };
        }

        /// <summary>
        /// Computes one director's income tax on salary, other income and their scaled share of
        /// AFD6. Returns the base class's before-tax fields followed by this working's fields. Out
        /// values: e54 is the extra tax, e56 the third-party fee, e58 the net amount.
        /// </summary>
        private ReplacementField[] CreateDirectorFields(Director director, int index, out double e54, out double e56, out double e58)
        {
            double e40 = 0;

            // The base call fills e40, which is later subtracted from this working's total tax to
            // give the extra tax.
            var list = GenerateBeforeTaxFields(director, out e40);

            // Only the first director's block gets a non-empty heading.
            string title = (index == 0) ? "Personal tax liabilities on Alpha Index trades" : "";

            // e41 is this director's part of AFD6 by shareholding. e42 scales it by
            // PerContractVal, and e42, not e41, enters taxable income.
            double e41 = _formulas.AFD6() * director.GetPercentageOfShares();
            double e42 = e41 * Page.PerContractVal;
            double e43 = director.SalaryAlreadyPaid + director.OtherTaxableIncome + e42;
            double e47 = 0;
            double e48 = 0;
            int sigFig = 2;
            double e46 = e43;
            double e44 = 0;
            // Personal allowance taper: the full ITPA below AllAdd, then reduced by half of every
            // amount above AllAdd until it reaches zero. With ITPA 10,000 and AllAdd 100,000, an
            // income of 110,000 keeps 10,000 − 5,000 = 5,000, and any income from 120,000 up keeps
            // nothing.
            if (e46 < Page.AllAdd) {
                e44 = Page.ITPA;
            }
            else {
                if ((e46 - Page.AllAdd) / 2d < Page.ITPA)
                {
                    e44 = Page.ITPA - (e46 - Page.AllAdd) / 2d;
                }
                else
                {
                    e44 = (Page.ITPA - Page.ITPA);
                }
            }
            // Making the allowance negative means adding it to e46 subtracts it; a negative result
            // is then floored at zero.
            e44 = -Math.Abs(e44);
            double e45 = (e46 + e44);

            if (e45 < 0)
                e45 = 0;

            // Bands are measured on the post-allowance figure e45. eA1 runs up to ITHighBand at
            // ITBasic, eB1 up to ITAddBand at ITHigher, and eC1 above ITAddBand at ITAdd. eB1 and
            // eC1 stay zero until e45 passes ITHighBand.
            double eA1 = 0;
            if (e45 < Page.ITHighBand) {
                eA1 = e45;
            }
            else {
                eA1 = Page.ITHighBand;
			}
            // sigFig is the number of decimal places passed to Math.Round, so each band's tax is
            // rounded to two decimals before being summed into e48.
            double e47a = (float)Math.Round(Page.ITBasic * eA1, sigFig);

            double eB1 = 0;
            if ((e45-eA1) < (Page.ITAddBand - Page.ITHighBand)) {
                eB1 = e45 - eA1;
			}
            else {
                eB1 = (Page.ITAddBand - Page.ITHighBand);
			}
            double e48a = (float)Math.Round(Page.ITHigher * eB1, sigFig);

            double eC1 = 0;
            if (e45 > Page.ITAddBand) {
                eC1 = e45 - Page.ITAddBand;
			}
            else {
                eC1 = 0;
			}
            double e49 = (float)Math.Round(Page.ITAdd * eC1, sigFig);
            e47 = eA1 + eB1 + eC1;
            e48 = e47a + e48a + e49;

            // The fee is based on the unscaled share e41, not on e42.
            double e55 = CalThirdPartyPersonalFee(director, e41);

            // e48 is the tax including this income, and e40 comes from the base working, so e53 is
            // the additional tax this income causes.
            double e53 = e48 - e40;
            e54 = e53;
            e56 = e55;
            // The net amount is the share e41 less both the extra tax and the fee.
            e58 = e41 - e53 - e55;

            // The E41 tag carries e42 and the E51 tag carries e48, so tag names do not always
            // match variable names.
            ReplacementField[] fields = new ReplacementField[]
            {
                new ReplacementField("<SectionTitle>", false,
                    new ParaReplacementFieldSection("", title)),
                new ReplacementField("<Formulas16E41>", false,
                    new ParaReplacementFieldSection("", Format(e42))),
                new ReplacementField("<Formulas16E44>", false,
                    new ParaReplacementFieldSection("", Format(e44))),
                new ReplacementField("<Formulas16E45>", false,
                    new ParaReplacementFieldSection("", Format(e45))),
                new ReplacementField("<Formulas16D47>", false,
                    new ParaReplacementFieldSection("", Format(eA1))),
                new ReplacementField("<Formulas16D48>", false,
                    new ParaReplacementFieldSection("", Format(eB1))),
                new ReplacementField("<Formulas16D49>", false,
                    new ParaReplacementFieldSection("", Format(eC1))),
                new ReplacementField("<Formulas16E47>", false,
                    new ParaReplacementFieldSection("", Format(e47a))),
                new ReplacementField("<Formulas16E48>", false,
                    new ParaReplacementFieldSection("", Format(e48a))),
                new ReplacementField("<Formulas16E49>", false,
                    new ParaReplacementFieldSection("", Format(e49))),
                new ReplacementField("<Formulas16E51>", false,
                    new ParaReplacementFieldSection("", Format(e48))),
                new ReplacementField("<Formulas16E54>", false,
                    new ParaReplacementFieldSection("", Format(e54))),
                new ReplacementField("<Formulas16E56>", false,
                    new ParaReplacementFieldSection("", Format(e56))),
                new ReplacementField("<Formulas16E58>", false,
                    new ParaReplacementFieldSection("", Format(e58)))
            };
            list.AddRange(fields);
            return list.ToArray();
        }

        /// <summary>
        /// Builds the summary from the per-director triples: a header row, one row per director and
        /// a totals row, plus business name and currency placeholders.
        /// </summary>
        private ReplacementField[] CreateSummaryFields(double[][] summaries)
        {
            var table = new TableReplacementFieldSection(Page.Directors + 2, 4);
            table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Centre);
            table[0, 2] = new TableReplacementFieldSectionCell("Third party personal fees", true, TableReplacementFieldSectionCell.CellAlignment.Centre);
            table[0, 3] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Centre);

            double y1 = 0;
            double y2 = 0;
            double y3 = 0;
            for (int i = 0; i < Page.DataEntry.Directors.Length; i++)
            {
                // A director with no triple, or fewer than three values, gets an empty row and
                // adds nothing to the totals.
                if (summaries.Length > i)
                {
                    if (summaries[i].Length > 2)
                    {
                        Director d = Page.DataEntry.Directors[i];
                        double x1 = summaries[i][0];
                        double x2 = summaries[i][1];
                        double x3 = summaries[i][2];

                        table[i + 1, 0] = new TableReplacementFieldSectionCell(d.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
                        table[i + 1, 1] = new TableReplacementFieldSectionCell(Format(x1), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);
                        table[i + 1, 2] = new TableReplacementFieldSectionCell(Format(x2), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);
                        table[i + 1, 3] = new TableReplacementFieldSectionCell(Format(x3), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);

                        y1 += x1;
                        y2 += x2;
                        y3 += x3;
                    }
                }
            }
            table[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell("Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, TintColor);
            table[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(Format(y1), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);
            table[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(Format(y2), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);
            table[Page.Directors + 1, 3] = new TableReplacementFieldSectionCell(Format(y3), true, TableReplacementFieldSectionCell.CellAlignment.Centre, TintColor);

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

        /// <summary>
        /// Returns the allowance as a negative amount, using the same taper as the inline e44
        /// working. Below AllAdd it gives −ITPA; otherwise −(ITPA − min(half the excess, ITPA)),
        /// which is zero once half the excess reaches ITPA.
        /// </summary>
        private double LessPersonalAllowance(double taxableIncomeTotal)
        {
            if (taxableIncomeTotal < Page.AllAdd)
                return -Page.ITPA;
            return -(Page.ITPA - Math.Min((taxableIncomeTotal - Page.AllAdd) / 2d, Page.ITPA));
        }

        /// <summary>
        /// The fee is AlchemyInd times the distribution, with MinAlchemyCon as the smallest base.
        /// With AlchemyInd 0.1 and MinAlchemyCon 5,000, a distribution of 8,000 gives 800, and one
        /// of 3,000 still gives 500.
        /// </summary>
        private double CalThirdPartyPersonalFee(Director director, double availableDistribution)
        {
            if(availableDistribution > Page.MinAlchemyCon)
            {
                return Page.AlchemyInd * availableDistribution;
            }
            else
            {
                return Page.MinAlchemyCon * Page.AlchemyInd;
            }
        }
    }
}
