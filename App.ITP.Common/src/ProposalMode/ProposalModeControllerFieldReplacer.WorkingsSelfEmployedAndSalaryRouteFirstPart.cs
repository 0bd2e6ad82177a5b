/*
 * Builds the arrays of tag-and-text replacement pairs that fill the workings sheets of a PDF
 * illustration. Three methods cover the self-employed or partnership route, and one covers the
 * first part of the salary route. Each method reads the selected project from the illustration
 * page, asks the ITaxCalculator for figures, formats amounts with FormatDoubleToCurrency, and
 * returns its own list as an array, so the methods share no state and can be called in any order.
 * The first part shows business-level totals, and the second works through one partner's income
 * tax on other income alone and then with their profit share. The third repeats that partner
 * working in a loop for every partner, producing a table and totals.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AF.Common;
using Lib.Common.Pages;
using Lib.Common.Externals;
using App.ITP.Common.Pages;
using Lib.Common.PDF;
using App.ITP.Common.TaxCalculations;
using App.ITP.Common.Internals;
using App.ITP.Common.Externals;

namespace App.ITP.Common.ProposalMode
{
    internal static partial class ProposalModeControllerFieldReplacer
    {
        /// <summary>
        /// Fills the business-level tags of the first sheet part from two sources: turnover, cost
        /// of sales and overheads come straight from the project, while gross profit, taxable
        /// profit and each tax and NIC line come from the calculator's default-route result.
        /// Amounts are passed to FormatDoubleToCurrency without a symbol because the template
        /// receives the symbol separately through &lt;CurrencySymbol&gt;.
        /// </summary>
        internal static Lib.Common.PDF.ReplacementField[] GetWorkingsSelfEmloyedFirstPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage,
            HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            // This is a list of all fields to replace:
            List<ReplacementField> rfList = new List<ReplacementField>();
            // Variables:
            InternalProject thisProject = illustrationPage.SelectedProject;
            // One default-route calculation supplies every result-based field below, so all of
            // them describe the same project, client and tax-year inputs.
            Result result = calculator.CalculateDefaultRoute(thisProject, clientPage, hmrc);

            // Replace Tag from template for particular part of page (normally one per page) - First page part:
            #region  Workings - sheet - first page part
            // 1- Replace tag from template with each page part - e.g. Workings - Sheet1.
            rfList.Add(new ReplacementField("<SheetName>", false,
                new ParaReplacementFieldSection("", ITPUtils.GetTradingEntity(calculator, thisProject.Partners))));
            // 2- Replace tag from template with value - the business name.
            rfList.Add(new ReplacementField("<BusName>", false,
                new ParaReplacementFieldSection("", clientPage.BusinessName)));
            // 3- Replace tag from template with value - e.g. Partnership / Sole Prop. - unlike in the case of a company,
            //    partnership or sole prop could be decided by number of partners.
            rfList.Add(new ReplacementField("<BusinessName>", false,
                new ParaReplacementFieldSection(calculator.NumberOfBusinessOwners(thisProject.Partners) > 1 ? "Partnership" : "Self employed", "")));
            // 5- Replace tag from template with value - e.g. £:
            rfList.Add(new ReplacementField("<CurrencySymbol>", false,
                new ParaReplacementFieldSection("", countryInfoPage.CurrencySymbol)));
            // 6- Replace tag from template with value - e.g. 383000:
            rfList.Add(new ReplacementField("<STTurn>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(thisProject.Turn))));
            // 7- Replace tag from template with value - e.g. 38540:
            rfList.Add(new ReplacementField("<STCOS>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(thisProject.COS))));
            // 8- Replace tag from template with value - e.g. 344460:
            rfList.Add(new ReplacementField("<STGrossProfit>", false, 
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(result.GrossProfit.Value))));
            // 9- Replace tag from template with value - e.g. 16553:
            rfList.Add(new ReplacementField("<STOHDS>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(thisProject.Ohds))));
            // 10- Replace tag from template with value - e.g. 327907:
            rfList.Add(new ReplacementField("<STTaxableProfit>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(result.TaxableProfit.Value))));
            // 11- Replace tag from template with value - e.g. 62302:
            rfList.Add(new ReplacementField("<STCorpTax>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(result.CorporationTax.Value))));
            // 12- Replace tag from template with value - e.g. 53865:
            rfList.Add(new ReplacementField("<STIncomeTax>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(result.IncomeTax.Value))));
            // 13- Replace tag from template with value - e.g. 3519:
            rfList.Add(new ReplacementField("<STClassIEESNIC>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(result.ClassIEES.Value))));
            // 14- Replace tag from template with value - e.g. 4607:
            rfList.Add(new ReplacementField("<STClassIERSNIC>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(result.ClassIERS.Value))));
            // 15- Replace tag from template with value - e.g. 148:
            rfList.Add(new ReplacementField("<STClassIINIC>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(result.ClassII.Value))));
            // 16- Replace tag from template with value - e.g. 24432:
            rfList.Add(new ReplacementField("<STClassIVNIC>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(result.ClassIV.Value))));
            // 17- Replace tag from template with value - e.g. 144373:
            rfList.Add(new ReplacementField("<STTotalTax>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(result.TotalTax.Value))));
            #endregion
            // Tags are listed in template order, but the returned array holds one entry per tag
            // and nothing here deduplicates them.
            return rfList.ToArray();
        }

        /// <summary>
        /// Produces the per-partner working for the second sheet part, intended to be called once
        /// per partner. The income-tax band chain is run twice for that partner: first on other
        /// income alone, then on other income plus their profit share. The tax due on business
        /// income is then taken from both totals, and Class II and Class IV NIC are computed on the
        /// profit share.
        /// </summary>
        internal static Lib.Common.PDF.ReplacementField[] GetWorkingsSelfEmloyedSecondPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage,
            HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator, InternalPartner selectedPartner, bool showPartnerName)
        {
            // This is a list of all fields to replace:
            List<ReplacementField> rfList = new List<ReplacementField>();
            // Variables:
            InternalProject thisProject = illustrationPage.SelectedProject;

            #region  Workings - sheet - second page part - per selected partner
            // 2- Replace tag from template with value - £:
            rfList.Add(new ReplacementField("<CurrencySymbol>", false,
                new ParaReplacementFieldSection("", countryInfoPage.CurrencySymbol)));
            // 3- Replace tag from template value - Business name.
            rfList.Add(new ReplacementField("<BusName>", false,
                new ParaReplacementFieldSection("", clientPage.BusinessName)));
            // 4- Replace tag from template value - Business name - e.g. Partnership / Self employed.
            rfList.Add(new ReplacementField("<BusinessName>", false,
                new ParaReplacementFieldSection("", (calculator.NumberOfBusinessOwners(thisProject.Partners) > 1 ? "Partnership" : "Self employed"))));
            // 5- Replace tag from template value - Name of the partner.
            string pName = showPartnerName ? selectedPartner.Name : "";
            // When showPartnerName is false, the tag is still replaced, but with an empty string,
            // so no placeholder text is left in the output.
            rfList.Add(new ReplacementField("<PartnerName>", false,
                new ParaReplacementFieldSection("", pName)));

            // 6- Income tax calculation 1st half - Replace tags from template value - per selected partner.
            int ITIncome = selectedPartner.OIncome;
            // ITIncome starts as the partner's other income and is reused further down for the
            // with-profits pass, so every field of this first pass has to be computed before it is
            // increased.
            rfList.Add(new ReplacementField("<OtherIncome>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(selectedPartner.OIncome))));
            // Each (int) cast below truncates toward zero, so a calculator value of 1234.9 is
            // shown and carried forward as 1234, and later steps work from the truncated figures.
            int PAF = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, ITIncome);
            rfList.Add(new ReplacementField("<PersonalAllowance>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(PAF))));
            // The taxable income is derived from the income and the allowance just computed, so
            // the allowance must come first.
            int TaxableIncome = (int)calculator.TaxableIncome(ITIncome, PAF);
            rfList.Add(new ReplacementField("<TaxableIncome>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxableIncome))));
            // The rate is multiplied by 100 and printed with ToString rather than the currency
            // formatter, so the template shows a percentage figure, e.g. a rate of 0.2 gives 20.
            rfList.Add(new ReplacementField("<ITBasic>", false,
                new ParaReplacementFieldSection("", (hmrc.ITBasic * 100).ToString())));
            // The band calculators take taxable income, a zero, and the HMRC band thresholds; the
            // basic-band amount must be computed before the higher band, because TaxedAt40 takes
            // it as an input.
            int TBasic = (int)calculator.TaxedAt20(TaxableIncome, 0, hmrc.ITHighBand);
            rfList.Add(new ReplacementField("<TaxableAtITBasic>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TBasic))));
            // TaxedAtTotal pairs each band's amount with that band's rate from the same HMRC year,
            // and the same pairing is repeated for the higher and additional bands.
            int TaxedAtBasic = (int)calculator.TaxedAtTotal(TBasic, hmrc.ITBasic);
            rfList.Add(new ReplacementField("<TaxedAtITBasic>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxedAtBasic))));
            rfList.Add(new ReplacementField("<ITHigher>", false,
                new ParaReplacementFieldSection("", (hmrc.ITHigher * 100).ToString())));
            // The higher-band amount depends on TBasic as well as both band thresholds, so
            // reordering these lines changes the figure.
            int THigher = (int)calculator.TaxedAt40(TaxableIncome, 0, TBasic, hmrc.ITHighBand, hmrc.ITAddBand);
            rfList.Add(new ReplacementField("<TaxableAtITHigher>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(THigher))));
            int TaxedAtHigher = (int)calculator.TaxedAtTotal(THigher, hmrc.ITHigher);
            rfList.Add(new ReplacementField("<TaxedAtITHigher>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxedAtHigher))));
            rfList.Add(new ReplacementField("<ITAdd>", false,
                new ParaReplacementFieldSection("", (hmrc.ITAdd * 100).ToString())));
            // The additional-band amount is derived only from taxable income and the
            // additional-band threshold.
            int TAdditionalHigher = (int)calculator.TaxedAt45(TaxableIncome, hmrc.ITAddBand);
            rfList.Add(new ReplacementField("<TaxableAtITAdd>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TAdditionalHigher))));
            int TaxedAtAdditionalHigher = (int)calculator.TaxedAtTotal(TAdditionalHigher, hmrc.ITAdd);
            rfList.Add(new ReplacementField("<TaxedAtITAdd>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxedAtAdditionalHigher))));
            // The three band taxes are summed by the calculator into the tax payable on other
            // income alone, which is kept for the business-income comparison further down.
            int TaxWOBP = (int)calculator.TotalTaxPayable(new double[] { TaxedAtBasic, TaxedAtHigher, TaxedAtAdditionalHigher });
            rfList.Add(new ReplacementField("<TaxPayableExcluding>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxWOBP))));

            // 7- Income tax calculation 2nd half (with business profits)- Replace tags from template value - per selected partner.
            int BP = (int)Math.Round(thisProject.NetProfit * (selectedPartner.ProfitPer / 100f), MidpointRounding.AwayFromZero);
            // BP is the partner's share of net profit: ProfitPer is divided by 100f so the
            // fraction is kept, and midpoints round away from zero. For example, a net profit of
            // 327907 at 50% gives 163953.5, which becomes 163954.
            rfList.Add(new ReplacementField("<Profit>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(BP))));
            // From here on, ITIncome means other income plus profit share, and the second pass of
            // the band chain runs on this larger figure.
            ITIncome = ITIncome + BP;
            // The allowance is recomputed on the larger income rather than reusing PAF, so the two
            // passes can show different allowances.
            int PAFI = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, ITIncome);
            rfList.Add(new ReplacementField("<PersonalAllowanceInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(PAFI))));
            int TaxableIncomeI = (int)calculator.TaxableIncome(ITIncome, PAFI);
            rfList.Add(new ReplacementField("<TaxableIncomeInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxableIncomeI))));

            // This is the same band sequence as the first pass, applied to the with-profits
            // taxable income, with the same dependency of the higher band on the basic-band
            // amount.
            int TBasicI = (int)calculator.TaxedAt20(TaxableIncomeI, 0, hmrc.ITHighBand);
            rfList.Add(new ReplacementField("<TaxableAtITBasicInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TBasicI))));
            int TaxedAtBasicI = (int)calculator.TaxedAtTotal(TBasicI, hmrc.ITBasic);
            rfList.Add(new ReplacementField("<TaxedAtITBasicInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxedAtBasicI))));
            int THigherI = (int)calculator.TaxedAt40(TaxableIncomeI, 0, TBasicI, hmrc.ITHighBand, hmrc.ITAddBand);
            rfList.Add(new ReplacementField("<TaxableAtITHigherInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(THigherI))));
            int TaxedAtHigherI = (int)calculator.TaxedAtTotal(THigherI, hmrc.ITHigher);
            rfList.Add(new ReplacementField("<TaxedAtITHigherInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxedAtHigherI))));
            int TAdditionalHigherI = (int)calculator.TaxedAt45(TaxableIncomeI, hmrc.ITAddBand);
            rfList.Add(new ReplacementField("<TaxableAtITAddInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TAdditionalHigherI))));
            int TaxedAtAdditionalHigherI = (int)calculator.TaxedAtTotal(TAdditionalHigherI, hmrc.ITAdd);
            rfList.Add(new ReplacementField("<TaxedAtITAddInc>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxedAtAdditionalHigherI))));
            // TaxWBP is the total tax with business profits included, and it is shown on its own
            // under <TaxPayableIncluding>.
            int TaxWBP = (int)calculator.TotalTaxPayable(
                new double[] { TaxedAtBasicI, TaxedAtHigherI, TaxedAtAdditionalHigherI });
            // The tax attributed to business income is derived from the without-profits and
            // with-profits totals and fills <TaxPayableTotal>.
            int TaxOI = (int)calculator.TaxPayableForBusinessIncome(TaxWOBP, TaxWBP);
            rfList.Add(new ReplacementField("<TaxPayableIncluding>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxWBP))));
            rfList.Add(new ReplacementField("<TaxPayableTotal>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxOI))));

            // Both NIC figures use only the partner's profit share and FProfit with the HMRC year
            // values, not their other income, and both are truncated to int here.
            int FinalNIbII = (int)calculator.ClassIINIC(BP, selectedPartner.FProfit, hmrc);
            rfList.Add(new ReplacementField("<ClassIINICTotal>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(FinalNIbII))));
            int ClassIVNIC = (int)calculator.ClassIVNIC(BP, selectedPartner.FProfit, hmrc);
            rfList.Add(new ReplacementField("<ClassIVNICTotal>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(ClassIVNIC))));
            #endregion
            return rfList.ToArray();
        }

        /// <summary>
        /// Builds the third sheet part as a table with one row per partner plus three totals. It
        /// repeats, in parallel arrays indexed by partner, the same two-pass income-tax and NIC
        /// chain that the second part runs for a single partner. The currency symbol is folded into
        /// each formatted amount here instead of being supplied as its own tag.
        /// </summary>
        internal static Lib.Common.PDF.ReplacementField[] GetWorkingsSelfEmloyedThirdPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage,
            HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            // This is a list of all fields to replace:
            List<ReplacementField> rfList = new List<ReplacementField>();
            // Variables:
            InternalProject thisProject = illustrationPage.SelectedProject;

            #region Workings - sheet - third page part
            // 1- Replace tag from template value - Business name.
            rfList.Add(new ReplacementField("<BusName>", false,
                new ParaReplacementFieldSection("", clientPage.BusinessName)));

            #region third page part
            // OI begins as each partner's other income and is overwritten in place inside the loop
            // with income plus profit share.
            int[] OI = thisProject.Partners.Select(partner => partner.OIncome).ToArray();
            // Every array is sized to the partner count. With no partners, the loop does not run,
            // the table gets no cells and each Sum() below returns 0.
            int[] PAF = new int[thisProject.Partners.Length];
            int[] TaxableIncome = new int[thisProject.Partners.Length];
            int[] TBasic = new int[thisProject.Partners.Length];
            int[] TaxedAtBasic = new int[thisProject.Partners.Length];
            int[] THigher = new int[thisProject.Partners.Length];
            int[] TaxedAtHigher = new int[thisProject.Partners.Length];
            int[] TAdditionalHigher = new int[thisProject.Partners.Length];
            int[] TaxedAtAdditionalHigher = new int[thisProject.Partners.Length];
            int[] TaxWOBP = new int[thisProject.Partners.Length];
            int[] BP = new int[thisProject.Partners.Length];
            int[] PAFI = new int[thisProject.Partners.Length];
            int[] TaxableIncomeI = new int[thisProject.Partners.Length];
            int[] TBasicI = new int[thisProject.Partners.Length];
            int[] TaxedAtBasicI = new int[thisProject.Partners.Length];
            int[] THigherI = new int[thisProject.Partners.Length];
            int[] TaxedAtHigherI = new int[thisProject.Partners.Length];
            int[] TAdditionalHigherI = new int[thisProject.Partners.Length];
            int[] TaxedAtAdditionalHigherI = new int[thisProject.Partners.Length];
            int[] TaxWBP = new int[thisProject.Partners.Length];
            int[] TaxOI = new int[thisProject.Partners.Length];
            int[] FinalNIbII = new int[thisProject.Partners.Length];
            // Class IV NIC is held as double, so the per-partner cells and the total use the
            // calculator's value without the int truncation applied to the other columns.
            double[] ClassIVNIC = new double[thisProject.Partners.Length];

            // Cells are added four per partner, in the order name, income tax, Class II NIC and
            // Class IV NIC. The column count passed to CreateTableFromCells depends on this.
            List<TableCell> cells = new List<TableCell>();
            for (int i = 0; i < thisProject.Partners.Length; i++)
            {

                // The without-profits pass must read OI[i] before the update to OI[i] further down
                // in this iteration; after that update, OI[i] holds the with-profits income.
                PAF[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, OI[i]);
                TaxableIncome[i] = (int)calculator.TaxableIncome(OI[i], PAF[i]);

                TBasic[i] = (int)calculator.TaxedAt20(TaxableIncome[i], 0, hmrc.ITHighBand);
                TaxedAtBasic[i] = (int)calculator.TaxedAtTotal(TBasic[i], hmrc.ITBasic);

                THigher[i] = (int)calculator.TaxedAt40(TaxableIncome[i], 0, TBasic[i], hmrc.ITHighBand, hmrc.ITAddBand);
                TaxedAtHigher[i] = (int)calculator.TaxedAtTotal(THigher[i], hmrc.ITHigher);

                TAdditionalHigher[i] = (int)calculator.TaxedAt45(TaxableIncome[i], hmrc.ITAddBand);
                TaxedAtAdditionalHigher[i] = (int)calculator.TaxedAtTotal(TAdditionalHigher[i], hmrc.ITAdd);

                TaxWOBP[i] = (int)calculator.TotalTaxPayable(
                    new double[] { TaxedAtBasic[i], TaxedAtHigher[i], TaxedAtAdditionalHigher[i] });

                // The profit share is rounded the same way as in the second part (e.g. 327907 at
                // 50% gives 163954), so a partner's row matches their individual working.
                BP[i] = (int)Math.Round(
                    thisProject.NetProfit * (thisProject.Partners[i].ProfitPer / 100f), MidpointRounding.AwayFromZero);
                // Overwriting OI[i] here is what makes the allowance and band calls below operate
                // on income including profit.
                OI[i] = OI[i] + BP[i];

                PAFI[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, OI[i]);
                TaxableIncomeI[i] = (int)calculator.TaxableIncome(OI[i], PAFI[i]);

                TBasicI[i] = (int)calculator.TaxedAt20(TaxableIncomeI[i], 0, hmrc.ITHighBand);
                TaxedAtBasicI[i] = (int)calculator.TaxedAtTotal(TBasicI[i], hmrc.ITBasic);

                THigherI[i] = (int)calculator.TaxedAt40(TaxableIncomeI[i], 0, TBasicI[i], hmrc.ITHighBand, hmrc.ITAddBand);
                TaxedAtHigherI[i] = (int)calculator.TaxedAtTotal(THigherI[i], hmrc.ITHigher);

                TAdditionalHigherI[i] = (int)calculator.TaxedAt45(TaxableIncomeI[i], hmrc.ITAddBand);
                TaxedAtAdditionalHigherI[i] = (int)calculator.TaxedAtTotal(TAdditionalHigherI[i], hmrc.ITAdd);

                TaxWBP[i] = (int)calculator.TotalTaxPayable(
                    new double[] { TaxedAtBasicI[i], TaxedAtHigherI[i], TaxedAtAdditionalHigherI[i] });
                // Only TaxOI, FinalNIbII and ClassIVNIC reach the output; the intermediate arrays
                // exist to feed this chain.
                TaxOI[i] = (int)calculator.TaxPayableForBusinessIncome(TaxWOBP[i], TaxWBP[i]);
                FinalNIbII[i] = (int)calculator.ClassIINIC(BP[i], thisProject.Partners[i].FProfit, hmrc);
                // No (int) cast is applied here, unlike Class II above, which keeps any fractional
                // part for the table cell and the total.
                ClassIVNIC[i] = calculator.ClassIVNIC(BP[i], thisProject.Partners[i].FProfit, hmrc);
                // Enlist partner data:
                cells.Add(new TableCell(thisProject.Partners[i].Name, true, TableReplacementFieldSectionCell.CellAlignment.Left));
                // In this part the currency symbol is passed to each formatted amount, whereas the
                // first and second parts leave it to the <CurrencySymbol> tag.
                cells.Add(new TableCell(FormatDoubleToCurrency(TaxOI[i], countryInfoPage.CurrencySymbol)));
                cells.Add(new TableCell(FormatDoubleToCurrency(FinalNIbII[i], countryInfoPage.CurrencySymbol)));
                cells.Add(new TableCell(FormatDoubleToCurrency(ClassIVNIC[i], countryInfoPage.CurrencySymbol)));
            }
            // The 4 passed here must equal the number of cells added per partner in the loop, or
            // the rows would shift across columns.
            rfList.Add(new ReplacementField("<PartnerInformation>", false,
                CreateTableFromCells(cells, 4)));
            // Totals
            rfList.Add(new ReplacementField("<TotalIncomeTax>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(TaxOI.Sum(), countryInfoPage.CurrencySymbol))));
            // Totals are summed from the per-partner arrays, so each equals the sum of the values
            // behind that table column; the income-tax and Class II columns were truncated to int
            // before being summed.
            rfList.Add(new ReplacementField("<TotalClassIINIC>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(FinalNIbII.Sum(), countryInfoPage.CurrencySymbol))));
            // The Class IV total sums unrounded doubles, so it can differ from adding up the
            // displayed cell values.
            rfList.Add(new ReplacementField("<TotalClassIVNIC>", false,
                new ParaReplacementFieldSection("", FormatDoubleToCurrency(ClassIVNIC.Sum(), countryInfoPage.CurrencySymbol))));
            #endregion
            #endregion
            return rfList.ToArray();
        }

        /// <summary>
        /// Builds the salary route's first sheet part. It reuses the shared first-part builder,
        /// feeding it a salary-route result instead of the default-route result.
        /// </summary>
        internal static Lib.Common.PDF.ReplacementField[] GetWorkingsSalaryRouteFirstPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage,
            HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            InternalProject thisProject = illustrationPage.SelectedProject;
            // The default route has to be calculated first because the salary-route calculation
            // takes its result as an input.
            Result dResult = calculator.CalculateDefaultRoute(thisProject, clientPage, hmrc);
            // The salary percentage from the illustration summary input is the other
            // salary-specific input; the project and HMRC year are the same ones used for the
            // default route.
            Result sResult = calculator.CalculateSalaryRoute(thisProject, dResult, hmrc, illustrationPage.SummaryInput.SalaryPer);
            // Only sResult is passed on, so the fields returned for this part are built from the
            // salary-route figures.
            return GetFirstPartReplacementFields(clientPage, illustrationPage, hmrc, countryInfoPage, calculator, sResult);
        }
    }
}
