/*
 * Builds the placeholder values for a detailed-workings document in two stages. First a
 * company-level profit is taxed across three bands. Then each director's share of the AFD6 amount
 * is taxed personally across three income bands. GenerateFields is the entry point: slot 0 gets
 * the company-level fields, each director gets a slot of personal fields, and the last slot gets a
 * summary table. That table is built from figures each director pass hands back through out
 * parameters. Figures come from the SolutionHedgeFundFomulas instance made in the constructor and
 * from rates and thresholds on Page; formatting and before-tax fields come from BaseDetailed.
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
    class DetailedHedgeFund : BaseDetailed
    {
        /// <summary>
        /// Created once from Page and read by both the company-level and the per-director steps, so
        /// both see the same AFD6 value.
        /// </summary>
        private SolutionHedgeFundFomulas _formulas;

        public DetailedHedgeFund(ClientPage clientPage, IllustrationPage page, string currencySymbol) : base(clientPage, page, currencySymbol)
        {
            _formulas = new SolutionHedgeFundFomulas(Page);
        }

        public override ReplacementField[][] GenerateFields()
        {
            // Slot layout: 0 holds the company-level fields, 1 to Page.Directors the per-director
            // fields, and Page.Directors + 1 the summary. With two directors that is four slots, 0
            // to 3.
            ReplacementField[][] fields = new ReplacementField[Page.Directors + 2][];
            ReplacementField[] masterFields = CreateMasterFields();

            int index = 0;
            double[][] summaries = new double[Page.Directors][];
            // Each director writes to slot 1 + index and to summaries[index], so
            // Page.DataEntry.Directors must hold no more entries than Page.Directors.
            foreach (Director director in Page.DataEntry.Directors)
            {
                double extraIncomeTaxL = 0;
                double thirdPartyL = 0;
                double netAmountL = 0;
                ReplacementField[] row = CreateDirectorFields(director, index, out extraIncomeTaxL, out thirdPartyL, out netAmountL);
                fields[1 + index] = row;

                // Stored by position as extra income tax, third-party fee, net amount;
                // CreateSummaryFields reads them back as indexes 0, 1 and 2.
                summaries[index] = new double[] { extraIncomeTaxL, thirdPartyL, netAmountL };
                index++;
            }
            ReplacementField[] summaryFields = CreateSummaryFields(summaries);
            fields[Page.Directors + 1] = summaryFields;

            // No earlier step reads slot 0, so filling it last does not change the result.
            fields[0] = masterFields;
            return fields;
        }

        /// <summary>
        /// Starts from PBDS1, subtracts LDS1, LENW1, AFD6 and EOFFTP6 to reach e13, taxes e13 in
        /// three bands and reports e16 as e13 less that tax.
        /// </summary>
        private ReplacementField[] CreateMasterFields()
        {
            double e6 = _formulas.PBDS1();
            // Deductions are held as negative numbers so each subtotal is a plain sum and the
            // document shows them with their sign.
            double e7 = -_formulas.LDS1();
            double e8 = -_formulas.LENW1();
            double e9 = e6 + e7 + e8;
            double e11 = -_formulas.AFD6();
            double e12 = -_formulas.EOFFTP6();
            double e13 = e9 + e11 + e12;
            // Splits e13 into the part up to CTProfitSmall, the slice up to CTProfitBig and the
            // rest. With e13 = 300,000, CTProfitSmall = 50,000 and CTProfitBig = 250,000: sc =
            // 50,000, mr = min(250,000, 200,000) = 200,000, fc = 50,000, and i10 = 300,000 again.
            // A negative e13 falls wholly into sc with mr and fc at 0, so l10 is then negative.
            double sc = Math.Min(e13, Page.CTProfitSmall);
            double mr = Math.Min(Math.Max(e13 - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);
            double fc = Math.Max(e13 - Page.CTProfitBig, 0);
            double i10 = sc + mr + fc;
            double k6 = Page.CTSmall;
            double k7 = Page.MRTaxRate;
            double k8 = Page.CTFull;
            // Each band is taxed at its own rate; l10 sums the three and e15 is its negation, so
            // e16 is e13 after tax.
            double l6 = sc * k6;
            double l7 = mr * k7;
            double l8 = fc * k8;
            double l10 = l6 + l7 + l8;
            double e15 = -l10;
            double e16 = e13 + e15;

            // Tags must match the template's placeholders. Rates go through FormatPercent and
            // amounts through Format, and the l10 total is published under <Formulas16L15>.
            ReplacementField[] masterFields = new ReplacementField[]
            {
                new ReplacementField("<BusinessName>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", ClientPage.Name) }),
                new ReplacementField("<Formulas16E6>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e6)) }),
                new ReplacementField("<Formulas16E7>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e7)) }),
                new ReplacementField("<Formulas16E8>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e8)) }),
                new ReplacementField("<Formulas16E9>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e9)) }),
                new ReplacementField("<Formulas16E11>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e11)) }),
                new ReplacementField("<Formulas16E12>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e12)) }),
                new ReplacementField("<Formulas16E13>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e13)) }),
                new ReplacementField("<Formulas16E15>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e15)) }),
                new ReplacementField("<Formulas16E16>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e16)) }),
                new ReplacementField("<currency>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", CurrencySymbol) }),
                new ReplacementField("<Formulas16I6>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(sc)) }),
                new ReplacementField("<Formulas16I7>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(mr)) }),
                new ReplacementField("<Formulas16I8>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(fc)) }),
                new ReplacementField("<Formulas16I10>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(i10)) }),
                new ReplacementField("<Formulas16K6>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", FormatPercent(k6)) }),
                new ReplacementField("<Formulas16K7>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", FormatPercent(k7)) }),
                new ReplacementField("<Formulas16K8>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", FormatPercent(k8)) }),
                new ReplacementField("<Formulas16L6>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(l6)) }),
                new ReplacementField("<Formulas16L7>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(l7)) }),
                new ReplacementField("<Formulas16L8>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(l8)) }),
                new ReplacementField("<Formulas16L15>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(l10)) }),
            };

            return masterFields;
        }

        /// <summary>
        /// Computes one director's personal figures and returns the base class's before-tax fields
        /// followed by this director's fields. e54, e56 and e58 return the extra tax, the
        /// third-party fee and the net amount for the summary.
        /// </summary>
        private ReplacementField[] CreateDirectorFields(Director director, int index, out double e54, out double e56, out double e58)
        {
            double beforeTax = 0;
            // beforeTax is the base class's figure for this director; the extra tax e53 is
            // measured against it.
            List<ReplacementField> beforeTaxFields = GenerateBeforeTaxFields(director, out beforeTax);

            // Only the first director's block carries the section title, so the heading appears
            // once.
            string titleRow = index == 0 ? "Personal tax liabilities on Alpha Index trades" : "";

            // e41 is the director's share of AFD6 and e42 that share scaled by PerContractVal.
            // Taxable income e43 uses e42, while the fee and net amount below use e41.
            double e41 = _formulas.AFD6() * director.GetPercentageOfShares();
            double e42 = e41 * Page.PerContractVal;
            double e43 = director.SalaryAlreadyPaid + director.OtherTaxableIncome + e42;

            int ac = 2;
            double d16 = e43;
            double e16 = 0;
            // The allowance ITPA is cut by half of the income above AllAdd until it reaches 0.
            // With ITPA = 10,000 and AllAdd = 100,000: income of 90,000 keeps 10,000, income of
            // 110,000 keeps 5,000, and 120,000 or more keeps 0.
            if (d16 < Page.AllAdd) e16 = Page.ITPA;
            else if ((d16 - Page.AllAdd) / 2 < Page.ITPA) e16 = Page.ITPA - (d16 - Page.AllAdd) / 2;
            else e16 = Page.ITPA - Page.ITPA;

            // Made negative so adding it to d16 deducts the allowance.
            e16 = 0 - Math.Abs(e16);

            double d17 = d16 + e16;
            // Income below the allowance would go negative; it is floored at 0 so no band receives
            // a negative amount.
            double d18 = d17 < 0 ? 0 : d17;
            // d19 is the part up to ITHighBand, d20 the part from there up to ITAddBand, and d21
            // the part above ITAddBand. With d18 = 150,000, ITHighBand = 40,000 and ITAddBand =
            // 125,000: d19 = 40,000, d20 = min(110,000, 85,000) = 85,000, d21 = 25,000.
            double d19 = d18 < Page.ITHighBand ? d18 : Page.ITHighBand;
            // Each band's tax is rounded to ac (two) decimals and passed through float before
            // being kept as a double.
            double e19 = (float)Math.Round(Page.ITBasic * d19, ac);
            double d20 = (d18 - d19) < Page.ITAddBand - Page.ITHighBand ? d18 - d19 : Page.ITAddBand - Page.ITHighBand;
            double e20 = (float)Math.Round(Page.ITHigher * d20, ac);
            double d21 = d18 > Page.ITAddBand ? d18 - Page.ITAddBand : 0;
            double e21 = (float)Math.Round(Page.ITAdd * d21, ac);
            double d22 = d19 + d20 + d21;
            double e22 = e19 + e20 + e21;

            // The fee is worked on the unscaled share e41.
            double e55 = CalThirdPartyPersonalFee(director, e41);
            // Tax beyond what the before-tax figure already carried; negative when beforeTax
            // exceeds e22.
            double e53 = e22 - beforeTax;

            e54 = e53;
            e56 = e55;
            // What the director keeps: the share e41 less the extra tax and the fee.
            e58 = e41 - e53 - e55;

            

            // <Formulas16E41> shows the scaled share e42 and <Formulas16E45> the floored taxable
            // amount d18.
            ReplacementField[] directorFields = new ReplacementField[]
            {
                new ReplacementField("<SectionTitle>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", titleRow) }),
                new ReplacementField("<Formulas16E41>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e42)) }),
               
                new ReplacementField("<Formulas16E44>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e16)) }),
                new ReplacementField("<Formulas16E45>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(d18)) }),
              
                new ReplacementField("<Formulas16D47>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(d19)) }),
                new ReplacementField("<Formulas16D48>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(d20)) }),
                new ReplacementField("<Formulas16D49>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(d21)) }),
                new ReplacementField("<Formulas16E47>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e19)) }),
                new ReplacementField("<Formulas16E48>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e20)) }),
                new ReplacementField("<Formulas16E49>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e21)) }),
                new ReplacementField("<Formulas16E51>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e22)) }),

                new ReplacementField("<Formulas16E54>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e54)) }),
                new ReplacementField("<Formulas16E56>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e56)) }),
                new ReplacementField("<Formulas16E58>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", Format(e58)) }),
            };

            // The before-tax fields come first in the returned array, then this director's fields.
            beforeTaxFields.AddRange(directorFields);

            return beforeTaxFields.ToArray();
        }

        /// <summary>
        /// Builds one table with a header row, a row per director and a totals row, from the
        /// positional values GenerateFields stored.
        /// </summary>
        private ReplacementField[] CreateSummaryFields(double[][] summaries)
        {
            // Rows run from 0 for headers, through 1 to Page.Directors for directors, to
            // Page.Directors + 1 for totals. Column 0 holds names and columns 1 to 3 the amounts;
            // the header's column 0 stays unset.
            TableReplacementFieldSection table = new TableReplacementFieldSection(Page.Directors + 2, 4);
            table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Right);
            table[0, 2] = new TableReplacementFieldSectionCell("Third party personal fees", true, TableReplacementFieldSectionCell.CellAlignment.Right);
            table[0, 3] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Right);

            double extraIncomeTotalL = 0;
            double thirdPartyTotal = 0;
            double netAmountTotal = 0;
            for (int i = 0; i < Page.DataEntry.Directors.Length; i++)
            {
                // An entry that is missing or has fewer than three values is skipped. Its row
                // stays unset and it adds nothing to the totals.
                if (summaries.Length > i)
                {
                    if (summaries[i].Length > 2)
                    {
                        Director director = Page.DataEntry.Directors[i];
                        double extraIncomeTax = summaries[i][0];
                        double thirdParty = summaries[i][1];
                        double netAmount = summaries[i][2];

                        table[i + 1, 0] = new TableReplacementFieldSectionCell(director.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
                        table[i + 1, 1] = new TableReplacementFieldSectionCell(Format(extraIncomeTax), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
                        table[i + 1, 2] = new TableReplacementFieldSectionCell(Format(thirdParty), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
                        table[i + 1, 3] = new TableReplacementFieldSectionCell(Format(netAmount), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);

                        extraIncomeTotalL += extraIncomeTax;
                        thirdPartyTotal += thirdParty;
                        netAmountTotal += netAmount;
                    }
                }
            }

            // The totals row always sits at Page.Directors + 1, however many director rows were
            // filled.
            table[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell("Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, TintColor);
            table[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(Format(extraIncomeTotalL), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
            table[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(Format(thirdPartyTotal), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
            table[Page.Directors + 1, 3] = new TableReplacementFieldSectionCell(Format(netAmountTotal), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);

            // Repeats <BusinessName> and <currency> so the summary section can fill them on its
            // own.
            return new ReplacementField[] {
                new ReplacementField("<BusinessName>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", ClientPage.Name) }),
                new ReplacementField("<currency>", false, new ReplacementFieldSection[]{ new ParaReplacementFieldSection("", CurrencySymbol) }),
                new ReplacementField("<TableSummary>", false, new ReplacementFieldSection[]{ table })
            };
        }

        /// <summary>
        /// Returns the allowance as a negative amount. Below AllAdd it is the full -ITPA; above
        /// AllAdd, half the excess is taken off ITPA, capped so the result stays between -ITPA and
        /// 0. With ITPA = 10,000, AllAdd = 100,000 and income of 110,000 it returns -5,000.
        /// </summary>
        private double LessPersonalAllowance(double taxableIncomeTotal)
        {
            if (taxableIncomeTotal < Page.AllAdd)
                return -Page.ITPA;

            return -(Page.ITPA - Math.Min((taxableIncomeTotal - Page.AllAdd) / 2, Page.ITPA));
        }

        /// <summary>
        /// Charges AlchemyInd on the distribution, but never on less than MinAlchemyCon. With
        /// MinAlchemyCon = 1,000 and AlchemyInd = 0.1, 5,000 gives 500 and 500 gives the minimum of
        /// 100. A value equal to MinAlchemyCon takes the second branch and gives the same result.
        /// </summary>
        private double CalThirdPartyPersonalFee(Director director, double availableDistribution)
        {
            if (availableDistribution > Page.MinAlchemyCon)
            {
                return Page.AlchemyInd * availableDistribution;
            }
            return Page.MinAlchemyCon * Page.AlchemyInd;
        }



    }
}
