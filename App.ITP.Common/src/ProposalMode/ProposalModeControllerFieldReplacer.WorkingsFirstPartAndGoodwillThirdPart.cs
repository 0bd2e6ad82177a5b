/*
 * Builds the placeholder-to-text replacement fields for two proposal document sections. The first
 * section holds company figures from the selected project and the precomputed Result, with taxable
 * profit split across the HMRC year's small, marginal and full corporation tax bands. The second
 * runs a per-partner comparison for the goodwill amount, reading figures from the ITaxCalculator:
 * capital gains tax on selling it, extra income tax and NIC if it is taken as a bonus, and extra
 * tax if it is taken as a dividend. The per-partner results become a six-column table, and partner
 * totals fill the summary fields. Each method fills a new list and returns it as an array, so the
 * same tag, such as "<BusName>" or "<CTSmall>", can appear in both sections without conflict.
 */
using AF.Common;
using App.ITP.Common.ProposalMode;
using App.ITP.Common.TaxCalculations;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using Lib.Common.Externals;
using Lib.Common.PDF;
using Lib.Common.Pages;
using System.Linq;
using System;
using System.Collections.Generic;

namespace App.ITP.Common.ProposalMode
{
    internal static partial class ProposalModeControllerFieldReplacer
    {

        /// <summary>
        /// Amounts here are passed to FormatDoubleToCurrency with an empty symbol, because the
        /// symbol has its own "&lt;CurrencySymbol&gt;" field. Inputs such as turnover, cost of
        /// sales and overheads come from the project; derived totals such as gross profit, taxable
        /// profit and the taxes come from result. The band fields further down are computed here
        /// from result.TaxableProfit and the hmrc thresholds.
        /// </summary>
        private static ReplacementField[] GetFirstPartReplacementFields(
            ClientPage clientPage,
            ITPIllustrationPage illustrationPage,
            HMRCYear hmrc,
            CountryInfoPage countryInfoPage,
            ITaxCalculator calculator,
            Result result
            )
        {
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            // Every project-level value below is read from the project currently selected on the
            // illustration page.
            InternalProject project = illustrationPage.SelectedProject;

            replacementFields.Add(new ReplacementField("<BusName>", false,
                new ParaReplacementFieldSection("", clientPage.BusinessName)));

            replacementFields.Add(new ReplacementField("<CurrencySymbol>", false,
                new ParaReplacementFieldSection("", countryInfoPage.CurrencySymbol)));


            replacementFields.Add(new ReplacementField("<LSTTurn>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency(project.Turn, string.Empty))));


            replacementFields.Add(new ReplacementField("<LSTCOS>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency(project.COS, string.Empty))));

            replacementFields.Add(new ReplacementField("<LSTGrossProfit>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency(result.GrossProfit.Value, string.Empty))));


            replacementFields.Add(new ReplacementField("<LSTDirSal>", false,
                new ParaReplacementFieldSection("",
               FormatDoubleToCurrency(result.DirectorsRemuneration.Value, string.Empty))));


            // Employer Class 1 NIC is negated so the workings can show it as a deduction; the same
            // value is emitted unsigned as "<LSTClassIERSNIC>" further down.
            replacementFields.Add(new ReplacementField("<LSTClassIERSNICNeg>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency(result.ClassIERS.Value * -1, string.Empty))));

            replacementFields.Add(new ReplacementField("<LSTOhds>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency(project.Ohds, string.Empty))));


            // Sums, over all partners, the company's vehicle running costs minus the business
            // mileage payments it makes, using each partner's Inco, RunCost and CarBik. The total
            // is rounded half away from zero before the int cast, so 1234.5 becomes 1235 and -2.5
            // becomes -3.
            double LSTEquipmentAndRunning = project.Partners.Sum(t => calculator.VehicleRunningCostsInCompany(t.Inco, t.RunCost) - calculator.BusinessMileagePaymentsMadeByCompany(t.Inco, t.CarBik));
            replacementFields.Add(new ReplacementField("<LSTRunCostAndCA>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency((int)Math.Round(LSTEquipmentAndRunning,MidpointRounding.AwayFromZero), string.Empty))));

            replacementFields.Add(new ReplacementField("<LSTTaxableProfit>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency(result.TaxableProfit.Value, string.Empty))));



            replacementFields.Add(new ReplacementField("<LSTCorpTax>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency(result.CorporationTax.Value, string.Empty))));



            replacementFields.Add(new ReplacementField("<LSTIncomeTax>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency(result.IncomeTax.Value, string.Empty))));

            replacementFields.Add(new ReplacementField("<LSTClassIEESNIC>", false,
               new ParaReplacementFieldSection("",
               FormatDoubleToCurrency(result.ClassIEES.Value, string.Empty))));

            replacementFields.Add(new ReplacementField("<LSTClassIERSNIC>", false,
               new ParaReplacementFieldSection("",
               FormatDoubleToCurrency(result.ClassIERS.Value, string.Empty))));


            replacementFields.Add(new ReplacementField("<LSTTotalTax>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency(result.TotalTax.Value, string.Empty))));


            // The small-rate band takes taxable profit up to CTProfitSmall. For example, with
            // profit 80,000 and a limit of 50,000 the amount is 50,000; with profit 30,000 it is
            // 30,000.
            double CTSmallAmount = result.TaxableProfit.Value < hmrc.CTProfitSmall ? result.TaxableProfit.Value : hmrc.CTProfitSmall;

            // The result is kept unrounded so that the sum at ResultSum can be rounded once; only
            // the displayed copies are rounded.
            double LSTSmallResult = CTSmallAmount * hmrc.CTSmall;

            replacementFields.Add(new ReplacementField("<CTSmallAmount>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency((int)Math.Round(CTSmallAmount, MidpointRounding.AwayFromZero), string.Empty))));


            // The rate is shown as a percentage by multiplying by 100 and using default ToString,
            // with no currency formatting or rounding.
            replacementFields.Add(new ReplacementField("<CTSmall>", false,
              new ParaReplacementFieldSection("",
             (hmrc.CTSmall * 100).ToString())));

            replacementFields.Add(new ReplacementField("<CTSmallResult>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency((int)Math.Round(LSTSmallResult, MidpointRounding.AwayFromZero), string.Empty))));



            // The marginal band is profit above CTProfitSmall, floored at 0 here and capped by the
            // next line at the band width CTProfitBig - CTProfitSmall. With small 50,000 and big
            // 300,000: profit 80,000 gives 30,000, profit 400,000 gives 250,000, and profit 40,000
            // gives 0.
            double MRTaxRateAmount = result.TaxableProfit.Value - hmrc.CTProfitSmall > 0 ? result.TaxableProfit.Value - hmrc.CTProfitSmall : 0;
            MRTaxRateAmount = MRTaxRateAmount < (hmrc.CTProfitBig - hmrc.CTProfitSmall) ? MRTaxRateAmount : (hmrc.CTProfitBig - hmrc.CTProfitSmall);

            double LSTMRTaxRate = MRTaxRateAmount * hmrc.MRTaxRate;


            replacementFields.Add(new ReplacementField("<MRTaxRateAmount>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency((int)Math.Round(MRTaxRateAmount, MidpointRounding.AwayFromZero), string.Empty))));


              replacementFields.Add(new ReplacementField("<MRTaxRate>", false,
                new ParaReplacementFieldSection("",
               (hmrc.MRTaxRate * 100).ToString())));

            replacementFields.Add(new ReplacementField("<MRTaxRateResult>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency((int)Math.Round(LSTMRTaxRate, MidpointRounding.AwayFromZero), string.Empty))));



            // The full-rate band is profit above CTProfitBig, else 0. Profit 400,000 with big
            // 300,000 gives 100,000. For non-negative profit and Big at least Small, the three
            // band amounts add up to the taxable profit.
            double CTFullAmount = result.TaxableProfit.Value - hmrc.CTProfitBig > 0 ? result.TaxableProfit.Value - hmrc.CTProfitBig : 0;

            double LSTCTFull = CTFullAmount * hmrc.CTFull;


            replacementFields.Add(new ReplacementField("<CTFullAmount>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency((int)Math.Round(CTFullAmount, MidpointRounding.AwayFromZero), string.Empty))));


            replacementFields.Add(new ReplacementField("<CTFull>", false,
              new ParaReplacementFieldSection("",
             (hmrc.CTFull * 100).ToString())));

            replacementFields.Add(new ReplacementField("<CTFullResult>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency((int)Math.Round(LSTCTFull, MidpointRounding.AwayFromZero), string.Empty))));



            // The three band amounts are summed unrounded and rounded once for display. In the
            // 80,000 example this gives 50,000 + 30,000 + 0 = 80,000.
            double LSTAmountSum = CTSmallAmount + CTFullAmount + MRTaxRateAmount;

            replacementFields.Add(new ReplacementField("<AmountSum>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency((int)Math.Round(LSTAmountSum, MidpointRounding.AwayFromZero), string.Empty))));

            // The three unrounded band taxes are summed and then rounded once, so this total can
            // differ by one from the sum of the three rounded result fields shown above it.
            double LSTResultSum = LSTSmallResult + LSTCTFull + LSTMRTaxRate;

            replacementFields.Add(new ReplacementField("<ResultSum>", false,
                new ParaReplacementFieldSection("",
                FormatDoubleToCurrency((int)Math.Round(LSTResultSum, MidpointRounding.AwayFromZero), string.Empty))));




            return replacementFields.ToArray();
        }

        /// <summary>
        /// For every partner, the loop fills parallel int arrays indexed like project.Partners.
        /// Array i feeds later steps for the same partner, and each calculator result is truncated
        /// toward zero by its int cast unless Math.Round is applied first. One table row is added
        /// per partner, and the summary fields are sums over the arrays. With zero partners the
        /// table is empty and every sum is 0.
        /// </summary>
        internal static ReplacementField[] GetWorkingsGoodwillThirdPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage,
            HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            List<ReplacementField> replacementFields = new List<ReplacementField>();

            replacementFields.Add(new ReplacementField("<BusName>", false,
                new ParaReplacementFieldSection("", clientPage.BusinessName)));

            InternalProject project = illustrationPage.SelectedProject;

            // The owner count is worked out once from all partners and passed into each partner's
            // goodwill-gain calculation, so each gain depends on how many owners share the
            // goodwill.
            int numberOfBusinessOwners = calculator.NumberOfBusinessOwners(project.Partners);

            // Every array has one slot per partner. The values that reach the document are the CGT
            // totals, the extra bonus income tax, both bonus NIC figures, the net dividend tax and
            // the goodwill gains.
            int[] WUnroundedGWGain = new int[project.Partners.Length];
            int[] WGainLessExempt = new int[project.Partners.Length];
            int[] WGainLiableToCGT = new int[project.Partners.Length];
            int[] WTotalIncome = new int[project.Partners.Length];


            int[] WEntRelief = new int[project.Partners.Length];
            int[] WCGTax = new int[project.Partners.Length];
            int[] WHighCGT = new int[project.Partners.Length];
            int[] WTotalTAxPayable = new int[project.Partners.Length];
            int[] WGWCarBik = new int[project.Partners.Length];
            int[] WGWResult = new int[project.Partners.Length];


            int[] WAdditionalBenefit = new int[project.Partners.Length];

            int[] WITGrossIncome = new int[project.Partners.Length];
            int[] WITTaxableIncome = new int[project.Partners.Length];

            int[] WITTaxedAt20 = new int[project.Partners.Length];
            int[] WITUpTo35DBand = new int[project.Partners.Length];
            int[] WITAdditionalTaxRate = new int[project.Partners.Length];
            int[] WITTaxedAt40TaxRate = new int[project.Partners.Length];
            int[] WITAdditionalTaxRate2 = new int[project.Partners.Length];

            int[] WITTaxedAt45 = new int[project.Partners.Length];
            int[] WITTotalTaxPayable = new int[project.Partners.Length];

            int[] WIENational = new int[project.Partners.Length];
            int[] WIERSNational = new int[project.Partners.Length];
            int[] WIANational = new int[project.Partners.Length];

            int[] TotalIncomeTax = new int[project.Partners.Length];
            int[] WITGrossIncomeGW = new int[project.Partners.Length];
            int[] WITTaxableIncomeGW = new int[project.Partners.Length];

            int[] WITTaxedAt20Bonus = new int[project.Partners.Length];
            int[] WITUpTo35DBandBonus = new int[project.Partners.Length];
            int[] WITAdditionalTaxRateBonus = new int[project.Partners.Length];
            int[] WITTaxedAt40TaxRateBonus = new int[project.Partners.Length];
            int[] WITAdditionalTaxRate2Bonus = new int[project.Partners.Length];

            int[] WITTaxedAt45Bonus = new int[project.Partners.Length];

            int[] WITTotalTaxPayableBonus = new int[project.Partners.Length];
            int[] WBonusResult = new int[project.Partners.Length];

            int[] WINationalBonus = new int[project.Partners.Length];
            int[] WIERSNationalBonus = new int[project.Partners.Length];

            int[] WITBonus = new int[project.Partners.Length];
            int[] WITGrossIncomeBonus = new int[project.Partners.Length];
            int[] WITTaxableIncomeBonus = new int[project.Partners.Length];


            int[] RemainingBRBWithoutBonus = new int[project.Partners.Length];
            int[] RemainingHRbWithoutBonus = new int[project.Partners.Length];
            int[] GrossableBonusDiv = new int[project.Partners.Length];
            int[] TotalTaxableIncInDivs = new int[project.Partners.Length];

            int[] WDivBRB = new int[project.Partners.Length];
            int[] DividendInBRB = new int[project.Partners.Length];
            int[] TaxLiaDividendInBRB = new int[project.Partners.Length];
            int[] WDivHRB = new int[project.Partners.Length];
            int[] DividendInHRB = new int[project.Partners.Length];
            int[] TaxLiaDividendInHRB = new int[project.Partners.Length];
            int[] DividendInAdR = new int[project.Partners.Length];
            int[] WAdRDiv = new int[project.Partners.Length];
            int[] DividendInAdRTax = new int[project.Partners.Length];
            int[] TaxLiaDividendInAdR = new int[project.Partners.Length];

            int[] TotalDiv = new int[project.Partners.Length];


            // A flat list of cells, read in row order: each partner adds exactly six, matching the
            // column count given to CreateTableFromCells. Adding or removing a cell per partner
            // requires changing that count.
            List<TableCell> tableCells = new List<TableCell>();


            for (int i = 0; i < project.Partners.Length; i++)
            {
                // The (int) cast truncates toward zero, so a gain of 1234.9 is stored as 1234.
                // Every later goodwill figure for the partner builds on this value.
                WUnroundedGWGain[i] = (int)calculator.TaxableGainOnGoodwillTransferred(project.Partners[i], numberOfBusinessOwners, project.GWill);

                // The annual exemption step and the gain liable to CGT both start from the
                // truncated gain. The liable gain drives all three CGT components below.
                WGainLessExempt[i] = (int)calculator.LessAnnualExemption(hmrc.Aexempt, WUnroundedGWGain[i]);

                WGainLiableToCGT[i] = (int)calculator.GainLiableToCapitalGainsTax(WUnroundedGWGain[i], WGainLessExempt[i]);

                // This baseline income, before any goodwill, combines the partner's Inco, OIncome,
                // RIncome and CarBik. It positions the gain in the CGT bands and is the base for
                // both the bonus and the dividend scenarios.
                WTotalIncome[i] = (int)calculator.TotalIncome(project.Partners[i].Inco, project.Partners[i].OIncome, project.Partners[i].RIncome, project.Partners[i].CarBik);

                // The three CGT parts (entrepreneurs' relief rate, basic-rate CGT and higher-rate
                // CGT) are each rounded half away from zero before being summed, so their total
                // equals the sum of the rounded parts.
                WEntRelief[i] = (int)Math.Round(calculator.EnterprenuersRate(project.ERelief, WGainLiableToCGT[i], hmrc.EntRate), MidpointRounding.AwayFromZero);

                WCGTax[i] = (int)Math.Round(calculator.CapitalGainsTax(project.ERelief, WTotalIncome[i], WGainLiableToCGT[i], hmrc), MidpointRounding.AwayFromZero);

                WHighCGT[i] = (int)Math.Round(calculator.HigherCapitalGains(
                    project.ERelief, WTotalIncome[i], WGainLiableToCGT[i],
                    hmrc), MidpointRounding.AwayFromZero);


                WTotalTAxPayable[i] = (int)calculator.TotalTaxPayable(new double[] { WEntRelief[i], WCGTax[i], WHighCGT[i] });

                // This baseline income-tax run uses car benefit plus OIncome plus RIncome (int
                // addition), then applies the personal allowance and taxable income steps.
                WGWCarBik[i] = (int)calculator.CarBenefitInKind(project.Partners[i].Inco, project.Partners[i].CarBik);

                WGWResult[i] = project.Partners[i].OIncome + project.Partners[i].RIncome;

                WAdditionalBenefit[i] = WGWCarBik[i] + WGWResult[i];

                WITGrossIncome[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, WAdditionalBenefit[i] );

                WITTaxableIncome[i] = (int)calculator.TaxableIncome(WAdditionalBenefit[i] , WITGrossIncome[i]);


                // The taxable income is split into basic, higher and additional bands using
                // ITHighBand and ITAddBand. Each slice is charged at ITBasic, ITHigher and ITAdd
                // respectively through TaxedAtTotal, and the three charges are summed at
                // WITTotalTaxPayable.
                WITTaxedAt20[i] = (int)calculator.TaxedAt20(WITTaxableIncome[i], 0, hmrc.ITHighBand);

                WITUpTo35DBand[i] = (int)calculator.TaxedAtTotal(WITTaxedAt20[i], hmrc.ITBasic);


                WITTaxedAt40TaxRate[i] = (int)calculator.TaxedAt40(WITTaxableIncome[i], 0,
                    WITTaxedAt20[i], hmrc.ITHighBand, hmrc.ITAddBand);

                WITAdditionalTaxRate[i] = (int)calculator.TaxedAtTotal(WITTaxedAt40TaxRate[i], hmrc.ITHigher);

                WITTaxedAt45[i] = (int)calculator.TaxedAt45(WITTaxableIncome[i], hmrc.ITAddBand);

                WITAdditionalTaxRate2[i] = (int)calculator.TaxedAtTotal(WITTaxedAt45[i], hmrc.ITAdd);


                WITTotalTaxPayable[i] = (int)calculator.TotalTaxPayable(new double[]{
                WITUpTo35DBand[i],
                WITAdditionalTaxRate[i],
                WITAdditionalTaxRate2[i],
                });

                // Baseline employee and employer NIC are computed on RIncome with zero extra
                // amounts. They are passed back in as the base when NIC on the bonus is computed.
                WIENational[i] = (int)calculator.ClassIEmployeesNIC(project.Partners[i].RIncome, hmrc, 0, 0);
                WIERSNational[i] = (int)calculator.ClassIEmployersNIC(project.Partners[i].RIncome, hmrc, 0, 0);
                WIANational[i] = (int)calculator.ClassIAEmployersNIC(project.Partners[i].RIncome, project.Partners[i].Inco, project.Partners[i].CarBik, hmrc, WIERSNational[i]);


                // In the bonus scenario the goodwill gain is added to baseline total income, and
                // the same allowance, band and rate steps as the baseline run are applied again.
                TotalIncomeTax[i] = WUnroundedGWGain[i] + WTotalIncome[i];

                WITGrossIncomeGW[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, TotalIncomeTax[i]);

                WITTaxableIncomeGW[i] = (int)calculator.TaxableIncome(TotalIncomeTax[i], WITGrossIncomeGW[i]);



                WITTaxedAt20Bonus[i] = (int)calculator.TaxedAt20(WITTaxableIncomeGW[i], 0, hmrc.ITHighBand);

                WITUpTo35DBandBonus[i] = (int)calculator.TaxedAtTotal(WITTaxedAt20Bonus[i], hmrc.ITBasic);


                WITTaxedAt40TaxRateBonus[i] = (int)calculator.TaxedAt40(WITTaxableIncomeGW[i], 0,
                    WITTaxedAt20Bonus[i], hmrc.ITHighBand, hmrc.ITAddBand);

                WITAdditionalTaxRateBonus[i] = (int)calculator.TaxedAtTotal(WITTaxedAt40TaxRateBonus[i], hmrc.ITHigher);

                WITTaxedAt45Bonus[i] = (int)calculator.TaxedAt45(WITTaxableIncomeGW[i], hmrc.ITAddBand);

                WITAdditionalTaxRate2Bonus[i] = (int)calculator.TaxedAtTotal(WITTaxedAt45Bonus[i], hmrc.ITAdd);


                WITTotalTaxPayableBonus[i] = (int)calculator.TotalTaxPayable(new double[]{
                WITUpTo35DBandBonus[i],
                WITAdditionalTaxRateBonus[i],
                WITAdditionalTaxRate2Bonus[i],
                });

                // The extra income tax from taking the goodwill as a bonus is the bonus-scenario
                // tax minus the baseline tax. For example, 25,000 - 5,000 gives 20,000 for this
                // partner's table cell.
                WBonusResult[i] = WITTotalTaxPayableBonus[i] - WITTotalTaxPayable[i];


                // NIC on the bonus is computed from RIncome, the goodwill gain and the matching
                // baseline NIC figure, separately for employees and employers.
                WINationalBonus[i] = (int)calculator.ClassIEmployeesNIC(project.Partners[i].RIncome, hmrc, WUnroundedGWGain[i], WIENational[i]);
                WIERSNationalBonus[i] = (int)calculator.ClassIEmployersNIC(project.Partners[i].RIncome, hmrc, WUnroundedGWGain[i], WIERSNational[i]);



                // In the dividend scenario the gain is turned into a cash dividend using CTCredit
                // and DivAll. That dividend is stacked on top of baseline total income for the
                // allowance and taxable-income steps.
                WITBonus[i] = (int)calculator.GoodwillTakenAsCashDividend(WUnroundedGWGain[i], hmrc.CTCredit, hmrc.DivAll);


                WITGrossIncomeBonus[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, WTotalIncome[i] + WITBonus[i]);

                WITTaxableIncomeBonus[i] = (int)calculator.TaxableIncome(WTotalIncome[i] + WITBonus[i], WITGrossIncomeBonus[i]);


                // The remaining basic-rate and higher-rate band space before the dividend is
                // rounded half away from zero. It is passed to DividendTaxedAt325 to place the
                // dividend in the higher band.
                RemainingBRBWithoutBonus[i] = (int)Math.Round(calculator.UnusedBasicRateBandsBeforeDiv(
                    WTotalIncome[i], 0, 0, hmrc.ITHighBand, WITGrossIncomeBonus[i], hmrc.DivAll, WITBonus[i]),MidpointRounding.AwayFromZero);

                RemainingHRbWithoutBonus[i] = (int)Math.Round(calculator.UnusedHigherRateBandsBeforeDiv(WTotalIncome[i],
                    0, 0, hmrc.ITAddBand, WITGrossIncomeBonus[i], hmrc.DivAll, WITBonus[i]), MidpointRounding.AwayFromZero);



                // This portion of the dividend falls in the basic-rate band and is charged at
                // ITBasic. The next steps work out the dividend in each band and its liability at
                // BRDivs, CTDivs and ARDivs, the last two also reduced via CTCredit.
                GrossableBonusDiv[i] = (int)calculator.TaxedAt20Gross(
                WITBonus[i], WITTaxableIncomeBonus[i], 0, WITTaxableIncomeBonus[i], hmrc.ITHighBand,
                hmrc.ITPA, hmrc.DivAll);

                WDivBRB[i] = (int)calculator.TaxedAtTotal(GrossableBonusDiv[i], hmrc.ITBasic);

                // Unlike RemainingBRBWithoutBonus above, this call passes the partner's RIncome,
                // CarBik and OIncome directly. Its unrounded result is used only by
                // DividendTaxedAt0.
                double UnusedBasicRateBandsBeforeDiv = calculator.UnusedBasicRateBandsBeforeDiv(
                    project.Partners[i].RIncome,
                    project.Partners[i].CarBik,
                    project.Partners[i].OIncome,
                    hmrc.ITHighBand,
                    WITGrossIncomeBonus[i],
                    hmrc.DivAll,
                    WITBonus[i]);

                DividendInBRB[i] = (int)calculator.DividendTaxedAt0(
                    WITBonus[i], WITTaxableIncomeBonus[i], GrossableBonusDiv[i],
                   hmrc.ITHighBand, UnusedBasicRateBandsBeforeDiv);

                TaxLiaDividendInBRB[i] = (int)calculator.TaxedAtTotal(DividendInBRB[i], hmrc.BRDivs);



                TotalTaxableIncInDivs[i] = (int)calculator.TaxedAt40Gross(WITBonus[i], WITTaxableIncomeBonus[i],
                GrossableBonusDiv[i], hmrc.ITHighBand, hmrc.ITAddBand);

                WDivHRB[i] = (int)calculator.TaxedAtTotal(TotalTaxableIncInDivs[i], hmrc.ITHigher);


                DividendInHRB[i] = (int)calculator.DividendTaxedAt325(
                     WITBonus[i], RemainingBRBWithoutBonus[i], RemainingHRbWithoutBonus[i]
                     );

                TaxLiaDividendInHRB[i] = (int)calculator.TaxedAtDividendTotal(DividendInHRB[i], hmrc.CTCredit, hmrc.CTDivs);


                DividendInAdR[i] = (int)calculator.TaxedAt45Gross(WITBonus[i], WITTaxableIncomeBonus[i],
                    GrossableBonusDiv[i], TotalTaxableIncInDivs[i], hmrc.ITAddBand);

                WAdRDiv[i] = (int)calculator.TaxedAtTotal(DividendInAdR[i], hmrc.ITAdd);

                DividendInAdRTax[i] = (int)calculator.DividendTaxedAt375(
                    WITBonus[i],
                    WITTaxableIncomeBonus[i],
                    DividendInBRB[i],
                    DividendInHRB[i],
                    hmrc.ITAddBand);

                TaxLiaDividendInAdR[i] = (int)calculator.TaxedAtDividendTotal(DividendInAdRTax[i], hmrc.CTCredit, hmrc.ARDivs);

                // The dividend-scenario total adds six figures: the band charges at ITBasic,
                // ITHigher and ITAdd, and the dividend liabilities for the basic, higher and
                // additional bands.
                TotalDiv[i] = (int)calculator.TotalTaxPayable(new double[]{
                WDivBRB[i],
                TaxLiaDividendInBRB[i],
                WDivHRB[i],
                WAdRDiv[i],
                TaxLiaDividendInHRB[i],
                TaxLiaDividendInAdR[i],
                });

                // Subtracting the baseline income tax leaves only the extra tax from the dividend
                // route. For example, 30,000 - 5,000 gives 25,000, the figure shown in the
                // dividend column.
                TotalDiv[i] -= WITTotalTaxPayable[i];


                // The row's columns are: partner name, CGT on the goodwill sale, extra income tax
                // on the bonus, employee NIC on the bonus, employer NIC on the bonus, and extra
                // tax on the dividend. They are formatted with the country's currency symbol.
                tableCells.Add(new TableCell(project.Partners[i].Name, true));

                tableCells.Add(new TableCell(
                    FormatDoubleToCurrency(WTotalTAxPayable[i], countryInfoPage.CurrencySymbol)));

                tableCells.Add(new TableCell(
                    FormatDoubleToCurrency(WBonusResult[i], countryInfoPage.CurrencySymbol)));

                tableCells.Add(new TableCell(
                    FormatDoubleToCurrency(WINationalBonus[i], countryInfoPage.CurrencySymbol)));

                tableCells.Add(new TableCell(
                    FormatDoubleToCurrency(WIERSNationalBonus[i], countryInfoPage.CurrencySymbol)));

                tableCells.Add(new TableCell(
                    FormatDoubleToCurrency(TotalDiv[i], countryInfoPage.CurrencySymbol)));


            }



            // Six columns, one for each cell added per partner in the loop above.
            replacementFields.Add(new ReplacementField("<PartnerInformation>", false,
               CreateTableFromCells(tableCells, 6)));

            // The totals use LINQ Sum over int arrays, which is checked and throws
            // OverflowException if a total exceeds int range. An empty partner list gives 0.
            replacementFields.Add(new ReplacementField("<TotalGWSold>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(WTotalTAxPayable.Sum(),
              countryInfoPage.CurrencySymbol))));


            // "<TotalIncomeTax>" and "<TaxOnBonus>" show the same sum of WBonusResult. The NIC
            // totals are also each shown twice, under "<TotalClassINIC>"/"<NicOnBonus>" and
            // "<TotalClassIANIC>"/"<EESNIC2>".
            replacementFields.Add(new ReplacementField("<TotalIncomeTax>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(WBonusResult.Sum(),
              countryInfoPage.CurrencySymbol))));


            replacementFields.Add(new ReplacementField("<TotalClassINIC>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(WINationalBonus.Sum(),
              countryInfoPage.CurrencySymbol))));


            replacementFields.Add(new ReplacementField("<TotalClassIANIC>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(WIERSNationalBonus.Sum(),
              countryInfoPage.CurrencySymbol))));



            replacementFields.Add(new ReplacementField("<TotalDiv>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(TotalDiv.Sum(),
              countryInfoPage.CurrencySymbol))));



            // The total goodwill gain across all partners, using the truncated per-partner gains.
            int BonusWillSale = WUnroundedGWGain.Sum();
            replacementFields.Add(new ReplacementField("<GWBonus>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(BonusWillSale,
              countryInfoPage.CurrencySymbol))));



            // This figure is computed once for all partners from the project goodwill and the HMRC
            // year, not summed from per-partner arrays.
            int BonusERN = (int)calculator.GW_ERNIC(project.Partners, project.GWill, hmrc);
            replacementFields.Add(new ReplacementField("<EESNIC>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(BonusERN,
              countryInfoPage.CurrencySymbol))));




            // The gain total plus that amount forms the base for the saving at the small
            // corporation tax rate.
            int TotalLSTBonus = BonusWillSale + BonusERN;
            replacementFields.Add(new ReplacementField("<TaxableIncome>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(TotalLSTBonus,
              countryInfoPage.CurrencySymbol))));


            // The saving is the base times CTSmall, rounded half away from zero. For example,
            // (100,000 + 12,000) × 0.2 gives 22,400.
            int CGTSaving = (int)Math.Round(TotalLSTBonus * hmrc.CTSmall, MidpointRounding.AwayFromZero);
            replacementFields.Add(new ReplacementField("<CTSmall>", false,
              new ParaReplacementFieldSection("",
             (hmrc.CTSmall * 100).ToString())));

            replacementFields.Add(new ReplacementField("<CGTSaving>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(CGTSaving,
              countryInfoPage.CurrencySymbol))));

            int TaxBonus = WBonusResult.Sum();
            replacementFields.Add(new ReplacementField("<TaxOnBonus>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(TaxBonus,
              countryInfoPage.CurrencySymbol))));



            int NI1Bonus = WINationalBonus.Sum();
            replacementFields.Add(new ReplacementField("<NicOnBonus>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(NI1Bonus,
              countryInfoPage.CurrencySymbol))));



            // The saving is negated so it reads as a reduction, matching its sign in the Total
            // below.
            replacementFields.Add(new ReplacementField("<TaxSaved>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(CGTSaving * -1,
              countryInfoPage.CurrencySymbol))));



            int NI1Div = WIERSNationalBonus.Sum();

            replacementFields.Add(new ReplacementField("<EESNIC2>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(NI1Div,
              countryInfoPage.CurrencySymbol))));


            // The net result is extra bonus income tax plus employee and employer NIC on the
            // bonus, minus the saving. For example, 20,000 + 3,000 + 4,000 - 22,400 gives 4,600.
            int ResultSum = TaxBonus + NI1Bonus + NI1Div + CGTSaving*-1;
            replacementFields.Add(new ReplacementField("<Total>", false,
              new ParaReplacementFieldSection("",
              FormatDoubleToCurrency(ResultSum,
              countryInfoPage.CurrencySymbol))));

            return replacementFields.ToArray();
        }
    }
}
