/*
 * Turns calculated solutions, price options and page data into arrays of ReplacementField entries,
 * each pairing a template tag with a paragraph, chart or image section. The two report builders
 * read the solutions list by position into five slots, derive shared tax totals and differences
 * from those slots, and wrap chart series in ChartData. They format every figure through the
 * Format and FormatPercent wrappers. The proposal path runs from the large or small public entry
 * point into InternalProposalFPACompanyFields, which joins common fields, size-specific price
 * fields and the extras from ProposalExtraFields into one array. All members are static and keep
 * no state between calls, so each call builds fresh arrays and reads DateTime.Now anew for the
 * <Date> tag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using AF.Common;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using Lib.Common;
using Lib.Common.Pages;
using Lib.Common.PDF;
using Lib.Common.PDF.Chart;

namespace App.RP.Common.Internals
{
    /// <summary>
    /// Some repetive code needed for things that should be *functions*
    /// </summary>
    internal partial class ReportFieldReplacer
    {

        /// <summary>
        /// Builds the tag-to-value list for the solutions report. It needs at least three solutions
        /// and at least one price option. Positions 3 and 4 are optional.
        /// </summary>
        public static ReplacementField[] YourSolutionsReplacementFields(ClientPage clientPage, IApplicationInterface ai, IllustrationPage page, IList<PriceOption> priceOptions, IList<Solution> solutions)
        {
            // Each position in the list is read as a fixed solution. Reordering the list moves
            // every figure onto the wrong tags.
            Solution solE = solutions[0];
            // solutions[1] supplies the bonus figures, including all four parts of totalBonusVal,
            // so it is the reference for every TS tag below.
            Solution solG = solutions[1];
            // solutions[2] supplies the dividend figures. It is the last position read by index
            // without a count check, which is why the list must hold three or more entries.
            Solution solI = solutions[2];
            // When the list has fewer than four or five entries, a freshly constructed Solution
            // stands in. Their tags are then filled from that object rather than causing an index
            // error.
            Solution solK = new Solution();
            Solution solM = new Solution();
            if (solutions.Count > 3) { solK = solutions[3]; }
            // Entries beyond index 4 are not read into any slot. They still appear in <Graph1>,
            // because its series and labels are built from the whole list.
            if (solutions.Count > 4) { solM = solutions[4]; }
            // Sums the four tax and NIC figures of solG. For example, 100 employer's NIC, 200
            // corporation tax, 50 employee's NIC and 150 personal tax give 500.
            double totalBonusVal = solG.LessEmployersNIC + solG.LessCorporationTax + solG.AdditionalEmployeesNIC + solG.AdditionalPersonalTax;
            // The dividend total has only two parts, corporation tax and personal tax, with no NIC
            // terms. For example, 200 + 180 gives 380, the figure used in the TS example below.
            double totalDividendVal = solI.LessCorporationTax + solI.AdditionalPersonalTax;
            double totalInterestVal = solK.LessCorporationTax + solK.AdditionalPersonalTax;
            // This sum is reused in totalTaxAlphaVal below and also printed on its own under
            // <F1OutputsE67>. The two must stay consistent.
            double totalAlphaVal = solM.AdditionalPersonalTax + solM.ThirdPartyPersonalFees;
            // Adds solM's third-party fees and corporation tax to totalAlphaVal. For example, 40 +
            // 60 + 120 gives 220.
            double totalTaxAlphaVal = solM.LessThirdPartyFees + solM.LessCorporationTax + totalAlphaVal;
            // solE's corporation tax is the baseline subtracted from each total. It gives the
            // amount over and above that baseline. For example, a bonus total of 500 less 300
            // gives 200.
            double corTaxVal = solE.LessCorporationTax;
            // All four excess values subtract the same corTaxVal, so a change to that baseline
            // shifts every F1Ext tag by the same amount.
            double extBonusVal = totalBonusVal - corTaxVal;
            // With a dividend total of 380 and a baseline of 300 this gives 80. A total below the
            // baseline yields a negative figure.
            double extDividendVal = totalDividendVal - corTaxVal;
            double extInterestVal = totalInterestVal - corTaxVal;
            // Starts from totalTaxAlphaVal, not totalAlphaVal, so it counts solM's third-party
            // fees and corporation tax as well as personal tax and personal fees.
            double extAlphaVal = totalTaxAlphaVal - corTaxVal;
            // The solG total is the reference for the three "TS" figures. Each is the solG total
            // minus the other solution's total. For example, 500 - 380 gives 120, and the result
            // is negative when the other total is larger.
            double tsDividendVal = totalBonusVal - totalDividendVal;
            // With a bonus total of 500 and an interest total of 450 this gives 50.
            double tsInterestVal = totalBonusVal - totalInterestVal;
            // Compares against the wider alpha total, so one sum feeds <F1TotalAlpha>,
            // <F1ExtAlpha> and <TSAlpha>.
            double tsAlphaVal = totalBonusVal - totalTaxAlphaVal;

            // One value per solution, in list order, for both series. The labels come from the
            // same list, so the bars, series and labels stay aligned.
            var chartData = new ChartData()
            {
                LegendEntries = new LegendEntry[]
                        {
                    new LegendEntry()
                    {
                        // This series plots PotentialTaxSaving under the name "Tax and costs". The
                        // chart shows whatever that property holds.
                        Name = "Tax and costs",
                        Values = solutions.Select(x => x.PotentialTaxSaving).ToArray()
                    },
                    new LegendEntry()
                    {
                        Name = "Net personally receivable",
                        Values = solutions.Select(x => x.NetAmountRecieved).ToArray()
                    }
                },
                Labels = solutions.Select(x => x.Title).ToArray()
            };
            // Each tag string must match the placeholder text in the template exactly. A tag with
            // no entry here is left in place.
            ReplacementField[] fs = {
                new ReplacementField("<Graph1>", false, new ChartReplacementFieldSection(chartData)),
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", clientPage.Name)),
                new ReplacementField("<Date>", false, new ParaReplacementFieldSection("", DateTime.Now.ToLongDateString())),
                new ReplacementField("<PracticeName>", false, new ParaReplacementFieldSection("", ai.UserDivisionName)),
                new ReplacementField("<PracticeAddress>", false, new ParaReplacementFieldSection("", ai.UserDivisionAddress)),
                new ReplacementField("<PracticeTel>", false, new ParaReplacementFieldSection("", ai.UserDivisionWorkTelephone)),
                new ReplacementField("<Distribute>", false, new ParaReplacementFieldSection("", Format(page.Distribute))),
                new ReplacementField("<PCTCT>", false, new ParaReplacementFieldSection("", Format(page.PCTCT))),
                new ReplacementField("<ITPAITHighBand>", false, new ParaReplacementFieldSection("", Format(page.ITPA + page.ITHighBand))),
                new ReplacementField("<ITAddBand>", false, new ParaReplacementFieldSection("", Format(page.ITAddBand))),
                new ReplacementField("<MinAlchemyCon>", false, new ParaReplacementFieldSection("", Format(page.MinAlchemyCon))),
                new ReplacementField("<OutputsE79>", false, new ParaReplacementFieldSection("", Format(priceOptions[0].AmountOfTaxSaved))),

                new ReplacementField("<OutputsE37>", false, new ParaReplacementFieldSection("", Format(solI.NetAmountRecieved))),
                new ReplacementField("<OutputsE7>", false, new ParaReplacementFieldSection("", Format(solE.LessCorporationTax))),
                new ReplacementField("<OutputsE32>", false, new ParaReplacementFieldSection("", Format(solI.LessCorporationTax))),
                new ReplacementField("<OutputsE36>", false, new ParaReplacementFieldSection("", Format(solI.AdditionalPersonalTax))),
                new ReplacementField("<OutputsE48>", false, new ParaReplacementFieldSection("", Format(solK.LessCorporationTax))),
                new ReplacementField("<OutputsE51>", false, new ParaReplacementFieldSection("", Format(solK.AdditionalPersonalTax))),

                new ReplacementField("<OutputsE67>", false, new ParaReplacementFieldSection("", Format(solM.AdditionalPersonalTax))),
                new ReplacementField("<F1OutputsE67>", false, new ParaReplacementFieldSection("", Format(totalAlphaVal))),
                new ReplacementField("<OutputsE69>", false, new ParaReplacementFieldSection("", Format(solM.NetAmountRecieved))),
                new ReplacementField("<Outputs68>", false, new ParaReplacementFieldSection("", Format(solM.NetAmountRecieved))),
                new ReplacementField("<OutputsE23>", false, new ParaReplacementFieldSection("", Format(solG.NetAmountRecieved))),

                new ReplacementField("<OutputsE52>", false, new ParaReplacementFieldSection("", Format(solK.NetAmountRecieved))),
                new ReplacementField("<OutputsE3>", false, new ParaReplacementFieldSection("", Format(solE.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE11>", false, new ParaReplacementFieldSection("", Format(solG.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE27>", false, new ParaReplacementFieldSection("", Format(solI.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE42>", false, new ParaReplacementFieldSection("", Format(solK.ProfitBeforeDirectorSalary))),

                new ReplacementField("<OutputsE57>", false, new ParaReplacementFieldSection("", Format(solM.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE4>", false, new ParaReplacementFieldSection("", Format(solE.LessDirectorSalary))),
                new ReplacementField("<OutputsE5>", false, new ParaReplacementFieldSection("", Format(solE.LessEmployersNICWas))),
                new ReplacementField("<OutputsE12>", false, new ParaReplacementFieldSection("", Format(solG.LessDirectorSalary))),
                new ReplacementField("<OutputsE13>", false, new ParaReplacementFieldSection("", Format(solG.LessEmployersNICWas))),

                new ReplacementField("<OutputsE28>", false, new ParaReplacementFieldSection("", Format(solI.LessDirectorSalary))),
                new ReplacementField("<OutputsE29>", false, new ParaReplacementFieldSection("", Format(solI.LessEmployersNICWas))),
                new ReplacementField("<OutputsE43>", false, new ParaReplacementFieldSection("", Format(solK.LessDirectorSalary))),
                new ReplacementField("<OutputsE44>", false, new ParaReplacementFieldSection("", Format(solK.LessEmployersNICWas))),
                new ReplacementField("<OutputsE58>", false, new ParaReplacementFieldSection("", Format(solM.LessDirectorSalary))),

                new ReplacementField("<OutputsE59>", false, new ParaReplacementFieldSection("", Format(solM.LessEmployersNICWas))),
                new ReplacementField("<OutputsE18E16>", false, new ParaReplacementFieldSection("", Format(solG.LessCorporationTax + solG.LessEmployersNIC))),
                new ReplacementField("<OutputsE61E64>", false, new ParaReplacementFieldSection("", Format(solM.LessThirdPartyFees + solM.LessCorporationTax))),
                new ReplacementField("<OutputsE21E22>", false, new ParaReplacementFieldSection("", Format(solG.AdditionalEmployeesNIC + solG.AdditionalPersonalTax))),

                new ReplacementField("<F1TotalBonus>", false, new ParaReplacementFieldSection("", Format(totalBonusVal))),
                new ReplacementField("<F1TotalDividend>", false, new ParaReplacementFieldSection("", Format(totalDividendVal))),
                new ReplacementField("<F1TotalInterest>", false, new ParaReplacementFieldSection("", Format(totalInterestVal))),
                new ReplacementField("<F1TotalAlpha>", false, new ParaReplacementFieldSection("", Format(totalTaxAlphaVal))),

                new ReplacementField("<TSDividend>", false, new ParaReplacementFieldSection("", Format(tsDividendVal))),
                new ReplacementField("<TSInterest>", false, new ParaReplacementFieldSection("", Format(tsInterestVal))),
                new ReplacementField("<TSAlpha>", false, new ParaReplacementFieldSection("", Format(tsAlphaVal))),

                new ReplacementField("<F1ExtBonus>", false, new ParaReplacementFieldSection("", Format(extBonusVal))),
                new ReplacementField("<F1ExtDividend>", false, new ParaReplacementFieldSection("", Format(extDividendVal))),
                new ReplacementField("<F1ExtInterest>", false, new ParaReplacementFieldSection("", Format(extInterestVal))),
                new ReplacementField("<F1ExtAlpha>", false, new ParaReplacementFieldSection("", Format(extAlphaVal))),

                new ReplacementField("<OutputsE6>", false, new ParaReplacementFieldSection("", Format(solE.ExistingProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE14>", false, new ParaReplacementFieldSection("", Format(solG.ExistingProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE30>", false, new ParaReplacementFieldSection("", Format(solI.ExistingProfitChareableToCorporationTax))),
                new ReplacementField("<Outputs45>", false, new ParaReplacementFieldSection("", Format(solK.ExistingProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE60>", false, new ParaReplacementFieldSection("", Format(solM.ExistingProfitChareableToCorporationTax))),

                new ReplacementField("<OutputsE15>", false, new ParaReplacementFieldSection("", Format(solG.LessBonus))),
                new ReplacementField("<OutputsE16>", false, new ParaReplacementFieldSection("", Format(solG.LessEmployersNIC))),
                new ReplacementField("<OutputsE61>", false, new ParaReplacementFieldSection("", Format(solM.LessThirdPartyFees))),
                new ReplacementField("<OutputsE46>", false, new ParaReplacementFieldSection("", Format(solK.LessInterestOnLoanAccounts))),
                new ReplacementField("<OutputsE62>", false, new ParaReplacementFieldSection("", Format(solM.LessHedgeFundTrade))),

                new ReplacementField("<OutputsE17>", false, new ParaReplacementFieldSection("", Format(solG.RevisedProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE18>", false, new ParaReplacementFieldSection("", Format(solG.LessCorporationTax))),
                new ReplacementField("<OutputsE33>", false, new ParaReplacementFieldSection("", Format(solI.LessDividend))),
                new ReplacementField("<OutputsE63>", false, new ParaReplacementFieldSection("", Format(solM.RevisedProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE64>", false, new ParaReplacementFieldSection("", Format(solM.LessCorporationTax))),

                new ReplacementField("<OutputsE47>", false, new ParaReplacementFieldSection("", Format(solK.RevisedProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE48>", false, new ParaReplacementFieldSection("", Format(solK.LessCorporationTax))),
                new ReplacementField("<OutputsE8>", false, new ParaReplacementFieldSection("", Format(solE.RetainedProfit))),
                new ReplacementField("<OutputsE19>", false, new ParaReplacementFieldSection("", Format(solG.RetainedProfit))),
                new ReplacementField("<OutputsE34>", false, new ParaReplacementFieldSection("", Format(solI.RetainedProfit))),
                new ReplacementField("<OutputsE49>", false, new ParaReplacementFieldSection("", Format(solK.RetainedProfit))),
                new ReplacementField("<OutputsE65>", false, new ParaReplacementFieldSection("", Format(solM.RetainedProfit))),

                new ReplacementField("<OutputsE21>", false, new ParaReplacementFieldSection("", Format(solG.AdditionalEmployeesNIC))),
                new ReplacementField("<OutputsE22>", false, new ParaReplacementFieldSection("", Format(solG.AdditionalPersonalTax))),
                new ReplacementField("<OutputsE68>", false, new ParaReplacementFieldSection("", Format(solM.ThirdPartyPersonalFees))),

                new ReplacementField("<OutputsE24>", false, new ParaReplacementFieldSection("", FormatPercent(solG.EffectiveTaxRateOnExtractionIncludingFees))),
                new ReplacementField("<OutputsE38>", false, new ParaReplacementFieldSection("", FormatPercent(solI.EffectiveTaxRateOnExtractionIncludingFees))),
                new ReplacementField("<OutputsE53>", false, new ParaReplacementFieldSection("", FormatPercent(solK.EffectiveTaxRateOnExtractionIncludingFees))),
                new ReplacementField("<OutputsE70>", false, new ParaReplacementFieldSection("", FormatPercent(solM.EffectiveTaxRateOnExtractionIncludingFees))),
                new ReplacementField("<OutputsE36>", false, new ParaReplacementFieldSection("", Format(solI.AdditionalPersonalTax))),
                new ReplacementField("<OutputsE51>", false, new ParaReplacementFieldSection("", Format(solK.AdditionalPersonalTax)))
                    };
            // The array is returned as built. Entries that share a tag keep their order.
            return fs;
        }

        /// <summary>
        /// Builds the report fields for the custom solution. It needs at least three solutions, one
        /// price option, a non-null slCustom and at least four entries in netAmounts.
        /// </summary>
        public static ReplacementField[] CustomSolutionReplacementFields(ClientPage clientPage, IApplicationInterface ai, IllustrationPage page, IList<PriceOption> priceOptions, IList<Solution> solutions, Solution slCustom, double[] netAmounts)
        {
            // Reads the same three fixed positions as the solutions report. slCustom arrives as
            // its own argument and is never taken from this list. netAmounts is read at indices 0
            // to 3 for the Formulas tags, and its whole sum goes under <TotalNetAvailable>, so any
            // entry past index 3 counts toward that total without a tag of its own.
            Solution solE = solutions[0];
            // solutions[1] again feeds the bonus totals and the reference for the TS tags.
            Solution solG = solutions[1];
            // solutions[2] is the last unchecked index read, so a list shorter than three stops
            // the method here.
            Solution solI = solutions[2];
            Solution solK = new Solution();
            Solution solM = new Solution();
            if (solutions.Count > 3) { solK = solutions[3]; }
            // Positions past index 4 reach only <Graph1>, whose series and labels cover the whole
            // list.
            if (solutions.Count > 4) { solM = solutions[4]; }
            // Same totals as in YourSolutionsReplacementFields. The <F1…>, <TS…> and <F1Ext…> tags
            // here must give the same numbers as that report.
            double totalBonusVal = solG.LessEmployersNIC + solG.LessCorporationTax + solG.AdditionalEmployeesNIC + solG.AdditionalPersonalTax;
            double totalDividendVal = solI.LessCorporationTax + solI.AdditionalPersonalTax;
            double totalInterestVal = solK.LessCorporationTax + solK.AdditionalPersonalTax;
            // totalAlphaVal feeds <F1OutputsE67> here too and is folded into totalTaxAlphaVal on
            // the next line, so the two must be computed in this order.
            double totalAlphaVal = solM.AdditionalPersonalTax + solM.ThirdPartyPersonalFees;
            double totalTaxAlphaVal = solM.LessThirdPartyFees + solM.LessCorporationTax + totalAlphaVal;
            // solE's corporation tax also fills <OutputsE7> and the first bar of
            // <Graph2DoNothing>, so all three show the same baseline figure.
            double corTaxVal = solE.LessCorporationTax;
            double extBonusVal = totalBonusVal - corTaxVal;
            double extDividendVal = totalDividendVal - corTaxVal;
            double extInterestVal = totalInterestVal - corTaxVal;
            double extAlphaVal = totalTaxAlphaVal - corTaxVal;
            // For example, a bonus total of 600 and a dividend total of 650 give -50 under
            // <TSDividend>.
            double tsDividendVal = totalBonusVal - totalDividendVal;
            double tsInterestVal = totalBonusVal - totalInterestVal;
            // The alpha difference uses the wider alpha total, matching the <F1TotalAlpha> figure
            // printed in this report.
            double tsAlphaVal = totalBonusVal - totalTaxAlphaVal;

            // One entry per solution in list order. slCustom is not part of this chart.
            var chartData = new ChartData()
            {
                LegendEntries = new LegendEntry[]
                {
                    new LegendEntry()
                    {
                        // This series carries PotentialTaxSaving. The doughnut below uses the
                        // similar label "Total tax and costs" for the computed totalTaxValue,
                        // which is a different figure.
                        Name = "Tax and costs",
                        Values = solutions.Select(x => x.PotentialTaxSaving).ToArray()
                    },
                    new LegendEntry()
                    {
                        Name = "Net personally receivable",
                        Values = solutions.Select(x => x.NetAmountRecieved).ToArray()
                    }
                },
                Labels = solutions.Select(x => x.Title).ToArray()
            };
            // Two bars taken only from solE: corporation tax and retained profit. The label order
            // must match the value order.
            var chartDataDoNothing = new ChartData()
            {
                LegendEntries = new LegendEntry[]
                {
                    new LegendEntry()
                    {
                        // The values come from solutions[0] alone, so this chart is the same
                        // whatever the rest of the list holds.
                        Name = "Do Nothing",
                        Values = new [] { solE.LessCorporationTax, solE.RetainedProfit }
                    }
                },
                Labels = new string[] { "Total tax and costs", "Retained in company" }
            };
            // Adds all six cost lines of slCustom. For example, 10 + 200 + 5 + 30 + 40 + 115 gives
            // 400, which is plotted beside retained profit and net amount.
            var totalTaxValue = slCustom.LessThirdPartyFees + slCustom.LessCorporationTax + slCustom.ThirdPartyPersonalFees + slCustom.AdditionalEmployeesNIC + slCustom.LessEmployersNIC + slCustom.AdditionalPersonalTax;
            // Three values for three labels. Adding a value without a label, or the reverse,
            // misaligns the doughnut.
            var chartDataCustom = new ChartData()
            {
                LegendEntries = new LegendEntry[]
                {
                    new LegendEntry()
                    {
                        // The first value is the six-part totalTaxValue, not
                        // slCustom.PotentialTaxSaving, which is printed separately under
                        // <Outputs108>.
                        Name = "Recommended Strategy",
                        Values = new [] { totalTaxValue, slCustom.RetainedProfit, slCustom.NetAmountRecieved }
                    }
                },
                Labels = new string[] { "Total tax and costs", "Retained in company", "Available personally to spend" }
            };
            // Both ColumnDoughnut charts come before the general chart. The tag names tell the
            // template which chart goes where.
            ReplacementField[] fs = {
                new ReplacementField("<Graph2DoNothing>", false, new ChartReplacementFieldSection(chartDataDoNothing, Lib.Common.PDF.Chart.ChartShapeType.ColumnDoughnut)),
                new ReplacementField("<Graph3Recommended>", false, new ChartReplacementFieldSection(chartDataCustom, Lib.Common.PDF.Chart.ChartShapeType.ColumnDoughnut)),
                new ReplacementField("<Graph1>", false, new ChartReplacementFieldSection(chartData)),
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", clientPage.Name)),
                new ReplacementField("<Date>", false, new ParaReplacementFieldSection("", DateTime.Now.ToLongDateString())),
                new ReplacementField("<PracticeName>", false, new ParaReplacementFieldSection("", ai.UserDivisionName)),
                new ReplacementField("<PracticeAddress>", false, new ParaReplacementFieldSection("", ai.UserDivisionAddress)),
                new ReplacementField("<PracticeTel>", false, new ParaReplacementFieldSection("", ai.UserDivisionWorkTelephone)),
                new ReplacementField("<OutputsE104>", false, new ParaReplacementFieldSection("", Format(slCustom.NetAmountRecieved))),
                new ReplacementField("<Distribute>", false, new ParaReplacementFieldSection("", Format(page.Distribute))),
                new ReplacementField("<Bonus>", false, new ParaReplacementFieldSection("", Format(page.Bonus))),
                new ReplacementField("<Dividend>", false, new ParaReplacementFieldSection("", Format(page.Dividend))),
                new ReplacementField("<Interest>", false, new ParaReplacementFieldSection("", Format(page.Interest))),
                new ReplacementField("<ADirect>", false, new ParaReplacementFieldSection("", Format(page.ADirect))),

                new ReplacementField("<OutputsE99>", false, new ParaReplacementFieldSection("", Format(slCustom.RetainedProfit))),
                new ReplacementField("<OutputsE92E93E97>", false, new ParaReplacementFieldSection("", Format(slCustom.LessEmployersNIC + slCustom.LessThirdPartyFees + slCustom.LessCorporationTax))),
                new ReplacementField("<OutputsE100E101E102>", false, new ParaReplacementFieldSection("", Format(slCustom.ThirdPartyPersonalFees + slCustom.AdditionalEmployeesNIC + slCustom.AdditionalPersonalTax))),

                new ReplacementField("<OutputsE18E16>", false, new ParaReplacementFieldSection("", Format(solG.LessCorporationTax + solG.LessEmployersNIC))),
                new ReplacementField("<OutputsE61E64>", false, new ParaReplacementFieldSection("", Format(solM.LessThirdPartyFees + solM.LessCorporationTax))),
                new ReplacementField("<OutputsE21E22>", false, new ParaReplacementFieldSection("", Format(solG.AdditionalEmployeesNIC + solG.AdditionalPersonalTax))),

                new ReplacementField("<F1TotalBonus>", false, new ParaReplacementFieldSection("", Format(totalBonusVal))),
                new ReplacementField("<F1TotalDividend>", false, new ParaReplacementFieldSection("", Format(totalDividendVal))),
                new ReplacementField("<F1TotalInterest>", false, new ParaReplacementFieldSection("", Format(totalInterestVal))),
                new ReplacementField("<F1TotalAlpha>", false, new ParaReplacementFieldSection("", Format(totalTaxAlphaVal))),

                new ReplacementField("<TSDividend>", false, new ParaReplacementFieldSection("", Format(tsDividendVal))),
                new ReplacementField("<TSInterest>", false, new ParaReplacementFieldSection("", Format(tsInterestVal))),
                new ReplacementField("<TSAlpha>", false, new ParaReplacementFieldSection("", Format(tsAlphaVal))),

                new ReplacementField("<F1ExtBonus>", false, new ParaReplacementFieldSection("", Format(extBonusVal))),
                new ReplacementField("<F1ExtDividend>", false, new ParaReplacementFieldSection("", Format(extDividendVal))),
                new ReplacementField("<F1ExtInterest>", false, new ParaReplacementFieldSection("", Format(extInterestVal))),
                new ReplacementField("<F1ExtAlpha>", false, new ParaReplacementFieldSection("", Format(extAlphaVal))),

                new ReplacementField("<Outputs108>", false, new ParaReplacementFieldSection("", Format(slCustom.PotentialTaxSaving))),
                new ReplacementField("<OutputsE7>", false, new ParaReplacementFieldSection("", Format(solE.LessCorporationTax))),
                new ReplacementField("<OutputsE32>", false, new ParaReplacementFieldSection("", Format(solI.LessCorporationTax))),
                new ReplacementField("<OutputsE48>", false, new ParaReplacementFieldSection("", Format(solK.LessCorporationTax))),

                new ReplacementField("<OutputsE67>", false, new ParaReplacementFieldSection("", Format(solM.AdditionalPersonalTax))),
                new ReplacementField("<F1OutputsE67>", false, new ParaReplacementFieldSection("", Format(totalAlphaVal))),
                new ReplacementField("<OutputsE36>", false, new ParaReplacementFieldSection("", Format(solI.AdditionalPersonalTax))),
                new ReplacementField("<OutputsE51>", false, new ParaReplacementFieldSection("", Format(solK.AdditionalPersonalTax))),
                new ReplacementField("<OutputsE23>", false, new ParaReplacementFieldSection("", Format(solG.NetAmountRecieved))),
                new ReplacementField("<OutputsE37>", false, new ParaReplacementFieldSection("", Format(solI.NetAmountRecieved))),

                new ReplacementField("<OutputsE52>", false, new ParaReplacementFieldSection("", Format(solK.NetAmountRecieved))),
                new ReplacementField("<Outputs68>", false, new ParaReplacementFieldSection("", Format(solM.NetAmountRecieved))),
                new ReplacementField("<OutputsE79>", false, new ParaReplacementFieldSection("", Format(priceOptions[0].AmountOfTaxSaved))),

                new ReplacementField("<ITPAITHighBand>", false, new ParaReplacementFieldSection("", Format(page.ITPA + page.ITHighBand))),
                new ReplacementField("<ITAddBand>", false, new ParaReplacementFieldSection("", Format(page.ITAddBand))),
                new ReplacementField("<MinAlchemyCon>", false, new ParaReplacementFieldSection("", Format(page.MinAlchemyCon))),
                new ReplacementField("<PCTCT>", false, new ParaReplacementFieldSection("", Format(page.PCTCT))),

                new ReplacementField("<OutputsE3>", false, new ParaReplacementFieldSection("", Format(solE.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE4>", false, new ParaReplacementFieldSection("", Format(solE.LessDirectorSalary))),
                new ReplacementField("<OutputsE5>", false, new ParaReplacementFieldSection("", Format(solE.LessEmployersNICWas))),

                new ReplacementField("<OutputsE11>", false, new ParaReplacementFieldSection("", Format(solG.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE12>", false, new ParaReplacementFieldSection("", Format(solG.LessDirectorSalary))),
                new ReplacementField("<OutputsE13>", false, new ParaReplacementFieldSection("", Format(solG.LessEmployersNICWas))),

                new ReplacementField("<OutputsE27>", false, new ParaReplacementFieldSection("", Format(solI.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE28>", false, new ParaReplacementFieldSection("", Format(solI.LessDirectorSalary))),
                new ReplacementField("<OutputsE29>", false, new ParaReplacementFieldSection("", Format(solI.LessEmployersNICWas))),

                new ReplacementField("<OutputsE42>", false, new ParaReplacementFieldSection("", Format(solK.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE43>", false, new ParaReplacementFieldSection("", Format(solK.LessDirectorSalary))),
                new ReplacementField("<OutputsE44>", false, new ParaReplacementFieldSection("", Format(solK.LessEmployersNICWas))),

                new ReplacementField("<OutputsE57>", false, new ParaReplacementFieldSection("", Format(solM.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE58>", false, new ParaReplacementFieldSection("", Format(solM.LessDirectorSalary))),
                new ReplacementField("<OutputsE59>", false, new ParaReplacementFieldSection("", Format(solM.LessEmployersNICWas))),

                new ReplacementField("<OutputsE6>", false, new ParaReplacementFieldSection("", Format(solE.ExistingProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE17>", false, new ParaReplacementFieldSection("", Format(solG.RevisedProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE18>", false, new ParaReplacementFieldSection("", Format(solG.LessCorporationTax))),
                new ReplacementField("<OutputsE30>", false, new ParaReplacementFieldSection("", Format(solI.ExistingProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE32>", false, new ParaReplacementFieldSection("", Format(solI.LessCorporationTax))),
                new ReplacementField("<OutputsE33>", false, new ParaReplacementFieldSection("", Format(solI.LessDividend))),

                new ReplacementField("<OutputsE47>", false, new ParaReplacementFieldSection("", Format(solK.RevisedProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE63>", false, new ParaReplacementFieldSection("", Format(solM.RevisedProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE64>", false, new ParaReplacementFieldSection("", Format(solM.LessCorporationTax))),

                new ReplacementField("<OutputsE8>", false, new ParaReplacementFieldSection("", Format(solE.RetainedProfit))),
                new ReplacementField("<OutputsE19>", false, new ParaReplacementFieldSection("", Format(solG.RetainedProfit))),
                new ReplacementField("<OutputsE34>", false, new ParaReplacementFieldSection("", Format(solI.RetainedProfit))),
                new ReplacementField("<OutputsE49>", false, new ParaReplacementFieldSection("", Format(solK.RetainedProfit))),
                new ReplacementField("<OutputsE65>", false, new ParaReplacementFieldSection("", Format(solM.RetainedProfit))),

                new ReplacementField("<OutputsE21>", false, new ParaReplacementFieldSection("", Format(solG.AdditionalEmployeesNIC))),
                new ReplacementField("<OutputsE22>", false, new ParaReplacementFieldSection("", Format(solG.AdditionalPersonalTax))),
                new ReplacementField("<OutputsE68>", false, new ParaReplacementFieldSection("", Format(solM.ThirdPartyPersonalFees))),

                new ReplacementField("<OutputsE24>", false, new ParaReplacementFieldSection("", FormatPercent(solG.EffectiveTaxRateOnExtractionIncludingFees))),
                new ReplacementField("<OutputsE38>", false, new ParaReplacementFieldSection("", FormatPercent(solI.EffectiveTaxRateOnExtractionIncludingFees))),
                new ReplacementField("<OutputsE53>", false, new ParaReplacementFieldSection("", FormatPercent(solK.EffectiveTaxRateOnExtractionIncludingFees))),

                new ReplacementField("<OutputsE69>", false, new ParaReplacementFieldSection("", Format(solM.NetAmountRecieved))),

                new ReplacementField("<OutputsE87>", false, new ParaReplacementFieldSection("", Format(slCustom.ProfitBeforeDirectorSalary))),
                new ReplacementField("<OutputsE88>", false, new ParaReplacementFieldSection("", Format(slCustom.LessDirectorSalary))),
                new ReplacementField("<OutputsE89>", false, new ParaReplacementFieldSection("", Format(slCustom.LessEmployersNICWas))),
                new ReplacementField("<OutputsE90>", false, new ParaReplacementFieldSection("", Format(slCustom.ExistingProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE91>", false, new ParaReplacementFieldSection("", Format(slCustom.LessBonus))),
                new ReplacementField("<OutputsE95>", false, new ParaReplacementFieldSection("", Format(slCustom.LessHedgeFundTrade))),
                new ReplacementField("<OutputsE92>", false, new ParaReplacementFieldSection("", Format(slCustom.LessEmployersNIC))),
                new ReplacementField("<OutputsE93>", false, new ParaReplacementFieldSection("", Format(slCustom.LessThirdPartyFees))),
                new ReplacementField("<OutputsE94>", false, new ParaReplacementFieldSection("", Format(slCustom.LessInterestOnLoanAccounts))),
                new ReplacementField("<OutputsE96>", false, new ParaReplacementFieldSection("", Format(slCustom.RevisedProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE97>", false, new ParaReplacementFieldSection("", Format(slCustom.LessCorporationTax))),
                new ReplacementField("<OutputsE98>", false, new ParaReplacementFieldSection("", Format(slCustom.LessDividend))),
                new ReplacementField("<OutputsE101>", false, new ParaReplacementFieldSection("", Format(slCustom.AdditionalEmployeesNIC))),
                new ReplacementField("<OutputsE102>", false, new ParaReplacementFieldSection("", Format(slCustom.AdditionalPersonalTax))),
                new ReplacementField("<OutputsE103>", false, new ParaReplacementFieldSection("", Format(slCustom.PersonalTaxTotal))),
                new ReplacementField("<OutputsE105>", false, new ParaReplacementFieldSection("", FormatPercent(slCustom.EffectiveTaxRateOnExtractionIncludingFees))),

                new ReplacementField("<Formulas7B31>", false, new ParaReplacementFieldSection("", Format(netAmounts[0]))),
                new ReplacementField("<Formulas9B27>", false, new ParaReplacementFieldSection("", Format(netAmounts[1]))),
                new ReplacementField("<Formulas8B19>", false, new ParaReplacementFieldSection("", Format(netAmounts[2]))),
                new ReplacementField("<Formulas6B32>", false, new ParaReplacementFieldSection("", Format(netAmounts[3]))),

                new ReplacementField("<OutputsE14>", false, new ParaReplacementFieldSection("", Format(solG.ExistingProfitChareableToCorporationTax))),
                new ReplacementField("<Outputs45>", false, new ParaReplacementFieldSection("", Format(solK.ExistingProfitChareableToCorporationTax))),
                new ReplacementField("<OutputsE60>", false, new ParaReplacementFieldSection("", Format(solM.ExistingProfitChareableToCorporationTax))),

                new ReplacementField("<OutputsE15>", false, new ParaReplacementFieldSection("", Format(solG.LessBonus))),
                new ReplacementField("<OutputsE16>", false, new ParaReplacementFieldSection("", Format(solG.LessEmployersNIC))),
                new ReplacementField("<OutputsE61>", false, new ParaReplacementFieldSection("", Format(solM.LessThirdPartyFees))),
                new ReplacementField("<OutputsE46>", false, new ParaReplacementFieldSection("", Format(solK.LessInterestOnLoanAccounts))),
                new ReplacementField("<OutputsE62>", false, new ParaReplacementFieldSection("", Format(solM.LessHedgeFundTrade))),
                new ReplacementField("<OutputsE70>", false, new ParaReplacementFieldSection("", FormatPercent(solM.EffectiveTaxRateOnExtractionIncludingFees))),

                new ReplacementField("<TotalNetAvailable>", false, new ParaReplacementFieldSection("", Format(netAmounts.Sum())))
            };

            // The result mixes figures from the solution list, slCustom and netAmounts. Each
            // source keeps its own index rules.
            return fs;
        }

        /// <summary>
        /// Returns only the saving and the investment for one price option. Debug output goes
        /// through Debug.WriteLine, which runs only in builds with DEBUG defined.
        /// </summary>
        public static ReplacementField[] PricingOptionFields(PriceOption priceOption)
        {
            // Two fields per call, each built fresh from the one option passed in. The option's
            // Title is not placed in any tag.
            var fields = new[]
            {
                new ReplacementField("<TaxSaving>", false, new ParaReplacementFieldSection("", Format(priceOption.AmountOfTaxSaved))),
                new ReplacementField("<Investment>", false, new ParaReplacementFieldSection("", Format(priceOption.AmountInvestment)))
            };

            // This trace has no effect on the returned fields.
            Debug.WriteLine("PricingOptionFields: " + priceOption.Title);
            // Lists each tag just built, after the option title, in array order.
            foreach (var f in fields)
            {
                Debug.WriteLine(f.Tag);
            }
            
            // The array returned is the same one whose tags were traced.
            return fields;
        }


        /// <summary>
        /// Large-company proposal fields. It needs at least three price options.
        /// </summary>
        public static ReplacementField[] ProposalFPALargeCompanyFields(IApplicationInterface aI, ClientPage clientPage, IllustrationPage page, IList<PriceOption> priceOptions, string currencySymbol, IImage signature)
        {
            // true selects ProposalFPALargeCompany inside the shared builder. The base and extra
            // fields are the same for both sizes.
            return InternalProposalFPACompanyFields(true, aI, clientPage, page, priceOptions, currencySymbol, signature);
        }


        /// <summary>
        /// Small-company proposal fields. It needs at least three price options, and the same index
        /// positions are mapped to different tags than in the large variant.
        /// </summary>
        public static ReplacementField[] ProposalFPASmallCompanyFields(IApplicationInterface aI, ClientPage clientPage, IllustrationPage page, IList<PriceOption> priceOptions, string currencySymbol, IImage signature)
        {
            // false selects ProposalFPASmallCompany, which yields five price fields rather than
            // the six of the large layout.
            return InternalProposalFPACompanyFields(false, aI, clientPage, page, priceOptions, currencySymbol, signature);
        }


        /// <summary>
        /// Assembles the proposal fields in a fixed order: base, then the size-specific fields,
        /// then the extras. A caller that keeps the first match for a tag depends on this order.
        /// </summary>
        private static ReplacementField[] InternalProposalFPACompanyFields(bool largeCom, IApplicationInterface aI, ClientPage clientPage, IllustrationPage page, IList<PriceOption> priceOptions, string currencySymbol, IImage signature)
        {
            // The cast gives both branches of the conditional a common type. A null signature
            // becomes an empty paragraph, so <Signature> is still replaced instead of being left
            // as raw text.
            var signatureField = signature != null ? (ReplacementFieldSection)new ImageReplacementFieldSection(signature) : new ParaReplacementFieldSection(null, string.Empty);
            // Six common fields, placed first in the result. page.DataEntry, clientPage and aI are
            // dereferenced here, so all must be set. <Signature> is present whether or not an
            // image was given.
            var baseFields = new[]
            {
                new ReplacementField("<BusinessName>", false, new ParaReplacementFieldSection("", clientPage.Name)),
                new ReplacementField("<Date>", false, new ParaReplacementFieldSection("", DateTime.Now.ToLongDateString())),
                new ReplacementField("<ContactName>", false, new ParaReplacementFieldSection("", aI.UserName)),
                new ReplacementField("<DivisionName>", false, new ParaReplacementFieldSection(null, aI.UserDivisionName)),
                new ReplacementField("<Description>", false, new ParaReplacementFieldSection(null, page.DataEntry.BusinessDesc)),
                new ReplacementField("<Signature>", false, signatureField),
            };

            // Built before the size-specific fields but appended after them. The result order
            // comes from the AddRange calls, not from the order of these calls. This call reads
            // page.QuoteOptions, so that must be set.
            var extraFields = ProposalExtraFields(page, currencySymbol, priceOptions);
            // The large and small helpers both read indices 0 to 2, so fewer than three options
            // throws here.
            var specificFields = largeCom ? ProposalFPALargeCompany(priceOptions) : ProposalFPASmallCompany(priceOptions);

            // A list lets the three arrays, whose lengths differ between sizes, be joined without
            // working out offsets.
            var fields = new List<ReplacementField>();
            // Base fields first, six of them.
            fields.AddRange(baseFields);
            // Six price fields for large, five for small.
            fields.AddRange(specificFields);
            // Extras last: three tick tags, the extra-category field and the total-price field,
            // five in all.
            fields.AddRange(extraFields);

            // For example, a large proposal gives 6 + 6 + 5 = 17 fields and a small one 6 + 5 + 5
            // = 16.
            return fields.ToArray();
        }


        /// <summary>
        /// All amount formatting goes through Helpers, so a change of rounding or style there
        /// reaches every tag.
        /// </summary>
        private static string Format(double price)
        {
            return Helpers.Format(price);
        }


        /// <summary>
        /// Percent counterpart of Format, used for the effective tax rate tags. How the value is
        /// scaled and written is decided by Helpers.FormatPercent.
        /// </summary>
        private static string FormatPercent(double price)
        {
            return Helpers.FormatPercent(price);
        }


        /// <summary>
        /// Passes the caller's currency symbol along with the value, unlike Format, which takes no
        /// symbol.
        /// </summary>
        private static string FormatCurrency(double value, string currencySymbol)
        {
            return Helpers.FormatCurrency(value, currencySymbol);
        }


        /// <summary>
        /// Spells out an integer in words. Negatives get a "minus" prefix. int.MinValue makes
        /// Math.Abs throw OverflowException.
        /// </summary>
        private static string NumberToWords(int number)
        {
            // Zero is returned directly because the steps below produce nothing for 0.
            if (number == 0)
                return "zero";

            // The sign is handled once, then the magnitude is spelled out. The outer call does not
            // capitalise again, so -42 gives "minus Forty-two".
            if (number < 0)
                return "minus " + NumberToWords(Math.Abs(number));
            // The accumulator starts empty. The check before "and " below relies on it still being
            // empty when no higher part was written.
            string words = "";

            // Each recursive call capitalises its own first letter. For example, 1234 gives "One
            // thousand Two hundred and thirty-four".
            if ((number / 1000000) > 0)
            {
                // int tops out at 2,147,483,647, so number / 1000000 is at most 2147. The
                // recursive call never reaches this step again and spells its value through the
                // thousand and hundred steps.
                words += NumberToWords(number / 1000000) + " million ";
                // Keeps only the remainder below a million, so the later steps see at most
                // 999,999.
                number %= 1000000;
            }
            // After the million step, number is below 1,000,000, so number / 1000 is 1 to 999
            // here.
            if ((number / 1000) > 0)
            {
                // For 1,234,567 the million step has written "One million ", and this adds "Two
                // hundred and thirty-four thousand ", leaving 567.
                words += NumberToWords(number / 1000) + " thousand ";
                // Keeps the remainder below a thousand. For example, 1005 leaves 5, so the final
                // step later writes "and five" after "One thousand ".
                number %= 1000;
            }
            // number is now below 1000, so number / 100 is a single digit from 1 to 9, and the
            // recursive call resolves it straight from the units table.
            if ((number / 100) > 0)
            {
                // For 567 this adds "Five hundred ". The digit word is capitalised by the
                // recursive call.
                words += NumberToWords(number / 100) + " hundred ";
                // Leaves the last two digits, 0 to 99, for the tens and units step.
                number %= 100;
            }
            // "and " is added only when a higher part already wrote something. So 5 gives "five"
            // and 105 gives "one hundred and five".
            if (number > 0)
            {
                // For 1,234,567 the words so far are "One million Two hundred and thirty-four
                // thousand Five hundred ", so "and " goes before "sixty-seven".
                if (words != "")
                    words += "and ";
                // number is 1 to 19 when this table is indexed directly, and 1 to 9 when it is
                // indexed by number % 10 below.
                var unitsMap = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
                // The index is number / 10 with number from 20 to 99, so positions 2 to 9 are
                // read.
                var tensMap = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

                // Below 20, the units table gives the word. Above that, tens and units are joined
                // by a hyphen, as in 47, which gives "forty-seven".
                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    // For 47, 47 / 10 is 4, which gives "forty".
                    words += tensMap[number / 10];
                    // A zero units digit writes the tens word alone, so 40 gives "forty" with no
                    // hyphen.
                    if ((number % 10) > 0)
                        words += "-" + unitsMap[number % 10];
                }
            }

            // The length check keeps Substring away from strings too short to split. Only the
            // first letter of the whole result is raised here.
            return words.Length < 2 ? words : char.ToUpper(words[0]) + words.Substring(1);
        }


        /// <summary>
        /// Index 0 feeds the Adv tags, index 1 the PrePlus tags and index 2 the Pre tags. The
        /// small-company mapping differs.
        /// </summary>
        private static ReplacementField[] ProposalFPALargeCompany(IList<PriceOption> priceOptions)
        {
            // In the large layout, the figures of priceOptions[0] go under the Adv tags.
            var pr = priceOptions[0];
            // priceOptions[1] feeds the PrePlus tags.
            var pl = priceOptions[1];
            // priceOptions[2] feeds the Pre tags. With fewer than three options this read fails,
            // and options after index 2 are ignored.
            var p = priceOptions[2];

            // Six fields, two per option, listed from index 2 down to index 0. <TaxSavingPre> and
            // <InvestPre> show index 2 here but index 0 in the small layout.
            return new[]
            {
                new ReplacementField("<TaxSavingPre>", false, new ParaReplacementFieldSection("", Format(p.AmountOfTaxSaved))),
                new ReplacementField("<InvestPre>", false, new ParaReplacementFieldSection("", Format(p.AmountInvestment))),

                new ReplacementField("<TaxSavingPrePlus>", false, new ParaReplacementFieldSection("", Format(pl.AmountOfTaxSaved))),
                new ReplacementField("<InvestPrePlus>", false, new ParaReplacementFieldSection("", Format(pl.AmountInvestment))),

                new ReplacementField("<TaxSavingAdv>", false, new ParaReplacementFieldSection("", Format(pr.AmountOfTaxSaved))),
                new ReplacementField("<InvestAdv>", false, new ParaReplacementFieldSection("", Format(pr.AmountInvestment))),
            };
        }


        /// <summary>
        /// Index 0 feeds the Pre tags, index 1 the Std tags and index 2 only &lt;InvestVal&gt;. No
        /// saving is shown for index 2 here.
        /// </summary>
        private static ReplacementField[] ProposalFPASmallCompany(IList<PriceOption> priceOptions)
        {
            // In this layout, priceOptions[0] feeds <TaxSavingPre> and <InvestPre>.
            var pr = priceOptions[0];
            // priceOptions[1] feeds the Std tags.
            var pl = priceOptions[1];
            // priceOptions[2] is read only for its investment. Its saving appears in no
            // small-company tag.
            var p = priceOptions[2];

            // Five fields. Tags that the large layout fills, such as <TaxSavingPrePlus> and
            // <TaxSavingAdv>, are not produced here, and <InvestVal> appears only here.
            return new[]
            {
                new ReplacementField("<InvestVal>", false, new ParaReplacementFieldSection("", Format(p.AmountInvestment))),
                new ReplacementField("<TaxSavingStd>", false, new ParaReplacementFieldSection("", Format(pl.AmountOfTaxSaved))),
                new ReplacementField("<InvestStd>", false, new ParaReplacementFieldSection("", Format(pl.AmountInvestment))),
                new ReplacementField("<TaxSavingPre>", false, new ParaReplacementFieldSection("", Format(pr.AmountOfTaxSaved))),
                new ReplacementField("<InvestPre>", false, new ParaReplacementFieldSection("", Format(pr.AmountInvestment))),
            };
        }


        /// <summary>
        /// Adds the selection ticks, the extra-category field and the total price for the proposal.
        /// </summary>
        private static ReplacementField[] ProposalExtraFields(IllustrationPage page, string currencySymbol, IList<PriceOption> priceOptions)
        {
            // A selection outside the list, such as -1 when nothing is chosen, leaves the
            // investment at 0 rather than throwing.
            var totalInvestment = 0.0;
            // Both bounds are checked, so an index at or past Count also leaves the total at 0.
            if (page.SelectedPriceOption >= 0 && page.SelectedPriceOption < priceOptions.Count)
            {
                // Only the investment of the chosen option is taken. Its tax saving is not used in
                // these fields.
                totalInvestment = priceOptions[page.SelectedPriceOption].AmountInvestment;
            }

            // Only the selected option gets the tick. The other two tags are replaced with an
            // empty string, so the template boxes stay blank.
            var tick = "√";
            // Index 0 ticks <L1>, 1 ticks <L2> and 2 ticks <L3>. This is the same order as the
            // price option list, not the tag order used by the large-company helper.
            var optPre = page.SelectedPriceOption == 0 ? tick : "";
            // Index 1 ticks <L2>. The three comparisons exclude each other, so at most one tag
            // gets the tick, and an out-of-range selection leaves all three blank.
            var optPrePlus = page.SelectedPriceOption == 1 ? tick : "";
            // Index 2 ticks <L3>, even though in the large layout index 2 supplies the Pre
            // figures.
            var optAdv = page.SelectedPriceOption == 2 ? tick : "";

            // The tick tags are built the same way for large and small proposals, because this
            // method is not told the size.
            var optionFields = new[]
            {
                new ReplacementField("<L1>", false, new ParaReplacementFieldSection("", optPre)),
                new ReplacementField("<L2>", false, new ParaReplacementFieldSection("", optPrePlus)),
                new ReplacementField("<L3>", false, new ParaReplacementFieldSection("", optAdv)),
                CreateOptionalExtralField(page.QuoteOptions.OptionsExtraCategories, currencySymbol),
                CreateTotalPriceField(page.QuoteOptions.OptionsExtraCategories, totalInvestment, currencySymbol)
            };
            // Always five fields: three tick tags, the extra-category field and the total-price
            // field, in that order.
            return optionFields;
        }
    }
}
