using AF.Common;
using App.ITP.Common.Internals;
using System;
using Lib.Common.PDF;
using System.Collections.Generic;
using Lib.Common.Pages;
using Lib.Common.Externals;
using App.ITP.Common.TaxCalculations;
using App.ITP.Common.Pages;
using System.Linq;

namespace App.ITP.Common.ProposalMode
{
    internal static partial class ProposalModeControllerFieldReplacer
    {
        /// <summary>
        /// Builds the report placeholders for the goodwill workings. Figures are worked out per
        /// business owner, then only totals reach the report. All values are truncated to int, so
        /// each step loses any pence before the next step uses it.
        /// </summary>
        internal static ReplacementField[] GetWorkingsGoodwillFirstPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator)
        {
            List<ReplacementField> result = new List<ReplacementField>();

            result.Add(new ReplacementField("<BusName>", false, new ParaReplacementFieldSection("", clientPage.BusinessName)));

            InternalProject project = illustrationPage.SelectedProject;
            // The owner count from the calculator is passed to the goodwill gain calculation to
            // share out the goodwill. It may differ from the length of the Partners array, which
            // sizes the per-owner arrays.
            int numOwners = calculator.NumberOfBusinessOwners(project.Partners);

            //A - Taxable gain on goodwill transferred to company
            //B - less annual exempt amount
            //C - gain liable to capital gains tax
            //D - total income received from the company including dividends
            //E - total capital gains tax payable on incorporation of business (Entrepreneurs Rate)
            //F - total capital gains tax payable on incorporation of business (CGT Rate)
            //F1 - total capital gains tax payable on incorporation of business (Higher Rate on dividends)
            //G - total tax payable on incorporation of business using Entrepreneurs Rate
            //H - total car benefit in kind charged on individual employee
            //I - employment income other than car benefit in kind
            //J - total employee remuneration
            //K - total personnel most relevant allowance
            //L - total taxable income these other income
            //M - tax payable at 20% on income other than company dividends
            //N - tax payable at 20% on total income
            //O - tax payable at 40% on income other than company dividends
            //P - tax payable ad 40% on total income
            //Q - tax payable at 45% on income other than company dividends
            //R - tax payable at 45% on total income
            //S - total tax payable on employee remuneration
            //T - Class 1 National Insurance - Employees contribution
            //U - Class 1 National Insurance - Employers contribution
            //V - Class 1A National Insurance - Employers contribution
            //W - Original Business total income inclusive of goodwill and will now be entirely from the company - Employee's element
            //X - Original Business total allowance
            //Y - Original Business taxable income
            //Z - Original Business tax payable at 20% on income
            //Across one for each business owner
            int[] Ze_JA = new int[project.Partners.Length];
            int[] Zf_JB = new int[project.Partners.Length];
            int[] Zg_JC = new int[project.Partners.Length];
            int[] Zh_JD = new int[project.Partners.Length];
            int[] Zi_JE = new int[project.Partners.Length];
            int[] Zj_JF = new int[project.Partners.Length];
            int[] Zk_JG = new int[project.Partners.Length];
            int[] Zl_JH = new int[project.Partners.Length];
            int[] Zm_JI = new int[project.Partners.Length];
            int[] Zn_JJ = new int[project.Partners.Length];
            int[] Zo_JK = new int[project.Partners.Length];
            int[] Zp_JL = new int[project.Partners.Length];
            int[] Zq_JM = new int[project.Partners.Length];
            int[] Zr_JN = new int[project.Partners.Length];
            int[] Zs_JO = new int[project.Partners.Length];
            int[] Zt_JP = new int[project.Partners.Length];
            int[] Zu_JQ = new int[project.Partners.Length];
            int[] Zv_JR = new int[project.Partners.Length];
            int[] Zw_JS = new int[project.Partners.Length];
            int[] Zx_JT = new int[project.Partners.Length];
            int[] Zy_JU = new int[project.Partners.Length];
            int[] Zz_JV = new int[project.Partners.Length];
            int[] AaA_JW = new int[project.Partners.Length];
            int[] AaB_JX = new int[project.Partners.Length];
            int[] AaC_JY = new int[project.Partners.Length];
            int[] AaD_JZ = new int[project.Partners.Length];
            int[] AaE_Ka = new int[project.Partners.Length];
            int[] AaF_Kb = new int[project.Partners.Length];
            int[] AaG_Kc = new int[project.Partners.Length];
            int[] AaH_Kd = new int[project.Partners.Length];
            int[] AaI_Ke = new int[project.Partners.Length];
            int[] AaJ_Kf = new int[project.Partners.Length];
            int[] AaK_Kg = new int[project.Partners.Length];
            int[] AaL_Kh = new int[project.Partners.Length];
            int[] AaM_Ki = new int[project.Partners.Length];
            int[] AaN_Kj = new int[project.Partners.Length];
            int[] AaO_Kk = new int[project.Partners.Length];
            int[] AaP_Kl = new int[project.Partners.Length];
            int[] AaQ_Km = new int[project.Partners.Length];
            int[] AaR_Kn = new int[project.Partners.Length];
            int[] AaS_Ko = new int[project.Partners.Length];
            int[] Za_JAK = new int[project.Partners.Length];
            int[] Zb_JAL = new int[project.Partners.Length];
            int[] Zd_JAN = new int[project.Partners.Length];
            int[] Ze_JAO = new int[project.Partners.Length];
            int[] Zg_JAQ = new int[project.Partners.Length];
            int[] AaA_JAS = new int[project.Partners.Length];
            int[] Bd_JAX = new int[project.Partners.Length];
            int[] BE_JAY = new int[project.Partners.Length];
            int[] Bi_JBA = new int[project.Partners.Length];
            int[] BA_JAZ = new int[project.Partners.Length];
            int[] Bj_JBB = new int[project.Partners.Length];
            int[] BF_JBC = new int[project.Partners.Length];
            int[] AaZ_Kp = new int[project.Partners.Length];

            int i;
            for (i = 0; i < project.Partners.Length; i++)
            {
                //A - Taxable gain on goodwill transferred to company
                Ze_JA[i] = (int)calculator.TaxableGainOnGoodwillTransferred(project.Partners[i], numOwners, project.GWill);

                //B - less annual exempt amount
                Zf_JB[i] = (int)calculator.LessAnnualExemption(hmrc.Aexempt, Ze_JA[i]);

                //C - gain liable to capital gains tax
                Zg_JC[i] = (int)calculator.GainLiableToCapitalGainsTax(Ze_JA[i], Zf_JB[i]);

                //D - total income received from the company including dividends
                Zh_JD[i] = (int)calculator.TotalIncome(project.Partners[i].Inco, project.Partners[i].OIncome, project.Partners[i].RIncome, project.Partners[i].CarBik);

                //E - total tax payable on incorporation of business (Entrepreneurs Rate)
                Zi_JE[i] = (int)Math.Round(calculator.EnterprenuersRate(project.ERelief, Zg_JC[i], hmrc.EntRate), MidpointRounding.AwayFromZero);

                //F - total capital gains tax payable on incorporation of business (Entrepreneurs Rate)
                Zj_JF[i] = (int)Math.Round(calculator.CapitalGainsTax(project.ERelief, Zh_JD[i], Zg_JC[i], hmrc), MidpointRounding.AwayFromZero);

                //F1 - total capital gains tax payable on incorporation of business (Higher Rate on dividends)
                Zk_JG[i] = (int)Math.Round(calculator.HigherCapitalGains(project.ERelief, Zh_JD[i], Zg_JC[i], hmrc), MidpointRounding.AwayFromZero);

                //G - total tax payable on incorporation of business using Entrepreneurs Rate 
                Zl_JH[i] = (int)calculator.TotalTaxPayable(Zi_JE[i], Zj_JF[i], Zk_JG[i]);

                //H - total car benefit in kind charged on individual employee
                Zm_JI[i] = (int)calculator.CarBenefitInKind(project.Partners[i].Inco, project.Partners[i].CarBik);

                //I - employment income other than car benefit in kind
                Zn_JJ[i] = project.Partners[i].OIncome + project.Partners[i].RIncome;

                //J - total employee remuneration
                Zo_JK[i] = Zm_JI[i] + Zn_JJ[i];

                //K - total personnel most relevant allowance
                Zp_JL[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, Zo_JK[i]);

                //L - total taxable income these other income
                Zq_JM[i] = (int)calculator.TaxableIncome(Zo_JK[i], Zp_JL[i]);

                //M - tax payable at 20% on income other than company dividends
                Zr_JN[i] = (int)calculator.TaxedAt20(Zq_JM[i], 0, hmrc.ITHighBand);

                //N - tax payable at 20% on total income
                Zs_JO[i] = (int)calculator.TaxedAtTotal(Zr_JN[i], hmrc.ITBasic);

                //O - tax payable at 40% on income other than company dividends
                Zt_JP[i] = (int)calculator.TaxedAt40(Zq_JM[i], 0, Zr_JN[i], hmrc.ITHighBand, hmrc.ITAddBand);

                //P - tax payable ad 40% on total income
                Zu_JQ[i] = (int)calculator.TaxedAtTotal(Zt_JP[i], hmrc.ITHigher);

                //Q - tax payable at 45% on income other than company dividends
                Zv_JR[i] = (int)calculator.TaxedAt45(Zq_JM[i], hmrc.ITAddBand);

                //R - tax payable at 45% on total income
                Zw_JS[i] = (int)calculator.TaxedAtTotal(Zv_JR[i], hmrc.ITAdd);

                //S - total tax payable on employee remuneration
                Zx_JT[i] = (int)calculator.TotalTaxPayable(Zs_JO[i], Zu_JQ[i], Zw_JS[i]);

                //T - Class 1 National Insurance - Employees contribution
                Zy_JU[i] = (int)calculator.ClassIEmployeesNIC(project.Partners[i].RIncome, hmrc, 0, 0);

                //U - Class 1 National Insurance - Employers contribution
                Zz_JV[i] = (int)calculator.ClassIEmployersNIC(project.Partners[i].RIncome, hmrc, 0, 0);

                //V - Class 1A National Insurance - Employers contribution
                AaA_JW[i] = (int)calculator.ClassIAEmployersNIC(project.Partners[i].RIncome, project.Partners[i].Inco, project.Partners[i].CarBik, hmrc, Zz_JV[i]);

                //W - Original Business total income inclusive of goodwill and will now be entirely from the company - Employee's element
                AaB_JX[i] = Ze_JA[i] + Zh_JD[i];

                //X - Original Business total allowance
                AaC_JY[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, AaB_JX[i]);

                //Y - Original Business taxable income
                AaD_JZ[i] = (int)calculator.TaxableIncome(AaB_JX[i], AaC_JY[i]);

                //Z - Original Business tax payable at 20% on income
                AaE_Ka[i] = (int)calculator.TaxedAt20(AaD_JZ[i], 0, hmrc.ITHighBand);

                //AaF - Original Business tax payable at 20% on total income
                AaF_Kb[i] = (int)calculator.TaxedAtTotal(AaE_Ka[i], hmrc.ITBasic);

                //AaG - Original Business income taxed at 40%
                AaG_Kc[i] = (int)calculator.TaxedAt40(AaD_JZ[i], 0, AaE_Ka[i], hmrc.ITHighBand, hmrc.ITAddBand);

                //AaH - Original Business tax payable at 40% on total income
                AaH_Kd[i] = (int)calculator.TaxedAtTotal(AaG_Kc[i], hmrc.ITHigher);

                //AaI - Original Business income taxed at 45%
                AaI_Ke[i] = (int)calculator.TaxedAt45(AaD_JZ[i], hmrc.ITAddBand);
                // Tax payable at 45% on the original business income.
                AaJ_Kf[i] = (int)calculator.TaxedAtTotal(AaI_Ke[i], hmrc.ITAdd);
                // AaK is the total tax on the original business income, made up of the 20%, 40%
                // and 45% parts.
                AaK_Kg[i] = (int)calculator.TotalTaxPayable(AaF_Kb[i], AaH_Kd[i], AaJ_Kf[i]);

                //AaL - Increased Tax Liability IN YEAR of incorporation before allocation of dividends - Employee's element
                AaL_Kh[i] = AaK_Kg[i] - Zx_JT[i];

                //AaM - Increased NICs for Employees
                AaM_Ki[i] = (int)calculator.ClassIEmployeesNIC(project.Partners[i].RIncome, hmrc, Ze_JA[i], Zy_JU[i]);

                //AaN - Increased NICs for Employers
                AaN_Kj[i] = (int)calculator.ClassIEmployersNIC(project.Partners[i].RIncome, hmrc, Ze_JA[i], Zz_JV[i]);

                //AaO - what income would be taxed as cash dividend
                AaO_Kk[i] = (int)calculator.GoodwillTakenAsCashDividend(Ze_JA[i], hmrc.CTCredit, hmrc.DivAll);

                //AaP - Original Business total allowance
                AaP_Kl[i] = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, Zh_JD[i] + AaO_Kk[i]);

                //AaQ - Original Business taxable income 
                AaQ_Km[i] = (int)calculator.TaxableIncome(Zh_JD[i] + AaO_Kk[i], AaP_Kl[i]);

                //Dividend
                //AaR - Unused basic rate band brought forward
                AaR_Kn[i] = (int)Math.Round(calculator.UnusedBasicRateBandsBeforeDiv(Zh_JD[i], 0, 0, hmrc.ITHighBand, AaP_Kl[i], hmrc.DivAll, AaO_Kk[i]), MidpointRounding.AwayFromZero);

                //Dividend
                //AaS - Unused higher rate band brought forward
                AaS_Ko[i] = (int)Math.Round(calculator.UnusedHigherRateBandsBeforeDiv(Zh_JD[i], 0, 0, hmrc.ITAddBand, AaP_Kl[i], hmrc.DivAll, AaO_Kk[i]), MidpointRounding.AwayFromZero);

                //Bonus
                Za_JAK[i] = (int)calculator.TaxedAt20Gross(AaO_Kk[i], AaQ_Km[i], 0, AaQ_Km[i], hmrc.ITHighBand, hmrc.ITPA, hmrc.DivAll);
                // Basic rate tax on the grossed-up bonus.
                Zb_JAL[i] = (int)calculator.TaxedAtTotal(Za_JAK[i], hmrc.ITBasic);

                //Dividend
                //AaU - Tax payable at basic rate on dividends
                double Zc_JAM = calculator.UnusedBasicRateBandsBeforeDiv(project.Partners[i].RIncome, project.Partners[i].CarBik, project.Partners[i].OIncome, hmrc.ITHighBand, AaP_Kl[i], hmrc.DivAll, AaO_Kk[i]);
                // Dividend tax at 0% depends on the basic rate bonus figure (Za_JAK), so the bonus
                // steps above must run first.
                Zd_JAN[i] = (int)calculator.DividendTaxedAt0(AaO_Kk[i], AaQ_Km[i], Za_JAK[i], hmrc.ITHighBand, Zc_JAM);
                // Basic rate tax on dividends, applied to the 0% band amount.
                Ze_JAO[i] = (int)calculator.TaxedAtTotal(Zd_JAN[i], hmrc.BRDivs);

                //Bonus
                Zg_JAQ[i] = (int)calculator.TaxedAt40Gross(AaO_Kk[i], AaQ_Km[i], Za_JAK[i], hmrc.ITHighBand, hmrc.ITAddBand);
                // Higher rate tax on the grossed-up bonus.
                AaA_JAS[i] = (int)calculator.TaxedAtTotal(Zg_JAQ[i], hmrc.ITHigher);

                //Dividend
                //AaV - Tax payable at 32.5% on dividends
                Bd_JAX[i] = (int)calculator.DividendTaxedAt325(AaO_Kk[i], AaR_Kn[i], AaS_Ko[i]);
                // Dividend tax totals take the corporation tax credit into account as well as the
                // dividend rate.
                BE_JAY[i] = (int)calculator.TaxedAtDividendTotal(Bd_JAX[i], hmrc.CTCredit, hmrc.CTDivs);

                //Bonus
                Bi_JBA[i] = (int)calculator.TaxedAt45Gross(AaO_Kk[i], AaQ_Km[i], Za_JAK[i], Zg_JAQ[i], hmrc.ITAddBand);
                // Additional rate tax on the grossed-up bonus.
                BA_JAZ[i] = (int)calculator.TaxedAtTotal(Bi_JBA[i], hmrc.ITAdd);

                //Dividend
                //AaW - Tax payable at 37.5% on dividends
                Bj_JBB[i] = (int)calculator.DividendTaxedAt375(AaO_Kk[i], AaQ_Km[i], Zd_JAN[i], Bd_JAX[i], hmrc.ITAddBand);
                // Dividend tax at the additional dividend rate.
                BF_JBC[i] = (int)calculator.TaxedAtDividendTotal(Bj_JBB[i], hmrc.CTCredit, hmrc.ARDivs);

                //Dividend
                //AaX
                AaZ_Kp[i] = (int)calculator.TotalTaxPayable(Zb_JAL[i], Ze_JAO[i], AaA_JAS[i], BA_JAZ[i], BE_JAY[i], BF_JBC[i]);
                // The dividend route's net cost is the extra tax over the owner's existing
                // employee tax, so the tax already paid on remuneration (S) is taken off the gross
                // total.
                AaZ_Kp[i] -= Zx_JT[i];
            }
            //--Proposal mode results - only answers useful for proposal are the results as a total for the incorporation, so not individual business owner results are provided
            int totalIncreasedTax = AaL_Kh.Sum(x => x);      // AaL total increased tax
            int totalEmployeeNIC = AaM_Ki.Sum(x => x);       // AaM total NI employee
            int totalEmployerNIC = AaN_Kj.Sum(x => x);       // AaN total NI employer
            // This is the total taxable goodwill gain across all owners (A summed).
            int Zf18 = Ze_JA.Sum(x => x);
            // The employer NIC on goodwill is worked out for all partners together, not per owner.
            int goodwillEmployerNIC = (int)calculator.GW_ERNIC(project.Partners, project.GWill, hmrc);
            // The relief base is the goodwill gain summed over all owners plus the employer NIC on
            // goodwill. Both are costs to the company that can be set against its profits.
            int corporationTaxBase = Zf18 + goodwillEmployerNIC;
            // The rate is applied to the combined base and then rounded half away from zero. For
            // example a base of 50001 at 0.2 gives 10000.2, which rounds to 10000.
            int corporationTaxRelief = (int)Math.Round(corporationTaxBase * hmrc.CTSmall, MidpointRounding.AwayFromZero);

