/*
 * Builds the ordered array of replacement fields that fill a goodwill workings page: each entry
 * pairs a placeholder token such as <CGT> with the text to put in its place. After the business,
 * currency and partner fields, it works out figures through ITaxCalculator in four stages: the
 * taxable gain on goodwill and its capital gains tax, the partner's income tax and NIC with no
 * goodwill, the same tax if the gain is taken as a bonus, and the same tax if it is taken as a
 * dividend. Each later calculation uses results cast to int earlier in the method, so the order of
 * steps is part of the logic. The bonus and dividend stages each report their extra tax as the
 * difference from the no-goodwill tax payable.
 */
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;
using Lib.Common.Externals;
using Lib.Common.PDF;
using Lib.Common.Pages;
using System;
using System.Collections.Generic;

using AF.Common;


namespace App.ITP.Common.ProposalMode
{
    /// <summary>
    /// created as part of fee-prclemr - Mar'17.
    /// The "helper" methods in ProposalModeController had some logic encapsulated in them that wasn't /needed, or wasn't changed as part of this project, or weren't part of the analytics group
    /// Moved to this new class to avoid making the code fragile.
    /// </summary>
    internal static partial class ProposalModeControllerFieldReplacer
    {
        /// <summary>
        /// the enumerated replacement field updates. ***There was bad code about, swapping ints in and out - this was dangerous as someone else could change the value without 
        /// realising it was being used as an int.  Have changed to calculate as an int (rather than swap between 0 and 1 to int in an int to string method.
        /// </summary>
        /// <param name="AI"></param>
        /// <param name="illustrationPage"></param>
        /// <param name="hmrc"></param>
        /// <param name="countryInfoPage"></param>
        /// <param name="clientPage"></param>
        /// <param name="calculator"></param>
        /// <param name="selectedPartner"></param>
        /// <param name="showPartnerName"></param>
        /// <returns></returns>
        internal static ReplacementField[] GetWorkingsGoodwillSecondPartReplacementFields(IApplicationInterface AI, ITPIllustrationPage illustrationPage, HMRCYear hmrc, CountryInfoPage countryInfoPage, ClientPage clientPage, ITaxCalculator calculator, InternalPartner selectedPartner, bool showPartnerName)
        {
            // Fields go into the list in the order they are added, and that order is kept in the
            // array returned at the end.
            List<ReplacementField> ret = new List<ReplacementField>();

            // This field and the two after it hold plain text from the pages and involve no
            // calculation.
            ret.Add(new ReplacementField("<BusName>", false
                , new ParaReplacementFieldSection("", clientPage.BusinessName)));

            // The currency symbol
            ret.Add(new ReplacementField("<CurrencySymbol>", false
                , new ParaReplacementFieldSection("", countryInfoPage.CurrencySymbol)));

            // The partner name
            string partnerName = (showPartnerName) ? selectedPartner.Name : "";

            // When showPartnerName is false the token becomes an empty string. selectedPartner is
            // still used for every later calculation, so it must be non-null in both cases.
            ret.Add(new ReplacementField("<PartnerName>", false
                , new ParaReplacementFieldSection("", partnerName)));

            // SelectedProject must be set, because project.Partners, GWill and ERelief are read
            // below. The owner count from NumberOfBusinessOwners is passed to the goodwill gain
            // calculation, which is how that gain depends on the number of owners.
            InternalProject project = illustrationPage.SelectedProject;
            // All subsequent calculations are whole £'s only (as the  tax calculations are int/int division, may result in small differences)
            //  The number of business owners
            int numberOfBusinessOwners = calculator.NumberOfBusinessOwners(project.Partners);
            // The taxable gain on GW
            int taxGainOnGoodwill = (int)calculator.TaxableGainOnGoodwillTransferred(selectedPartner, numberOfBusinessOwners, project.GWill);

            // The (int) cast truncates toward zero, so a gain of 12,345.99 becomes 12,345. Every
            // stage below starts from this truncated figure.
            ret.Add(new ReplacementField("<TaxGainOnGW>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxGainOnGoodwill))));
            // Less annual exemption
            int amountLessAnnualExemption =(int) calculator.LessAnnualExemption(hmrc.Aexempt, taxGainOnGoodwill);

            // LessAnnualExemption gets the annual exemption from the HMRC year and the truncated
            // gain. Its result feeds the gain liable to CGT on the next step.
            ret.Add(new ReplacementField("<AnnualEx>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(amountLessAnnualExemption))));

            // Gain liable to CGT
            int gainLiableToCGT = (int)calculator.GainLiableToCapitalGainsTax(taxGainOnGoodwill, amountLessAnnualExemption);

            // The gain liable to CGT is the base for all three CGT bands below: the entrepreneur's
            // rate, the CGT rate and the higher rate.
            ret.Add(new ReplacementField("<GainToCGT>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(gainLiableToCGT))));

            // ----------- Capital Gains Tax -------------

            // Total Income
            int totalIncome = (int)calculator.TotalIncome(selectedPartner.Inco, selectedPartner.OIncome, selectedPartner.RIncome, selectedPartner.CarBik);

            // At Entrepenuer's Rate
            int taxedAtEntrepenuers = (int)Math.Round(calculator.EnterprenuersRate(project.ERelief, gainLiableToCGT, hmrc.EntRate), MidpointRounding.AwayFromZero);

            // At the Capital Gains Tax rate
            int gainsTaxedAtCGTRate = (int)Math.Round(calculator.CapitalGainsTax(project.ERelief, totalIncome, gainLiableToCGT, hmrc), MidpointRounding.AwayFromZero);

            // the rates
            ret.Add(new ReplacementField("<CGTRate>", false
                , new ParaReplacementFieldSection("", (hmrc.CGTRate * 100d).ToString())));


            // taxed
            ret.Add(new ReplacementField("<TaxedAtCGTRate>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(gainsTaxedAtCGTRate))));

            // Remaining CGT at higher rate
            int higherCapitalGains = (int)Math.Round(calculator.HigherCapitalGains(project.ERelief, totalIncome, gainLiableToCGT, hmrc), MidpointRounding.AwayFromZero);
            //<HighCGT> -> Higher rate of capital gains tax - e.g. 18%
            ret.Add(new ReplacementField("<HighCGT>", false
                , new ParaReplacementFieldSection("", (hmrc.HighCGT * 100d).ToString())));

            // Like the two figures above it, the higher-rate amount is rounded with
            // MidpointRounding.AwayFromZero before the cast, so 1,234.5 becomes 1,235 rather than
            // the 1,234 a plain truncation gives.
            ret.Add(new ReplacementField("<TaxedAtHighCGT>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(higherCapitalGains))));

            // Total Capital Gains tax payable
            int capitalGainsTaxPayable = (int)calculator.TotalTaxPayable(new double[] { taxedAtEntrepenuers, gainsTaxedAtCGTRate, higherCapitalGains });
            // The total is worked from the three rounded band amounts. Any rounding in those
            // amounts carries into this total.
            ret.Add(new ReplacementField("<CGT>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(capitalGainsTaxPayable))));

            // ------------- Income Tax --------------

            // The benefit in kind
            int benefitInKind = (int)calculator.CarBenefitInKind(selectedPartner.Inco, selectedPartner.CarBik);
            // Car benefit in kind is worked from Inco and CarBik. It is the first part of the
            // no-goodwill income tax base.
            ret.Add(new ReplacementField("<CarBIK>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(benefitInKind))));

            // Other income
            int otherIncomePlus = selectedPartner.OIncome + selectedPartner.RIncome;
            // Other income here is the plain integer sum of OIncome and RIncome, with no
            // calculator call.
            ret.Add(new ReplacementField("<OtherIncomePlus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(otherIncomePlus))));

            //Total income
            int totalIncomeITB = benefitInKind + otherIncomePlus;

            // The personal alllowance
            int personalAllowance = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalIncomeITB);
            // Allowance gets the personal allowance and the AllAdd value from the HMRC year,
            // together with the combined income. The allowance can therefore change with that
            // income.
            ret.Add(new ReplacementField("<PersonalAllowance>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(personalAllowance))));

            // taxable income at basic rate
            int taxableIncome = (int)calculator.TaxableIncome(totalIncomeITB, personalAllowance);
            // Taxable income is found from the combined income and the allowance just worked out.
            // The three income tax bands below all start from this figure.
            ret.Add(new ReplacementField("<TaxableIncome>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableIncome))));

            // Each rate token shows a stored fraction scaled by 100. It is printed with the
            // default ToString, so there is no rounding and no percent sign.
            ret.Add(new ReplacementField("<ITBasic>", false
                , new ParaReplacementFieldSection("", (hmrc.ITBasic * 100d).ToString())));

            // Taxed at basic rate
            int taxedAt20 = (int)calculator.TaxedAt20(taxableIncome, 0, hmrc.ITHighBand);

            // TaxedAt20 gets 0 as its second argument and the higher band threshold. It returns
            // the amount that falls in the basic band, not the tax on it.
            ret.Add(new ReplacementField("<TaxableAtITBasic>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt20))));

            // TaxedAtTotal turns a band amount into tax using the basic rate. The same call
            // pattern is used for every band in all three scenarios.
            int taxedAtITBasic = (int)calculator.TaxedAtTotal(taxedAt20, hmrc.ITBasic);
            ret.Add(new ReplacementField("<TaxedAtITBasic>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITBasic))));

            // Taxed at high rate
            ret.Add(new ReplacementField("<ITHigher>", false
                , new ParaReplacementFieldSection("", (hmrc.ITHigher * 100d).ToString())));

            // The higher-band amount depends on the basic-band amount just computed, so TaxedAt20
            // must run before TaxedAt40.
            int taxedAt40 = (int)calculator.TaxedAt40(taxableIncome, 0, taxedAt20, hmrc.ITHighBand, hmrc.ITAddBand);
            ret.Add(new ReplacementField("<TaxableAtITHigher>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt40))));

            // The higher-rate tax is worked from the higher-band amount only.
            int taxedAtITHigher = (int)calculator.TaxedAtTotal(taxedAt40, hmrc.ITHigher);
            ret.Add(new ReplacementField("<TaxedAtITHigher>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITHigher))));

            // Taxed at highest rate
            ret.Add(new ReplacementField("<ITAdd>", false
                , new ParaReplacementFieldSection("", (hmrc.ITAdd * 100d).ToString())));

            // TaxedAt45 uses only the taxable income and the additional-rate threshold, not the
            // amounts in the lower bands.
            int taxedAt45 = (int)calculator.TaxedAt45(taxableIncome, hmrc.ITAddBand);
            ret.Add(new ReplacementField("<TaxableAtITAdd>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt45))));

            // The additional-rate tax is worked from the additional-band amount and the additional
            // rate.
            int taxedAtITAdd = (int)calculator.TaxedAtTotal(taxedAt45, hmrc.ITAdd);
            ret.Add(new ReplacementField("<TaxedAtITAdd>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITAdd))));

            // taxPayable is the no-goodwill income tax. It is used again further down as the
            // baseline that both the bonus and dividend figures subtract.
            int taxPayable = (int)calculator.TotalTaxPayable(new double[] { taxedAtITBasic, taxedAtITHigher, taxedAtITAdd });
            ret.Add(new ReplacementField("<TaxPayable>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxPayable))));

            // ------------ NIC ----------------

            // Class I Employees
            int classIEmployeesNIC = (int)calculator.ClassIEmployeesNIC(selectedPartner.RIncome, hmrc, 0, 0);
            // The two zeros give a NIC figure with no goodwill. The bonus NIC calls below pass the
            // gain and this figure in those positions.
            ret.Add(new ReplacementField("<ClassIEESNIC>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(classIEmployeesNIC))));

            // Class I Employers
            int classIEmployersNIC = (int)calculator.ClassIEmployersNIC(selectedPartner.RIncome, hmrc, 0, 0);
            // Employer NIC is computed from RIncome alone at this stage. Its result is needed by
            // the Class IA call on the next step.
            ret.Add(new ReplacementField("<ClassIERSNIC>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(classIEmployersNIC))));

            // Class IA
            int classIANIC = (int)calculator.ClassIAEmployersNIC(selectedPartner.RIncome, selectedPartner.Inco, selectedPartner.CarBik, hmrc, classIEmployersNIC);
            ret.Add(new ReplacementField("<ClassIANIC>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(classIANIC))));

            // After taking goodwill as a bonus....
            // The value taken...
            ret.Add(new ReplacementField("<ValueTakenBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxGainOnGoodwill))));

            // For the bonus stage this token holds totalIncome, the calculator's total of Inco,
            // OIncome, RIncome and CarBik. That figure is the base the goodwill bonus is added to.
            ret.Add(new ReplacementField("<OtherIncomePlus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(totalIncome))));

            // As a worked example, a gain of 100,000 and total income of 50,000 give 150,000. That
            // total drives the bonus allowance, taxable income and bands below.
            int totalIncomeAfterGW = taxGainOnGoodwill+totalIncome;
            // The allowance is worked out again on the larger income, so it may differ from the
            // no-goodwill allowance.
            int personalAllowanceBonus = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalIncomeAfterGW);
            ret.Add(new ReplacementField("<PersonalAllowanceBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(personalAllowanceBonus))));

            // The bonus steps repeat the no-goodwill steps, each applied to the income after
            // goodwill.
            int taxableIncomeBonus = (int)calculator.TaxableIncome(totalIncomeAfterGW, personalAllowanceBonus);
            ret.Add(new ReplacementField("<TaxableIncomeBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableIncomeBonus))));

            // The bonus basic-band amount comes from the bonus taxable income, with the same zero
            // and higher band threshold as before.
            int taxedAt20Bonus = (int)calculator.TaxedAt20(taxableIncomeBonus, 0, hmrc.ITHighBand);
            ret.Add(new ReplacementField("<TaxableAtITBasicBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt20Bonus))));

            // The basic-rate tax on the bonus basic-band amount.
            int taxedAtITBasicBonus = (int)calculator.TaxedAtTotal(taxedAt20Bonus, hmrc.ITBasic);
            ret.Add(new ReplacementField("<TaxedAtITBasicBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITBasicBonus))));

            // As in the no-goodwill stage, the higher band takes the basic-band amount just
            // computed, so these calls must keep their order.
            int taxedAt40Bonus = (int)calculator.TaxedAt40(taxableIncomeBonus, 0, taxedAt20Bonus, hmrc.ITHighBand, hmrc.ITAddBand);
            ret.Add(new ReplacementField("<TaxableAtITHigherBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt40Bonus))));

            // The higher-rate tax on the bonus higher-band amount.
            int taxedAtITHigherBonus = (int)calculator.TaxedAtTotal(taxedAt40Bonus, hmrc.ITHigher);
            ret.Add(new ReplacementField("<TaxedAtITHigherBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITHigherBonus))));

            // The additional-band amount depends only on the bonus taxable income and the
            // additional-rate threshold.
            int taxedAt45Bonus = (int)calculator.TaxedAt45(taxableIncomeBonus, hmrc.ITAddBand);
            ret.Add(new ReplacementField("<TaxableAtITAddBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt45Bonus))));

            // The additional-rate tax on the bonus additional-band amount.
            int taxedAtITAddBonus = (int)calculator.TaxedAtTotal(taxedAt45Bonus, hmrc.ITAdd);
            ret.Add(new ReplacementField("<TaxedAtITAddBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITAddBonus))));

            // The total bonus income tax is the sum of the three bonus band taxes.
            int taxPayableBonus = (int)calculator.TotalTaxPayable(new double[] { taxedAtITBasicBonus, taxedAtITHigherBonus, taxedAtITAddBonus });
            ret.Add(new ReplacementField("<TaxPayableBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxPayableBonus))));

            // Tax on goodwill (bonus)
            int taxOnGoodwillBonus = taxPayableBonus - taxPayable;
            // The extra tax from the bonus is a plain difference. For example, 30,000 with the
            // bonus less 12,000 without it gives 18,000.
            ret.Add(new ReplacementField("<TaxGWBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxOnGoodwillBonus))));

            // NIC  (bonus)
            int classIEmployeesNICBonus = (int)calculator.ClassIEmployeesNIC(selectedPartner.RIncome,hmrc, taxGainOnGoodwill, classIEmployeesNIC);
            // The gain and the no-goodwill employee NIC are passed where the base call passed
            // zeros, so this figure depends on the earlier NIC call.
            ret.Add(new ReplacementField("<ClassIEESNICBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(classIEmployeesNICBonus))));

            // Employer NIC for the bonus follows the same pattern, using the no-goodwill employer
            // NIC.
            int classIEmployersNICBonus = (int)calculator.ClassIEmployersNIC(selectedPartner.RIncome, hmrc, taxGainOnGoodwill, classIEmployersNIC);
            ret.Add(new ReplacementField("<ClassIERSNICBonus>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(classIEmployersNICBonus))));

            // -----------------------------------------------------

            // After taking goodwill as a dividend....
            // The value taken...

            int goodwillTakenAsCashDividend = (int)calculator.GoodwillTakenAsCashDividend(taxGainOnGoodwill, hmrc.CTCredit, hmrc.DivAll);
            // The cash dividend is worked from the gain, the CTCredit value and the DivAll value.
            // It replaces the gain in every dividend step below.
            ret.Add(new ReplacementField("<ValueTakenDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(goodwillTakenAsCashDividend))));

            // The dividend allowance uses total income plus the cash dividend. Total income here
            // is totalIncome, not the no-goodwill income tax base.
            int personalAllowanceDividend = (int)calculator.Allowance(hmrc.ITPA, hmrc.AllAdd, totalIncome + goodwillTakenAsCashDividend);
            ret.Add(new ReplacementField("<PersonalAllowanceDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(personalAllowanceDividend))));

            // Taxable income for the dividend stage is found from the same sum and the allowance
            // just worked out.
            int taxableIncomeDividend = (int)calculator.TaxableIncome(totalIncome + goodwillTakenAsCashDividend, personalAllowanceDividend);
            ret.Add(new ReplacementField("<TaxableIncomeDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableIncomeDividend))));

            // Both unused-band figures are rounded away from zero before the cast. They are used
            // only by the dividend calculation for the CTDivs band.
            int unusedBasicRateBands = (int)Math.Round(calculator.UnusedBasicRateBandsBeforeDiv(totalIncome, 0, 0, hmrc.ITHighBand, personalAllowanceDividend, hmrc.DivAll, goodwillTakenAsCashDividend), MidpointRounding.AwayFromZero);
            // The unused higher-rate band is worked the same way as the basic-rate band, but with
            // the additional-rate threshold.
            int unusedHigherRateBands = (int)Math.Round(calculator.UnusedHigherRateBandsBeforeDiv(totalIncome, 0, 0, hmrc.ITAddBand, personalAllowanceDividend, hmrc.DivAll, goodwillTakenAsCashDividend), MidpointRounding.AwayFromZero);

            // Taxed at the basic rates
            int taxedAt20Div = (int)calculator.TaxedAt20Gross(goodwillTakenAsCashDividend, taxableIncomeDividend, 0, taxableIncomeDividend, hmrc.ITHighBand, hmrc.ITPA, hmrc.DivAll);
            ret.Add(new ReplacementField("<TaxableAtITBasicDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt20Div))));

            int taxedAtITBasicDiv = (int)calculator.TaxedAtTotal(taxedAt20Div, hmrc.ITBasic);
            ret.Add(new ReplacementField("<TaxedAtITBasicDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITBasicDiv))));

            // Taxed at higher rates
            ret.Add(new ReplacementField("<BRDivs>", false
                , new ParaReplacementFieldSection("", (hmrc.BRDivs * 100d).ToString())));

            // This unused-band value passes benefitInKind as its second argument where the rounded
            // one above passed 0. It is kept unrounded and feeds only DividendTaxedAt0.
            var unused = calculator.UnusedBasicRateBandsBeforeDiv(totalIncome,benefitInKind , 0, hmrc.ITHighBand, personalAllowanceDividend, hmrc.DivAll,goodwillTakenAsCashDividend);
            // The BRDivs band amount depends on the basic-band dividend amount, so TaxedAt20Gross
            // must run first.
            int taxableAtBRDivs = (int)calculator.DividendTaxedAt0(goodwillTakenAsCashDividend, taxableIncomeDividend, taxedAt20Div, hmrc.ITHighBand, unused);
            ret.Add(new ReplacementField("<TaxableAtBRDivs>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxableAtBRDivs))));

            // The BRDivs band tax uses TaxedAtTotal, the same simple band-times-rate call as the
            // ordinary income tax bands.
            int taxedAtBRDivs = (int)calculator.TaxedAtTotal(taxableAtBRDivs, hmrc.BRDivs);
            ret.Add(new ReplacementField("<TaxedAtBRDivs>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtBRDivs))));

            // The gross higher-band amount also takes the basic-band dividend amount, following
            // the ordering in the earlier stages.
            int taxedAt40Div = (int)calculator.TaxedAt40Gross(goodwillTakenAsCashDividend, taxableIncomeDividend, taxedAt20Div, hmrc.ITHighBand, hmrc.ITAddBand);
            ret.Add(new ReplacementField("<TaxableAtITHigherDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt40Div))));

            // The higher-rate tax on the gross higher-band dividend amount.
            int taxedAtITHigherDiv = (int)calculator.TaxedAtTotal(taxedAt40Div, hmrc.ITHigher);
            ret.Add(new ReplacementField("<TaxedAtITHigherDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITHigherDiv))));

            // This amount is worked from the cash dividend and the two rounded unused-band
            // figures.
            int taxedAt325Div = (int)calculator.DividendTaxedAt325(goodwillTakenAsCashDividend, unusedBasicRateBands, unusedHigherRateBands);
            //<CTDivs> -> Higher rate of tax on dividends for companies - e.g. 38.5%.
            ret.Add(new ReplacementField("<CTDivs>", false
                , new ParaReplacementFieldSection("", (hmrc.CTDivs * 100d).ToString())));

            // The CTDivs band amount is shown before its tax, in the same way as the other bands.
            ret.Add(new ReplacementField("<TaxableAtCTDivs>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt325Div))));

            // TaxedAtDividendTotal also takes CTCredit, so its result is not simply the band
            // amount times CTDivs as it is with TaxedAtTotal.
            int taxedAtCTDivs = (int)calculator.TaxedAtDividendTotal(taxedAt325Div, hmrc.CTCredit, hmrc.CTDivs);
            ret.Add(new ReplacementField("<TaxedAtCTDivs>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtCTDivs))));

            // Taxed at additional rate
            int taxedAt45Div = (int)calculator.TaxedAt45Gross(goodwillTakenAsCashDividend, taxableIncomeDividend, taxedAt20Div, taxedAt40Div, hmrc.ITAddBand);
            ret.Add(new ReplacementField("<TaxableAtITAddDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt45Div))));

            int taxedAtITAddDiv = (int)calculator.TaxedAtTotal(taxedAt45Div, hmrc.ITAdd);
            ret.Add(new ReplacementField("<TaxedAtITAddDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtITAddDiv))));

            // The ARDivs band amount uses both the BRDivs amount and the CTDivs amount computed
            // above, so it must come after them.
            int taxedAt375Div = (int)calculator.DividendTaxedAt375(goodwillTakenAsCashDividend, taxableIncomeDividend, taxableAtBRDivs, taxedAt325Div, hmrc.ITAddBand);
            //ARDivs -> Higher rate of tax on dividends for income tax - e.g. 38.1%.
            ret.Add(new ReplacementField("<ARDivs>", false
                , new ParaReplacementFieldSection("", (hmrc.ARDivs*100d).ToString())));

            ret.Add(new ReplacementField("<TaxableAtARDivs>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAt375Div))));

            // The ARDivs tax also goes through TaxedAtDividendTotal with CTCredit.
            int taxedAtARDivs = (int)calculator.TaxedAtDividendTotal(taxedAt375Div, hmrc.CTCredit, hmrc.ARDivs);
            ret.Add(new ReplacementField("<TaxedAtARDivs>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(taxedAtARDivs))));

            // Taken as dividend
            // Tax position (dividend)
            int dividendTaxPayableto = (int)calculator.TotalTaxPayable(new double[] { taxedAtITBasicDiv, taxedAtBRDivs, taxedAtITHigherDiv, taxedAtITAddDiv, taxedAtCTDivs, taxedAtARDivs });
            // The dividend tax payable sums all six dividend-stage taxes: basic, BRDivs, higher,
            // additional, CTDivs and ARDivs.
            ret.Add(new ReplacementField("<TaxPayableDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendTaxPayableto))));

            // The variable is reused. <TaxPayableDiv> already holds the total, so this line must
            // stay after that field is built. The variable then holds the extra tax over the
            // no-goodwill taxPayable.
            dividendTaxPayableto = dividendTaxPayableto - taxPayable;

            // This shows the dividend counterpart of <TaxGWBonus>, so the two scenarios can be
            // compared against the same baseline.
            ret.Add(new ReplacementField("<TaxGWDiv>", false
                , new ParaReplacementFieldSection("", FormatDoubleToCurrency(dividendTaxPayableto))));

            // Field order in the returned array matches the order of the Add calls above.
            return ret.ToArray();
        }
        

    }
}
