/*
 * Builds the replacement fields for a detailed bonus workings document. GenerateFields first gets
 * company-level corporation tax figures from CreateMasterFields. It then runs CreateDirectorFields
 * once per director in DataEntry.Directors, and each run hands back that director's extra income
 * tax, extra employee NIC and net receipt. CreateSummaryFields turns those triples into a totals
 * table. Amounts come from a SolutionBonusFomulas instance built over the same page, together with
 * rates and thresholds read from the page.
 */
using System;
using System.Collections.Generic;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions;
using App.RP.Common.Externals;
using Lib.Common.PDF;
using Lib.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.DetailedWorkings
{
    class DetailedBonus : BaseDetailed
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor over the same IllustrationPage, and shared by the master
        /// and per-director calculations.
        /// </summary>
        private SolutionBonusFomulas _formulas;

        #endregion

        #region Ctor and generator

        public DetailedBonus(ClientPage clientPage, IllustrationPage page, string currencySymbol)
            : base(clientPage, page, currencySymbol)
        {
            _formulas = new SolutionBonusFomulas(page);
        }

        /// <summary>
        /// Returns Page.Directors + 2 field sets: slot 0 holds the master figures, slots 1 to n
        /// hold one set per director, and the last slot holds the summary. The loops walk
        /// DataEntry.Directors, so its length is expected to equal Page.Directors.
        /// </summary>
        public override ReplacementField[][] GenerateFields()
        {
            ReplacementField[][] fieldsArray = new ReplacementField[this.Page.Directors + 2][];
            ReplacementField[] masterCalcFields = CreateMasterFields();

            int iDir = 0;
            // Each row holds the director's extra income tax, extra NIC and net amount, in that
            // order, which is the order CreateSummaryFields reads them.
            double[][] lastColumnTAL = new double[this.Page.Directors][];
            foreach (Director director in this.Page.DataEntry.Directors)
            {
                double t, u, v;
                ReplacementField[] directorFields = this.CreateDirectorFields(director, iDir, out t, out u, out v);
                fieldsArray[1 + iDir] = directorFields;
                lastColumnTAL[iDir] = new double[] { t, u, v };
                iDir++;
            }

            ReplacementField[] summaryFields = this.CreateSummaryFields(lastColumnTAL);
            fieldsArray[this.Page.Directors + 1] = summaryFields;


            fieldsArray[0] = masterCalcFields;

            return fieldsArray;
        }

        /// <summary>
        /// Derives profit after corporation tax. E6 less the deductions in E7 and E8 gives E9, and
        /// the further deductions in E11 and E12 give E13. E13 is then split across three rate
        /// bands, and each band is taxed at its own rate.
        /// </summary>
        private ReplacementField[] CreateMasterFields()
        {
            double E6 = _formulas.PBDS1();
            double E7 = -_formulas.LDS1();
            double E8 = -_formulas.LENW1();
            double E9 = E6 + E7 + E8;
            double E11 = -_formulas.LB2(-1);
            double E12 = -_formulas.LEN2();
            double E13 = E9 + E11 + E12;
            // Bands: I6 is profit up to CTProfitSmall, I7 is profit between CTProfitSmall and
            // CTProfitBig, and I8 is profit above CTProfitBig. For example, with thresholds of
            // 50000 and 250000 and E13 = 100000, the bands are I6 = 50000, I7 = 50000 and I8 = 0.
            // A negative E13 lands entirely in I6, while I7 and I8 are clamped to 0.
            double I6 = Math.Min(E13, this.Page.CTProfitSmall);
            double I7 = Math.Min(Math.Max(E13 - this.Page.CTProfitSmall, 0.0), this.Page.CTProfitBig - this.Page.CTProfitSmall);
            double I8 = Math.Max(E13 - this.Page.CTProfitBig, 0.0);
            double I10 = I6 + I7 + I8;
            double K6 = this.Page.CTSmall;
            double K7 = this.Page.MRTaxRate;
            double K8 = this.Page.CTFull;
            // Each band's tax is its band amount times its rate. E15 carries the total band tax
            // L10 as a deduction, so E16 is profit after that tax.
            double L6 = I6 * K6;
            double L7 = I7 * K7;
            double L8 = I8 * K8;
            double L10 = L6 + L7 + L8;
            double E15 = -L10;
            double E16 = E13 + E15;

            // The tag names follow the worksheet cells rather than the variables: L10 is published
            // under <Formulas13L15>. Rates are passed through FormatPercent and amounts through
            // Format.
            return new[]
            {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", this.ClientPage.Name)),

                new ReplacementField("<Formulas13E6>", false, new ParaReplacementFieldSection("", Format(E6))),
                new ReplacementField("<Formulas13E7>", false, new ParaReplacementFieldSection("", Format(E7))),
                new ReplacementField("<Formulas13E8>", false, new ParaReplacementFieldSection("", Format(E8))),
                new ReplacementField("<Formulas13E9>", false, new ParaReplacementFieldSection("", Format(E9))),
                new ReplacementField("<Formulas13E11>", false, new ParaReplacementFieldSection("", Format(E11))),
                new ReplacementField("<Formulas13E12>", false, new ParaReplacementFieldSection("", Format(E12))),
                new ReplacementField("<Formulas13E13>", false, new ParaReplacementFieldSection("", Format(E13))),
                new ReplacementField("<Formulas13E15>", false, new ParaReplacementFieldSection("", Format(E15))),
                new ReplacementField("<Formulas13E16>", false, new ParaReplacementFieldSection("", Format(E16))),


                new ReplacementField("<currency>", false, new ParaReplacementFieldSection("", this.CurrencySymbol)),


                new ReplacementField("<Formulas13I6>", false, new ParaReplacementFieldSection("", Format(I6))),
                new ReplacementField("<Formulas13I7>", false, new ParaReplacementFieldSection("", Format(I7))),
                new ReplacementField("<Formulas13I8>", false, new ParaReplacementFieldSection("", Format(I8))),
                new ReplacementField("<Formulas13I10>", false, new ParaReplacementFieldSection("", Format(I10))),

                new ReplacementField("<Formulas13K6>", false, new ParaReplacementFieldSection("", FormatPercent(K6))),
                new ReplacementField("<Formulas13K7>", false, new ParaReplacementFieldSection("", FormatPercent(K7))),
                new ReplacementField("<Formulas13K8>", false, new ParaReplacementFieldSection("", FormatPercent(K8))),

                new ReplacementField("<Formulas13L6>", false, new ParaReplacementFieldSection("", Format(L6))),
                new ReplacementField("<Formulas13L7>", false, new ParaReplacementFieldSection("", Format(L7))),
                new ReplacementField("<Formulas13L8>", false, new ParaReplacementFieldSection("", Format(L8))),
                new ReplacementField("<Formulas13L15>", false, new ParaReplacementFieldSection("", Format(L10))),

            };
        }

        /// <summary>
        /// Works out the personal tax cost of the bonus for one director. GenerateBeforeTaxFields
        /// supplies D48, the tax before the bonus. The bonus is added to salary already paid and
        /// other taxable income, and tax is recomputed on that total. e54 is the difference between
        /// the two tax figures, e56 is the extra NIC, and e58 is what remains of the gross bonus.
        /// </summary>
        private ReplacementField[] CreateDirectorFields(Director director, int index, out double e54, out double e56, out double e58)
        {
            double D48;
            List<ReplacementField> fields = this.GenerateBeforeTaxFields(director, out D48);
            double C11 = _formulas.GrossBonus(director, this.Page.Distribute);
            double D57 = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
            double D58 = D57 + C11;
            double D60 = D58;
            // Tapered allowance, stored as a negative figure. Below AllAdd, the full ITPA applies.
            // Above AllAdd, ITPA is reduced by half the excess, and the reduction is capped at
            // ITPA. For example, with ITPA 12570, AllAdd 100000 and income 110000, the reduction
            // is 5000, so D59 = -7570. From AllAdd + 2 × ITPA upward the allowance is zero.
            double D59 = -(D60 < this.Page.AllAdd ? this.Page.ITPA : this.Page.ITPA - Math.Min((D60 - this.Page.AllAdd) / 2.0, this.Page.ITPA));
            // Clamped so that allowance never takes taxable income below zero.
            double D61 = Math.Max(D60 + D59, 0.0);
            // Income bands: C62 is income up to ITHighBand, C63 is income between ITHighBand and
            // ITAddBand, and C64 is income above ITAddBand. For example, with ITHighBand 37700,
            // ITAddBand 125140 and D61 = 50000, the bands are C62 = 37700, C63 = 12300 and C64 =
            // 0.
            double C62 = Math.Min(D61, this.Page.ITHighBand);
            double C63 = Math.Min(D61 - C62, this.Page.ITAddBand - this.Page.ITHighBand);
            double C64 = D61 > this.Page.ITAddBand ? D61 - this.Page.ITAddBand : 0;
            double D62 = this.Page.ITBasic * C62;
            double D63 = this.Page.ITHigher * C63;
            double D64 = this.Page.ITAdd * C64;
            double D66 = D62 + D63 + D64;
            e54 = D66 - D48;
            e56 = _formulas.CalExtraEmployeeNIC(director);
            // The net amount received is the gross bonus less the extra income tax and the extra
            // NIC.
            e58 = C11 - e54 - e56;

            // The section heading is printed only above the first director's block.
            string sectionTitle = index == 0 ? "Personal tax liabilities on bonus" : "";
            // Several tags differ from the variable they carry: <FormulasD60> shows D61, the
            // income after allowance, and <FormulasC29>, <FormulasC22> and <FormulasC31> show e54,
            // e56 and e58.
            ReplacementField[] directorFields = new[]
            {
                new ReplacementField("<SectionTitle>", false, new ParaReplacementFieldSection("", sectionTitle)),
                new ReplacementField("<FormulasC11>", false, new ParaReplacementFieldSection("", Format(C11))),
                new ReplacementField("<FormulasD59>", false, new ParaReplacementFieldSection("", Format(D59))),
                new ReplacementField("<FormulasD60>", false, new ParaReplacementFieldSection("", Format(D61))),
                new ReplacementField("<FormulasC62>", false, new ParaReplacementFieldSection("", Format(C62))),
                new ReplacementField("<FormulasC63>", false, new ParaReplacementFieldSection("", Format(C63))),
                new ReplacementField("<FormulasC64>", false, new ParaReplacementFieldSection("", Format(C64))),
                new ReplacementField("<FormulasD62>", false, new ParaReplacementFieldSection("", Format(D62))),
                new ReplacementField("<FormulasD63>", false, new ParaReplacementFieldSection("", Format(D63))),
                new ReplacementField("<FormulasD64>", false, new ParaReplacementFieldSection("", Format(D64))),
                new ReplacementField("<FormulasD66>", false, new ParaReplacementFieldSection("", Format(D66))),
                new ReplacementField("<FormulasC29>", false, new ParaReplacementFieldSection("", Format(e54))),
                new ReplacementField("<FormulasC22>", false, new ParaReplacementFieldSection("", Format(e56))),
                new ReplacementField("<FormulasC31>", false, new ParaReplacementFieldSection("", Format(e58))),
            };


            // The before-tax fields come first in the returned set, and the bonus workings follow
            // them.
            fields.AddRange(directorFields);

            return fields.ToArray();
        }

        /// <summary>
        /// The table has Directors + 2 rows and 4 columns. Row 0 is the header, with column 0 left
        /// empty. Each director takes row i + 1, and the final row holds the totals. summaries[i]
        /// lines up with DataEntry.Directors[i] because GenerateFields filled it in that same
        /// order.
        /// </summary>
        private ReplacementField[] CreateSummaryFields(double[][] summaries)
        {
            TableReplacementFieldSection table = new TableReplacementFieldSection(this.Page.Directors + 2, 4);
            table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Right);
            table[0, 2] = new TableReplacementFieldSectionCell("Extra employees NIC", true, TableReplacementFieldSectionCell.CellAlignment.Right);
            table[0, 3] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Right);

            // Director rows and the totals row use the base class tint as their background. Header
            // cells have none.
            Color backgroundColor = TintColor;
            double totalBonus = 0;
            double totalExtraTax = 0;
            double totalNet = 0;
            for (int i = 0; i < this.Page.DataEntry.Directors.Length; i++)
            {
                Director director = this.Page.DataEntry.Directors[i];
                double extraTax = summaries[i][0];
                double extraNIC = summaries[i][1];
                double net = summaries[i][2];

                table[i + 1, 0] = new TableReplacementFieldSectionCell(director.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
                table[i + 1, 1] = new TableReplacementFieldSectionCell(Format(extraTax), true, TableReplacementFieldSectionCell.CellAlignment.Right, backgroundColor);
                table[i + 1, 2] = new TableReplacementFieldSectionCell(Format(extraNIC), true, TableReplacementFieldSectionCell.CellAlignment.Right, backgroundColor);
                table[i + 1, 3] = new TableReplacementFieldSectionCell(Format(net), true, TableReplacementFieldSectionCell.CellAlignment.Right, backgroundColor);

                // totalBonus accumulates the extra income tax column and totalExtraTax accumulates
                // the NIC column. These match the totals-row cells they fill.
                totalBonus += extraTax;
                totalExtraTax += extraNIC;
                totalNet += net;
            }

            table[this.Page.Directors + 1, 0] = new TableReplacementFieldSectionCell("Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, backgroundColor);
            table[this.Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(Format(totalBonus), true, TableReplacementFieldSectionCell.CellAlignment.Right, backgroundColor);
            table[this.Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(Format(totalExtraTax), true, TableReplacementFieldSectionCell.CellAlignment.Right, backgroundColor);
            table[this.Page.Directors + 1, 3] = new TableReplacementFieldSectionCell(Format(totalNet), true, TableReplacementFieldSectionCell.CellAlignment.Right, backgroundColor);


            // BusinessName and currency are supplied again because each field set is returned as a
            // separate array.
            return new[]
            {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", this.ClientPage.Name)),
                new ReplacementField("<currency>", false, new ParaReplacementFieldSection("", this.CurrencySymbol)),
                new ReplacementField("<TableSummary>", false, table),
            };
        }

        #endregion
    }
}