            //Net cost of bonus route
            int Za_net_cost = totalIncreasedTax + totalEmployeeNIC + totalEmployerNIC + corporationTaxRelief * -1;
            result.Add(new ReplacementField("<NetCostOfBonus>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(Za_net_cost, countryInfoPage.CurrencySymbol))));

            //Cost of Capital Gains
            int TotalCgtOnGoodwill = Zl_JH.Sum(x => x);
            result.Add(new ReplacementField("<CGTOnGwill>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(TotalCgtOnGoodwill, countryInfoPage.CurrencySymbol))));

            // A positive figure means the bonus route costs more than the capital gains tax route.
            // A negative one means it saves money. For example a net cost of 12500 against 9000 of
            // capital gains tax gives 3500.
            int Total_SavingsBF = Za_net_cost - TotalCgtOnGoodwill;
            result.Add(new ReplacementField("<TotalSavingBonus>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(Total_SavingsBF, countryInfoPage.CurrencySymbol))));

            // This is the dividend route's net cost summed across owners. Unlike the bonus route,
            // no corporation tax relief is taken off.
            int Zc_NetCostOfDividend = AaZ_Kp.Sum(x => x);
            result.Add(new ReplacementField("<NetCostOfDiv>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(Zc_NetCostOfDividend, countryInfoPage.CurrencySymbol))));

            // This uses the same sign rule as the bonus saving. The dividend net cost less the
            // total capital gains tax is positive when the dividend route costs more.
            int Total_SavingsAF = Zc_NetCostOfDividend - TotalCgtOnGoodwill;
            result.Add(new ReplacementField("<TotalSavingDiv>", false, new ParaReplacementFieldSection("", FormatDoubleToCurrency(Total_SavingsAF, countryInfoPage.CurrencySymbol))));

            return result.ToArray();
        }
    }
}
