/*
 * Works out what the owners of one business would pay in tax and keep, both as an unincorporated
 * sole trader or partnership and under three limited-company routes: salary, dividend, and a route
 * that pays a chosen percentage as salary. It also works out what selling or deferring goodwill
 * would cost or save. Each Calculate*Route method fills a Result step by step, from gross profit
 * through costs, taxable profit, dividends, corporation tax, income tax and NIC. Each figure is
 * rounded half away from zero into a Result field, while the unrounded double feeds the later
 * steps. The company routes read the default Result, so CalculateDefaultRoute must run first. No
 * fields are held, so each call works only from its arguments and the HMRCYear rates and
 * thresholds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using Lib.Common.Externals;
using Lib.Common.Pages;

namespace App.ITP.Common.TaxCalculations
{
    /// <summary>
    /// Stateless ITaxCalculator. Costs such as overheads, remuneration, employer NIC, drawings and
    /// dividends are carried as negative numbers, so TaxableProfit and RetainedProfit can simply
    /// add them to a profit figure.
    /// </summary>
    internal class TaxCalculator2016V1 : ITaxCalculator
    {
        #region Public Methods

        /// <summary>
        /// The label is "Partnership" when more than one partner has ProfitPer above zero,
        /// otherwise "Sole Trader". Income tax and NIC are charged on the profit left after every
        /// partner's FProfit is taken out, shared by ProfitPer. Example: Turn 100000, COS 30000 and
        /// Ohds 20000 give gross profit 70000, overheads -20000 and taxable profit 50000.
        /// </summary>
        public Result CalculateDefaultRoute(InternalProject project, ClientPage clientPage, HMRCYear options)
        {
            // Net profit is floored at zero, so a loss-making project produces no tax rather than
            // a negative tax.
            var netProfit = CalculateNetProfit(project.Turn, project.COS, project.Ohds);
            // Every partner's FProfit is subtracted from net profit, floored at zero. The ST*
            // helpers add each partner's FProfit back on top of their ProfitPer share of this
            // remainder.
            var profitsNotCoveredByFixedIncome = ProfitsNotCoveredByFixedIncome(netProfit, project.Partners);
            var routeAlias = NumberOfBusinessOwners(project.Partners) > 1 ? "Partnership" : "Sole Trader";
            var result = new Result(routeAlias, routeAlias);

            result.Turnover.Value = project.Turn;
            result.CostOfSales.Value = project.COS;
            result.GrossProfit.Value = (int)Math.Round(GrossProfit(project.Turn, project.COS), MidpointRounding.AwayFromZero);
            result.OverHeads.Value = project.Ohds * -1;

            // This uses the already rounded GrossProfit value and the negated overheads, so it
            // works out to gross profit minus Ohds.
            var taxableProfit = TaxableProfit(result.GrossProfit.Value, result.OverHeads.Value);
            result.TaxableProfit.Value = (int)Math.Round(taxableProfit, MidpointRounding.AwayFromZero);

            // Drawings is the negated sum of every partner's RIncome. With taxable profit 50000
            // and total RIncome 30000, retained profit is 50000 + (-30000) = 20000.
            result.Drawings.Value = (int)Math.Round(Drawings(project.Partners), MidpointRounding.AwayFromZero);
            result.RetainedProfit.Value = (int)Math.Round(RetainedProfit(result.TaxableProfit.Value, result.Drawings.Value), MidpointRounding.AwayFromZero);

            // STIncomeTax returns only the extra tax that business profit adds on top of each
            // partner's OIncome.
            var taxCalc = STIncomeTax(project.Partners, profitsNotCoveredByFixedIncome, options);
            result.IncomeTax.Value = (int)Math.Round(taxCalc, MidpointRounding.AwayFromZero);

            var taxCalcClassII = STClassIINIC(project.Partners, profitsNotCoveredByFixedIncome, options);
            result.ClassII.Value = (int)Math.Round(taxCalcClassII, MidpointRounding.AwayFromZero);

            var taxCalcClassIV = STClassIVNIC(project.Partners, profitsNotCoveredByFixedIncome, options);
            // The combined Class II and IV figure is kept unrounded, unlike the two separate
            // rounded fields below.
            result.ClassIIPlusClassIVNIC = taxCalcClassII + taxCalcClassIV;
            result.ClassIV.Value = (int)Math.Round(taxCalcClassIV, MidpointRounding.AwayFromZero);

            result.TotalTax.Value = (int)Math.Round(TotalTaxAndNIC(taxCalc, taxCalcClassII, taxCalcClassIV), MidpointRounding.AwayFromZero);
            // Net in pocket is the whole unrounded taxable profit less all tax and NIC. There is
            // no company here, so Totals gets zero for the amount left in the company.
            var netInPocket = taxableProfit - TotalTaxAndNIC(taxCalc, taxCalcClassII, taxCalcClassIV);
            result.NetInPocket = (int)Math.Round(netInPocket, MidpointRounding.AwayFromZero);
            result.Totals = (int)Math.Round(Totals(netInPocket, 0), MidpointRounding.AwayFromZero);

            return result;
        }

        /// <summary>
        /// Each partner's salary is their full RIncome (GetSalary with Route.Salary). No dividends
        /// are paid, so retained profit equals taxable profit before corporation tax. defaultResult
        /// supplies the comparison figure for PotentialTaxSaving.
        /// </summary>
        public Result CalculateSalaryRoute(InternalProject project, Result defaultResult, HMRCYear options, int salaryPer)
        {
            const Route route = Route.Salary;
            var result = new Result("Limited Company - Salary Route", "Salary");

            result.Turnover.Value = project.Turn;
            result.CostOfSales.Value = project.COS;
            result.GrossProfit.Value = (int)Math.Round(GrossProfit(project.Turn, project.COS), MidpointRounding.AwayFromZero);

            // Overheads(partners) adds CarBik for partners without Inco and subtracts RunCost for
            // partners with Inco; Ohds is then taken off. Example: one partner with Inco false,
            // CarBik 2000, and Ohds 20000 gives 2000 - 20000 = -18000.
            var overheads = Overheads(project.Partners) - project.Ohds;
            result.OverHeads.Value = (int)Math.Round(overheads, MidpointRounding.AwayFromZero);

            // Negative total of all partners' salaries, so it can be added to gross profit as a
            // cost.
            var directorsRemuneration = DirectorsRenumeration(route, project.Partners, salaryPer, options.ITPA);
            result.DirectorsRemuneration.Value = (int)Math.Round(directorsRemuneration, MidpointRounding.AwayFromZero);

            // EmployersNIC negates the employer NIC total so it also reads as a cost.
            var employersNIC = EmployersNIC(route, project.Partners, salaryPer, options);
            result.EmployersNIC.Value = (int)Math.Round(employersNIC, MidpointRounding.AwayFromZero);

            // Gross profit plus three negative costs. Example: gross 70000, overheads -18000,
            // remuneration -30000 and employer NIC -2500 give 19500.
            var taxableProfit = TaxableProfit(result.GrossProfit.Value, overheads, directorsRemuneration, employersNIC);
            result.TaxableProfit.Value = (int)Math.Round(taxableProfit, MidpointRounding.AwayFromZero);
            result.RetainedProfit.Value = (int)Math.Round(taxableProfit, MidpointRounding.AwayFromZero);

            // Corporation tax is taken from the unrounded taxable profit, not from the rounded
            // field value.
            var cTax = CorporationTax(taxableProfit, options);
            result.CorporationTax.Value = (int)Math.Round(cTax, MidpointRounding.AwayFromZero);

            // Extra income tax that the salary and car benefit cause, over and above tax on
            // OIncome alone.
            var taxCalc = SRIncomeTax(project.Partners, salaryPer, options);
            result.IncomeTax.Value = (int)Math.Round(taxCalc, MidpointRounding.AwayFromZero);

            var taxCalcClassIEES = ClassIEmployeesNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIEES.Value = (int)Math.Round(taxCalcClassIEES, MidpointRounding.AwayFromZero);

            var taxCalcClassIERS = ClassIAEmployersNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIERS.Value = (int)Math.Round(taxCalcClassIERS, MidpointRounding.AwayFromZero);
            // ClassINIC holds the unrounded sum of employee and employer Class I NIC.
            result.ClassINIC = taxCalcClassIEES + taxCalcClassIERS;

            // The route total is the sum of corporation tax, income tax, and employee and employer
            // NIC.
            var totalTaxAndNIC = TotalTaxAndNIC(cTax, taxCalc, taxCalcClassIEES, taxCalcClassIERS);
            result.TotalTax.Value = (int)Math.Round(totalTaxAndNIC, MidpointRounding.AwayFromZero);
            // NetInPocket flips the negative remuneration back to positive, then subtracts income
            // tax and employee NIC.
            var netInPocket = NetInPocket(directorsRemuneration, taxCalc, taxCalcClassIEES);
            result.NetInPocket = (int)Math.Round(netInPocket, MidpointRounding.AwayFromZero);
            // Nothing is paid out besides salary, so the amount left in the company is taxable
            // profit less corporation tax.
            var leftInCompany = LeftInCompany(taxableProfit, cTax);
            result.LeftInCompany = (int)Math.Round(leftInCompany, MidpointRounding.AwayFromZero);
            result.Totals = (int)Math.Round(Totals(netInPocket, leftInCompany), MidpointRounding.AwayFromZero);

            // The default route's rounded TotalTax minus this route's unrounded total; a positive
            // value means this route pays less.
            result.PotentialTaxSaving = PotentialTaxSaving(defaultResult.TotalTax.Value, totalTaxAndNIC);

            return result;
        }

        /// <summary>
        /// Salary per partner comes from DividendSalary, which caps it at the room between OIncome
        /// and ITPA. The rest of RIncome is paid out as grossed-up dividends to the partner and
        /// their spouse, and the income tax includes the spouse's dividend tax.
        /// </summary>
        public Result CalculateDividendRoute(InternalProject project, Result defaultResult, HMRCYear options, int salaryPer)
        {
            const Route route = Route.Dividend;
            var result = new Result("Limited Company - Dividend Route", "Dividend");

            result.Turnover.Value = project.Turn;
            result.CostOfSales.Value = project.COS;
            result.GrossProfit.Value = (int)Math.Round(GrossProfit(project.Turn, project.COS), MidpointRounding.AwayFromZero);

            var overheads = Overheads(project.Partners) - project.Ohds;
            result.OverHeads.Value = (int)Math.Round(overheads, MidpointRounding.AwayFromZero);

            var directorsRemuneration = DirectorsRenumeration(route, project.Partners, salaryPer, options.ITPA);
            result.DirectorsRemuneration.Value = (int)Math.Round(directorsRemuneration, MidpointRounding.AwayFromZero);

            var employersNIC = EmployersNIC(route, project.Partners, salaryPer, options);
            result.EmployersNIC.Value = (int)Math.Round(employersNIC, MidpointRounding.AwayFromZero);

            var taxableProfit = TaxableProfit(result.GrossProfit.Value, overheads, directorsRemuneration, employersNIC);
            result.TaxableProfit.Value = (int)Math.Round(taxableProfit, MidpointRounding.AwayFromZero);

            // Dividends returns a negative total of net dividends plus dividend allowance used,
            // for partners and spouses together.
            var dividends = Dividends(route, project.Partners, salaryPer, options.ITPA, options.CTCredit, options.DivAll);
            result.Dividends.Value = (int)Math.Round(dividends, MidpointRounding.AwayFromZero);

            // Retained profit is taxable profit plus the negative dividends and can fall below
            // zero if dividends exceed profit.
            var retainedProfit = RetainedProfit(taxableProfit, dividends);
            result.RetainedProfit.Value = (int)Math.Round(retainedProfit, MidpointRounding.AwayFromZero);

            var cTax = CorporationTax(taxableProfit, options);
            result.CorporationTax.Value = (int)Math.Round(cTax, MidpointRounding.AwayFromZero);

            // DRIncomeTax is the partner and spouse tax with dividends, less their tax on OIncome
            // and SpIncome alone.
            var taxCalc = DRIncomeTax(project.Partners, salaryPer, options);
            result.IncomeTax.Value = (int)Math.Round(taxCalc, MidpointRounding.AwayFromZero);

            var taxCalcClassIEES = ClassIEmployeesNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIEES.Value = (int)Math.Round(taxCalcClassIEES, MidpointRounding.AwayFromZero);

            var taxCalcClassIERS = ClassIAEmployersNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIERS.Value = (int)Math.Round(taxCalcClassIERS, MidpointRounding.AwayFromZero);
            result.ClassINIC = taxCalcClassIEES + taxCalcClassIERS;

            var totalTaxAndNIC = TotalTaxAndNIC(cTax, taxCalc, taxCalcClassIEES, taxCalcClassIERS);
            result.TotalTax.Value = (int)Math.Round(totalTaxAndNIC, MidpointRounding.AwayFromZero);

            // The dividends are negative, so subtracting them inside NetInPocket adds them to
            // take-home. Example: remuneration -8000, dividends -40000, tax 5000 and employee NIC
            // 0 give 8000 - (-40000 + 5000 + 0) = 43000.
            var netInPocket = NetInPocket(directorsRemuneration, dividends, taxCalc, taxCalcClassIEES);
            result.NetInPocket = (int)Math.Round(netInPocket, MidpointRounding.AwayFromZero);
            // The amount left in the company is what remains after dividends, less corporation tax
            // on the full taxable profit.
            var leftInCompany = LeftInCompany(retainedProfit, cTax);
            result.LeftInCompany = (int)Math.Round(leftInCompany, MidpointRounding.AwayFromZero);
            result.Totals = (int)Math.Round(Totals(netInPocket, leftInCompany), MidpointRounding.AwayFromZero);

            result.PotentialTaxSaving = PotentialTaxSaving(defaultResult.TotalTax.Value, totalTaxAndNIC);

            return result;
        }

        /// <summary>
        /// Same flow as the dividend route, but each partner's salary is RIncome times salaryPer
        /// percent (AdjustedSalary). Income tax comes from AdjustedIncomeTax, which adds the
        /// spouse's extra tax on their dividend share.
        /// </summary>
        public Result CalculateAdjustedRoute(InternalProject project, Result defaultResult, HMRCYear options, int salaryPer)
        {
            const Route route = Route.Adjusted;
            var result = new Result("Your Route", "Your Route");

            result.Turnover.Value = project.Turn;
            result.CostOfSales.Value = project.COS;
            result.GrossProfit.Value = (int)Math.Round(GrossProfit(project.Turn, project.COS), MidpointRounding.AwayFromZero);

            var overheads = Overheads(project.Partners) - project.Ohds;
            result.OverHeads.Value = (int)Math.Round(overheads, MidpointRounding.AwayFromZero);

            var directorsRemuneration = DirectorsRenumeration(route, project.Partners, salaryPer, options.ITPA);
            result.DirectorsRemuneration.Value = (int)Math.Round(directorsRemuneration, MidpointRounding.AwayFromZero);

            var employersNIC = EmployersNIC(route, project.Partners, salaryPer, options);
            result.EmployersNIC.Value = (int)Math.Round(employersNIC, MidpointRounding.AwayFromZero);

            var taxableProfit = TaxableProfit(result.GrossProfit.Value, overheads, directorsRemuneration, employersNIC);
            result.TaxableProfit.Value = (int)Math.Round(taxableProfit, MidpointRounding.AwayFromZero);

            var dividends = Dividends(route, project.Partners, salaryPer, options.ITPA, options.CTCredit, options.DivAll);
            result.Dividends.Value = (int)Math.Round(dividends, MidpointRounding.AwayFromZero);

            var retainedProfit = RetainedProfit(taxableProfit, dividends);
            result.RetainedProfit.Value = (int)Math.Round(retainedProfit, MidpointRounding.AwayFromZero);

            var cTax = CorporationTax(taxableProfit, options);
            result.CorporationTax.Value = (int)Math.Round(cTax, MidpointRounding.AwayFromZero);

            // AdjustedIncomeTax combines partner dividend tax, minus tax on OIncome, plus the
            // spouse's dividend tax difference.
            var taxCalc = AdjustedIncomeTax(project.Partners, salaryPer, options);
            result.IncomeTax.Value = (int)Math.Round(taxCalc, MidpointRounding.AwayFromZero);

            var taxCalcClassIEES = ClassIEmployeesNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIEES.Value = (int)Math.Round(taxCalcClassIEES, MidpointRounding.AwayFromZero);

            var taxCalcClassIERS = ClassIAEmployersNICTotal(route, project.Partners, salaryPer, options);
            // Here ClassINIC is set before the rounded ClassIERS field. The two don't depend on
            // each other, so the order has no effect.
            result.ClassINIC = taxCalcClassIEES + taxCalcClassIERS;
            result.ClassIERS.Value = (int)Math.Round(taxCalcClassIERS, MidpointRounding.AwayFromZero);

            var totalTaxAndNIC = TotalTaxAndNIC(cTax, taxCalc, taxCalcClassIEES, taxCalcClassIERS);
            result.TotalTax.Value = (int)Math.Round(totalTaxAndNIC, MidpointRounding.AwayFromZero);

            var netInPocket = NetInPocket(directorsRemuneration, dividends, taxCalc, taxCalcClassIEES);
            result.NetInPocket = (int)Math.Round(netInPocket, MidpointRounding.AwayFromZero);
            var leftInCompany = LeftInCompany(retainedProfit, cTax);
            result.LeftInCompany = (int)Math.Round(leftInCompany, MidpointRounding.AwayFromZero);
            result.Totals = (int)Math.Round(Totals(netInPocket, leftInCompany), MidpointRounding.AwayFromZero);

            result.PotentialTaxSaving = PotentialTaxSaving(defaultResult.TotalTax.Value, totalTaxAndNIC);

            return result;
        }

        /// <summary>
        /// Chooses one of three goodwill calculations by planning option; any other enum value
        /// yields 0.0.
        /// </summary>
        public double GoodwillSavings(IEnumerable<InternalPartner> partners, IllustrationOptions.PlanningOptionsOnGoodwill selectedPlanningOption,
            bool compareGoodwillWithSalaryOrDividend, bool ERelief, double GWill, HMRCYear options)
        {
            switch (selectedPlanningOption)
            {
                // Net saving from selling goodwill to a new company, after capital gains tax.
                case IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    return PotentialSavingsOnSellingGoodwill(partners,
                        compareGoodwillWithSalaryOrDividend, ERelief, GWill, options);
                // For deferral the result is the capital gains tax figure itself rather than a
                // saving.
                case IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                    return CGTGoodwill(partners, ERelief, GWill, options);
                // Same as selling, but without taking capital gains tax off.
                case IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    return PotentialTaxSavingWithFurtherAdvancedPlanning(partners,
                        compareGoodwillWithSalaryOrDividend, ERelief, GWill, options);
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// A percentage of the savings with a floor. Example: savings 10000, GoodwillPercentages 15
        /// and minimum 2000 give 1500, raised to 2000. Zero or negative savings also end at the
        /// minimum charge.
        /// </summary>
        public double GoodwillAdditionalInvestment(double goodwillSavings, IllustrationOptions options)
        {
            var ret = goodwillSavings * (options.GoodwillPercentages / 100.0);
            if (ret < options.GoodwillMinimumCharge)
                ret = options.GoodwillMinimumCharge;

            return ret;
        }

        /// <summary>
        /// Sums capital gains tax over partners. Each owner with ProfitPer above zero takes an
        /// equal share of GWill, and others take nothing. The annual exemption is taken off each
        /// share. With ERelief the gain is charged at EntRate. Without it, the gain is split
        /// between CGTRate and HighCGT by how much of ITHighBand the partner's income leaves free.
        /// </summary>
        public double CGTGoodwill(IEnumerable<InternalPartner> partners, bool ERelief, double GWill, HMRCYear options)
        {
            double TotalCGT = 0.0;
            var partnersArray = partners.ToArray();
            // The owner count only includes partners with ProfitPer above zero; it is the divisor
            // for every goodwill share.
            var NumberOfPartners = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                // TotalIncome is OIncome plus RIncome, plus CarBik only when Inco is true.
                var TotalIncome = this.TotalIncome(partner.Inco, partner.OIncome, partner.RIncome, partner.CarBik);
                var taxableGainOnGoodwill = TaxableGainOnGoodwillTransferred(partner, NumberOfPartners, GWill);
                var lessAnnualExemption = LessAnnualExemption(options.Aexempt, taxableGainOnGoodwill);
                var GainLiableToCapitalGains = GainLiableToCapitalGainsTax(taxableGainOnGoodwill, lessAnnualExemption);
                var EntRate = EnterprenuersRate(ERelief, GainLiableToCapitalGains, options.EntRate);
                var CGT = CapitalGainsTax(ERelief, TotalIncome, GainLiableToCapitalGains, options);
                var HigherCGT = HigherCapitalGains(ERelief, TotalIncome, GainLiableToCapitalGains, options);

                // ERelief makes EntRate the only non-zero term, and without it only CGT and
                // HigherCGT can be non-zero, so exactly one charging path contributes.
                TotalCGT += EntRate + CGT + HigherCGT;
            }

            return TotalCGT;
        }

        /// <summary>
        /// Multiplies the goodwill shares, plus the employer NIC those shares would cause, by the
        /// flat CTSmall rate. The CorporationTax bands are not used here.
        /// </summary>
        public double GW_CT(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            // CALCULATION FOR THOSE MOVING TO A SALARY OR DIVIDEND LIMITED COMPANY IN THE FUTURE
            double retVal = 0.0;
            // The array is enumerated several times below, so it is materialised once.
            var partnersArray = partners.ToArray();
            var partnersCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                retVal += TaxableGainOnGoodwillTransferred(partner, partnersCount, GWill);
            }

            // Example: GWill 100000 split between two owners gives 100000 in total. If GW_ERNIC
            // adds 13000, the result is 113000 × CTSmall.
            retVal = (retVal + GW_ERNIC(partnersArray, GWill, options)) * options.CTSmall;

            return retVal;
        }

        /// <summary>
        /// For each partner, works out income tax when their goodwill share is paid as a grossed-up
        /// dividend on top of their existing income. Tax on existing income alone is then
        /// subtracted, leaving only the extra tax the goodwill causes.
        /// </summary>
        public double GW_ITDiv(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            // CALCULATION FOR THOSE MOVING TO A SALARY OR DIVIDEND LIMITED COMPANY IN THE FUTURE
            double retVal = 0.0;
            var partnersArray = partners.ToArray();
            var partnersCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                // Existing income: OIncome plus RIncome, plus CarBik when Inco.
                var aTotalIncome = TotalIncome(partner.Inco, partner.OIncome, partner.RIncome, partner.CarBik);
                var taxableGainOnGoodwillDiv = TaxableGainOnGoodwillTransferred(partner, partnersCount, GWill);
                // The share is grossed up by CTCredit, reduced by DivAll and floored at zero
                // before it enters the dividend bands.
                var taxableDividendOnGoodwill = GoodwillTakenAsCashDividend(taxableGainOnGoodwillDiv, options.CTCredit, options.DivAll);
                var totalPersonalIncome = aTotalIncome + taxableDividendOnGoodwill;
                var allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);
                // Existing income goes in the salary slot with no car benefit or other income. The
                // tapered allowance is passed twice, as allowance and as the value
                // TotalTaxDividend uses for its band room.
                retVal += TotalTaxWithDividend(aTotalIncome, 0, taxableDividendOnGoodwill, 0, totalPersonalIncome, allowance, allowance, options);
            }

            retVal -= TaxOnExistingIncome(partnersArray, options);

            return retVal;
        }

        /// <summary>
        /// Treats each goodwill share as salary added to OIncome, RIncome and any car benefit,
        /// taxes it with non-dividend bands only, and subtracts tax on existing income to leave the
        /// extra income tax.
        /// </summary>
        public double GWIT_Salary(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            // CALCULATION FOR THOSE MOVING TO A SALARY OR DIVIDEND LIMITED COMPANY IN THE FUTURE
            double retVal = 0.0;
            var partnersArray = partners.ToArray();
            var partnersCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                var taxableGainOnGoodwillSal = TaxableGainOnGoodwillTransferred(partner, partnersCount, GWill);

                var otherIncomeSal = partner.OIncome + partner.RIncome + CarBenefitInKind(partner.Inco, partner.CarBik);
                var totalPersonalIncomeSal = taxableGainOnGoodwillSal + otherIncomeSal;
                var allowanceSal = Allowance(options.ITPA, options.AllAdd, totalPersonalIncomeSal);

                retVal += TotalTaxWithoutDividend(totalPersonalIncomeSal, allowanceSal, options);
            }

            retVal -= TaxOnExistingIncome(partnersArray, options);

            return retVal;
        }

        /// <summary>
        /// Employee plus employer NIC caused by paying the goodwill shares as salary.
        /// </summary>
        public double GW_NIC(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            var partnersArray = partners.ToArray();
            return GW_EENIC(partnersArray, GWill, options) + GW_ERNIC(partnersArray, GWill, options);
        }

        /// <summary>
        /// Marginal employer NIC: NIC on RIncome plus the goodwill share, minus NIC on RIncome
        /// alone.
        /// </summary>
        public double GW_ERNIC(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            double retVal = 0.0;
            var partnersArray = partners.ToArray();
            var partnersCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                var taxableGainOnGoodwill = TaxableGainOnGoodwillTransferred(partner, partnersCount, GWill);
                var classINIC = ClassIEmployersNIC(partner.RIncome, options);
                // The first call's result is passed as existingIncomeClassINIC, so only the
                // increase is counted. Example: ERSlower 8000, ERSrate 0.1, RIncome 30000 and
                // share 50000 give 7200 - 2200 = 5000.
                var goodwillClassINIC = ClassIEmployersNIC(partner.RIncome, options, taxableGainOnGoodwill, classINIC);
                retVal += goodwillClassINIC;
            }

            return retVal;
        }

        /// <summary>
        /// Example: gain 50000, CTCredit 0.1 and DivAll 5000 give 55555.56 - 5000 = 50555.56, which
        /// rounds to 50556. A result below zero becomes 0.
        /// </summary>
        public double GoodwillTakenAsCashDividend(double taxableGainOnGoodwill, double CTCredit, double DivAll)
        {
            double retVal = Math.Round(taxableGainOnGoodwill * (1 / (1 - CTCredit)) - DivAll, MidpointRounding.AwayFromZero);
            if (retVal < 0) retVal = 0;
            return retVal;
        }

        /// <summary>
        /// Without the dividend comparison, the saving is salary income tax plus both NICs, minus
        /// the corporation tax computed on the goodwill, minus capital gains tax. With it, the
        /// saving is dividend income tax minus capital gains tax.
        /// </summary>
        public double PotentialSavingsOnSellingGoodwill(IEnumerable<InternalPartner> partners,
            bool compareGoodwillWithSalaryOrDividend, bool ERelief, double GWill, HMRCYear options)
        {
            double retVal;
            var partnersArray = partners.ToArray();

            if (!compareGoodwillWithSalaryOrDividend)
                retVal = GWIT_Salary(partnersArray, GWill, options)
                + GW_EENIC(partnersArray, GWill, options)
                + GW_ERNIC(partnersArray, GWill, options)
                - GW_CT(partnersArray, GWill, options)
                - CGTGoodwill(partnersArray, ERelief, GWill, options);
            else
                retVal = GW_ITDiv(partnersArray, GWill, options)
                - CGTGoodwill(partnersArray, ERelief, GWill, options);

            return retVal;
        }
        /// <summary>
        /// Same two branches as PotentialSavingsOnSellingGoodwill, but capital gains tax is not
        /// subtracted.
        /// </summary>
        public double PotentialTaxSavingWithFurtherAdvancedPlanning(IEnumerable<InternalPartner> partners,
            bool compareGoodwillWithSalaryOrDividend, bool ERelief, double GWill, HMRCYear options)
        {
            double retVal;
            var partnersArray = partners.ToArray();

            if (!compareGoodwillWithSalaryOrDividend)
                retVal = GWIT_Salary(partnersArray, GWill, options) + GW_EENIC(partnersArray, GWill, options) + GW_ERNIC(partnersArray, GWill, options) - GW_CT(partnersArray, GWill, options);
            else
                retVal = GW_ITDiv(partnersArray, GWill, options);

            return retVal;
        }

        /// <summary>
        /// Only owners with ProfitPer above zero get a share, so a count taken from the same
        /// partners is at least one whenever the division runs. Math.Round without a mode rounds
        /// halves to even, unlike the away-from-zero rounding used elsewhere.
        /// </summary>
        public double TaxableGainOnGoodwillTransferred(InternalPartner partner, int ownersCount, double GWill)
        {
            return partner.ProfitPer > 0 ? Math.Round(GWill / ownersCount) : 0;
        }

        /// <summary>
        /// Returns minus the smaller of the gain and Aexempt, or zero for a gain of zero or less.
        /// Example: gain 50000 with Aexempt 11000 gives -11000, and gain 5000 gives -5000.
        /// </summary>
        public double LessAnnualExemption(double Aexempt, double taxableGainOnGoodwill)
        {
            double retVal = 0;
            if (taxableGainOnGoodwill > 0)
                retVal = taxableGainOnGoodwill;
            if (Aexempt < retVal)
                retVal = Aexempt;
            retVal *= -1;
            return retVal;
        }


        /// <summary>
        /// lessAnnual is negative, so this subtracts the exemption; it can't go below zero for a
        /// positive gain.
        /// </summary>
        public double GainLiableToCapitalGainsTax(double taxableGainOnGoodwill, double lessAnnual)
        {
            return taxableGainOnGoodwill + lessAnnual;
        }

        /// <summary>
        /// With relief the whole liable gain is charged at the single EntRate.
        /// </summary>
        public double EnterprenuersRate(bool enterprenuerReliefAvailable, double gainLiableToCapitalGains, double EntRate)
        {
            return enterprenuerReliefAvailable == true ? (gainLiableToCapitalGains * EntRate) : 0;
        }

        /// <summary>
        /// Without relief, the part of the gain that fits in the room left between totalIncome and
        /// ITHighBand is charged at CGTRate. Example: ITHighBand 30000, totalIncome 20000 and gain
        /// 15000 charge 10000.
        /// </summary>
        public double CapitalGainsTax(bool enterprenuerReliefAvailable, double totalIncome, double gainLiableToCapitalGains, HMRCYear options)
        {
            double retVal = 0;
            if (!enterprenuerReliefAvailable && totalIncome < (options.ITPA + options.ITHighBand))
            {
                if (gainLiableToCapitalGains < (options.ITHighBand - totalIncome))
                    retVal = gainLiableToCapitalGains;
                else
                    retVal = options.ITHighBand - totalIncome;
            }
            // A totalIncome above ITHighBand would make the room negative, so it is floored at
            // zero here.
            if (retVal < 0)
                retVal = 0;

            retVal *= options.CGTRate;

            return retVal;
        }

        /// <summary>
        /// Without relief, the part of the gain that pushes income plus gain past ITHighBand
        /// is taxed at HighCGT. This is the complement of CapitalGainsTax.
        /// </summary>
        public double HigherCapitalGains(bool enterprenuerReliefAvailable, double totalIncome, double gainLiableToCapitalGains, HMRCYear options)
        {
            double retVal = 0;
            // Example: totalIncome 20000 plus gain 15000 exceeds ITHighBand 30000. Then 15000 -
            // 30000 + 20000 = 5000 is less than the gain, so 5000 is charged. If totalIncome is
            // already at or above ITHighBand, the whole gain is charged.
            if (!enterprenuerReliefAvailable && (totalIncome + gainLiableToCapitalGains) > options.ITHighBand)
            {
                if ((gainLiableToCapitalGains - options.ITHighBand + totalIncome) < gainLiableToCapitalGains)
                    retVal = gainLiableToCapitalGains - options.ITHighBand + totalIncome;
                else
                    retVal = gainLiableToCapitalGains;
            }

            retVal *= options.HighCGT;

            return retVal;
        }

        /// <summary>
        /// Turnover less cost of sales and overheads, floored at zero.
        /// </summary>
        public double CalculateNetProfit(double turn, double cos, double ohds)
        {
            var retVal = turn - cos - ohds;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// The IList check reuses a list passed in and only copies other sequences, so the partners
        /// are not enumerated twice.
        /// </summary>
        public double IncomeTaxOnDividendPlusPaymentsOnAccount(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            var partnersList = partners as IList<InternalPartner> ?? partners.ToList();

            return IncomeTaxOnDividend(partnersList, salaryPer, options) - AdjustedSpouseIncomeTax(partnersList, options);
        }

        /// <summary>
        /// Sums only the dividend-band tax (GetDividendTax) for each partner on the adjusted-route
        /// salary and grossed-up dividend. Tax on salary, car benefit and other income in the
        /// ordinary bands is left out.
        /// </summary>
        public double IncomeTaxOnDividend(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double retVal = 0;
            var partnersList = partners as IList<InternalPartner> ?? partners.ToList();

            foreach (var partner in partnersList)
            {
                var salary = GetSalary(Route.Adjusted, partner, salaryPer, options.ITPA);
                var carBenifit = CarBenefitInKind(partner.Inco, partner.CarBik);
                var otherIncome = partner.OIncome;

                var grossDividend = GrossDividend(partner.RIncome, partner.SpDiv, salary, options.CTCredit, options.DivAll);
                var totalPersonalIncome = salary + carBenifit + otherIncome + grossDividend;
                var allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);

                retVal += GetDividendTax(salary, carBenifit, grossDividend, otherIncome, totalPersonalIncome, allowance, allowance, options);
            }

            return retVal;
        }

        /// <summary>
        /// Spouse tax on SpIncome plus their SpDiv share of dividends, minus spouse tax on SpIncome
        /// alone, giving the extra tax the dividends cause.
        /// </summary>
        public double AdjustedSpouseIncomeTax(IEnumerable<InternalPartner> partners, HMRCYear options)
        {
            double retVal = 0;

            var partnersList = partners.ToArray();

            foreach (var partner in partnersList)
            {
                var otherIncome = partner.SpIncome;
                // A zero salary is passed, so no salary is deducted from the spouse's share here.
                var grossDividend = GrossDividendSpouse(partner.RIncome, partner.SpDiv, 0, options.CTCredit, options.DivAll);
                var totalPersonalIncome = grossDividend + otherIncome;
                var allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);

                retVal += TotalTaxWithDividend(0, 0, grossDividend, otherIncome, totalPersonalIncome, allowance, allowance, options);
            }

            retVal -= SpouseOtherIncomeIncomeTax(partnersList, options);

            return retVal;
        }

        /// <summary>
        /// Car benefit counts only when inco is true.
        /// </summary>
        public double TotalIncome(bool inco, double oIncome, double rIncome, double carBIK)
        {
            var retVal = oIncome + rIncome;

            if (inco)
                retVal += carBIK;

            return retVal;
        }

        /// <summary>
        /// The partner keeps (100 - SpDiv)% of RIncome. v1 grosses that up by CTCredit, and v2
        /// first takes the salary off; DivAll is subtracted from both. The smaller is returned,
        /// floored at zero. Example: RIncome 40000, SpDiv 25, salary 8000, CTCredit 0.1 and DivAll
        /// 5000 give v1 28333.33 and v2 19444.44, so 19444.44.
        /// </summary>
        public double GrossDividend(double rincome, double spDiv, double salary, double CTCredit, double DivAll)
        {
            double v1 = rincome * (1 - (spDiv / 100)) * (1 / (1 - CTCredit)) - (DivAll);
            double v2 = (rincome * (1 - (spDiv / 100)) - salary) * (1 / (1 - CTCredit)) - (DivAll);

            double retVal = v1 < v2 ? v1 : v2;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// Same as GrossDividend but for the spouse's SpDiv% of RIncome. Callers pass zero salary
        /// except on the salary route.
        /// </summary>
        public double GrossDividendSpouse(double rincome, double spDiv, double salary, double CTCredit, double DivAll)
        {
            double v1 = rincome * (spDiv / 100) * (1 / (1 - CTCredit)) - (DivAll);
            double v2 = ((rincome * (spDiv / 100)) - salary) * (1 / (1 - CTCredit)) - (DivAll);

            double retVal = v1 < v2 ? v1 : v2;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// Salary route: the full RIncome. Dividend route: capped by the room below ITPA. Adjusted
        /// route: the salaryPer percentage. Any other route: 0.
        /// </summary>
        public double GetSalary(Route route, InternalPartner partner, double salaryPer, double ITPA)
        {
            switch (route)
            {
                case Route.Salary:
                    return partner.RIncome;
                case Route.Dividend:
                    return DividendSalary(partner.ProfitPer, partner.OIncome, partner.RIncome, ITPA);
                case Route.Adjusted:
                    return AdjustedSalary(partner.RIncome, salaryPer, partner.ProfitPer, partner.OIncome, partner.RIncome, ITPA);
                default:
                    return 0;
            }
        }

        public double CarBenefitInKind(bool inco, double carBIK)
        {
            return inco ? carBIK : 0;
        }

        /// <summary>
        /// Returns the allowance as a negative number, so TaxableIncome can add it. Above AllAdd it
        /// tapers by half the excess. Example: itpa 11000 and alladd 100000 give -11000 at income
        /// 90000, -6000 at 110000, and 0 at 130000 once half the excess passes itpa.
        /// </summary>
        public double Allowance(double itpa, double alladd, double totalPersonalIncome)
        {
            double retVal;

            if (totalPersonalIncome < alladd)
                retVal = itpa;
            else
            {
                if (itpa < ((totalPersonalIncome - alladd) / 2))
                    retVal = 0;
                else
                    retVal = itpa - ((totalPersonalIncome - alladd) / 2);
            }

            // Forces the sign negative whatever the sign of the value above.
            retVal = 0.0 - Math.Abs(retVal);

            return retVal;
        }

        /// <summary>
        /// The allowance is negative, so this is income minus allowance, floored at zero.
        /// </summary>
        public double TaxableIncome(double totalPersonalIncome, double allowance)
        {
            var retVal = totalPersonalIncome + allowance;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// Extra tax business income causes: tax with it minus tax on other income alone.
        /// </summary>
        public double TaxPayableForBusinessIncome(double totalTaxPayableAfterOtherIncome, double totalTaxPayableAfterRequiredIncome)
        {
            return totalTaxPayableAfterRequiredIncome - totalTaxPayableAfterOtherIncome;
        }

        /// <summary>
        /// Income in the first band, capped at ITHighBand. Example: taxable 50000 with ITHighBand
        /// 30000 gives 30000; taxable 12000 gives 12000.
        /// </summary>
        public double TaxedAt20(double taxableIncome, double taxedAt0, double ITHighBand)
        {
            double retVal;

            if (taxableIncome - taxedAt0 < ITHighBand)
                retVal = taxableIncome - taxedAt0;
            else
                retVal = ITHighBand;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// ITAddBand is a cumulative threshold, so this band is ITAddBand - ITHighBand wide.
        /// Example: taxable 50000, at20 30000, ITHighBand 30000 and ITAddBand 150000 give 20000.
        /// </summary>
        public double TaxedAt40(double taxableIncome, double taxedAt0, double taxedAt20, double ITHighBand, double ITAddBand)
        {
            double retVal;

            if (taxableIncome - taxedAt0 - taxedAt20 < ITAddBand - ITHighBand)
                retVal = taxableIncome - taxedAt0 - taxedAt20;
            else
                retVal = ITAddBand - ITHighBand;

            return retVal;
        }

        /// <summary>
        /// Everything above ITAddBand; zero otherwise.
        /// </summary>
        public double TaxedAt45(double taxableIncome, double ITAddBand)
        {
            double retVal = 0;

            if (taxableIncome > ITAddBand)
                retVal = taxableIncome - ITAddBand;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// Whole-unit rounding with half to even, the Math.Round default.
        /// </summary>
        public double TaxedAtTotal(double taxedAt, double rate)
        {
            return Math.Round(taxedAt * rate);
        }

        /// <summary>
        /// Dividend in the zero-rate slice: the smallest of the dividend, taxable income not
        /// already in the first band, first-band room left, and unused basic band. It is floored at
        /// zero.
        /// </summary>
        public double DividendTaxedAt0(double grossDividend, double taxableIncome, double taxedAt20, double ITHighBand, double unusedBasicRateBandsBeforeDiv)
        {
            return Math.Max(0, Math.Min(grossDividend, Math.Min(taxableIncome - taxedAt20, Math.Min(ITHighBand - taxedAt20, unusedBasicRateBandsBeforeDiv))));
        }

        /// <summary>
        /// Dividend beyond the unused basic band, capped at the unused higher band. Example:
        /// dividend 40000, unused basic 10000 and unused higher 100000 give 30000.
        /// </summary>
        public double DividendTaxedAt325(double grossDividend, double unusedBasicRateBandsBeforeDiv, double unusedHigherRateBandsBeforeDiv)
        {
            double retVal;

            if (unusedHigherRateBandsBeforeDiv < (grossDividend - unusedBasicRateBandsBeforeDiv))
                retVal = unusedHigherRateBandsBeforeDiv;
            else
                retVal = grossDividend - unusedBasicRateBandsBeforeDiv;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// Only when taxable income exceeds ITAddBand does the dividend left after the two lower
        /// slices fall here.
        /// </summary>
        public double DividendTaxedAt375(double grossDividend, double taxableIncome, double dividendTaxedAt0, double dividendTaxedAt325, double ITAddBand)
        {
            double retVal = 0;

            if (taxableIncome > ITAddBand)
            {
                retVal = grossDividend - dividendTaxedAt0 - dividendTaxedAt325;
                if (retVal < 0)
                    retVal = 0;
            }

            return retVal;
        }

        /// <summary>
        /// Allowance arrives negative from callers, so the bracket is non-dividend income after
        /// allowance. The used dividend allowance, min(divAll, dividend), also takes band room.
        /// Example: ITHighBand 30000, salary 8000, Allowance -11000 and divAll 5000 with a larger
        /// dividend give 30000 - (-3000) - 5000 = 28000.
        /// </summary>
        public double UnusedBasicRateBandsBeforeDiv(double salary, double carBenefit, double otherIncome, double ITHighBand, double Allowance, double divAll, double dividend)
        {
            return Math.Max(0, ITHighBand - (salary + carBenefit + otherIncome + Allowance) - Math.Min(divAll, dividend));
        }

        /// <summary>
        /// Same as the basic version but measured against ITAddBand.
        /// </summary>
        public double UnusedHigherRateBandsBeforeDiv(double salary, double carBenefit, double otherIncome, double ITAddBand, double Allowance, double divAll, double dividend)
        {
            return Math.Max(0, ITAddBand - (salary + carBenefit + otherIncome + Allowance) - Math.Min(divAll, dividend));
        }

        /// <summary>
        /// The dividend allowance actually used: the smaller of the dividend and DivAll.
        /// </summary>
        private double UsedDividendAllowance(double grossDividend, double DivAll)
        {
            double retVal = 0;

            if (grossDividend < DivAll)
                retVal = grossDividend;
            else
                retVal = DivAll;

            return retVal;
        }

        /// <summary>
        /// Non-dividend taxable income in the first band, found by taking the dividend out of
        /// taxable income. Up to DivAll of the band is kept back unless totalPersonalIncome exceeds
        /// ITHighBand + ITPA. Example: taxable 50000, dividend 30000, ITHighBand 30000 and DivAll
        /// 5000 give min(20000, 25000) = 20000.
        /// </summary>
        public double TaxedAt20Gross(double grossDividend, double taxableIncome, double taxedAt0, double totalPersonalIncome, double ITHighBand, double ITPA, double DivAll)
        {
            double retVal;

            double dividendAllowance = (totalPersonalIncome > (ITHighBand + ITPA)) ? 0 : DivAll;

            if ((taxableIncome - taxedAt0 - grossDividend) < (ITHighBand - dividendAllowance))
                retVal = taxableIncome - taxedAt0 - grossDividend;
            else
                retVal = ITHighBand - dividendAllowance;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// Non-dividend income in the middle band, capped at its width and floored at zero.
        /// </summary>
        public double TaxedAt40Gross(double grossDividend, double taxableIncome, double taxedAt20, double ITHighBand, double ITAddBand)
        {
            double retVal;

            if ((taxableIncome - taxedAt20 - grossDividend) < (ITAddBand - ITHighBand))
                retVal = taxableIncome - taxedAt20 - grossDividend;
            else
                retVal = ITAddBand - ITHighBand;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// Non-dividend income above the middle band, only when taxable income exceeds ITAddBand.
        /// </summary>
        public double TaxedAt45Gross(double grossDividend, double taxableIncome, double taxedAt20, double taxedAt40, double ITAddBand)
        {
            double retVal = 0;

            if (taxableIncome > ITAddBand)
                retVal = taxableIncome - grossDividend - taxedAt20 - taxedAt40;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        /// <summary>
        /// The rate is net of CTCredit. Example: 10000 at Rate 0.325 with CTCredit 0.1 gives
        /// round(2250) = 2250.
        /// </summary>
        public double TaxedAtDividendTotal(double taxedAt, double CTCredit, double Rate)
        {
            return Math.Round(taxedAt * (Rate - CTCredit));
        }

        public double TotalTaxPayable(params double[] values)
        {
            return values.Sum();
        }

        /// <summary>
        /// Main rate between EESprimary and EESupper, and EEShigher above. Example: EESprimary
        /// 8000, EESupper 43000, EESrate 0.12, EEShigher 0.02 and salary 50000 give 4200 + 140 =
        /// 4340.
        /// </summary>
        public double ClassIEmployeesNIC(double salary, HMRCYear options, double goodwillSalary = 0, double existingIncomeClassINIC = 0)
        {
            var retVal = 0.0;

            if ((salary + goodwillSalary) > options.EESprimary)
            {
                if ((salary + goodwillSalary) <= options.EESupper)
                    retVal = ((salary + goodwillSalary) - options.EESprimary) * options.EESrate;
                else
                    retVal = ((options.EESupper - options.EESprimary) * options.EESrate) + ((salary + goodwillSalary - options.EESupper) * options.EEShigher);

            }
            // Subtracting NIC already due on existing income leaves the marginal NIC the goodwill
            // salary causes. It can be negative if the caller's figure is larger.
            retVal -= existingIncomeClassINIC;

            return retVal;
        }

        /// <summary>
        /// A single rate above ERSlower with no upper limit, rounded half away from zero.
        /// </summary>
        public double ClassIEmployersNIC(double rincome, HMRCYear options, double goodwillSalary = 0, double existingIncomeClassINIC = 0)
        {
            double retVal = 0;

            if (rincome + goodwillSalary > options.ERSlower)
                retVal = Math.Round((rincome + goodwillSalary - options.ERSlower) * options.ERSrate, MidpointRounding.AwayFromZero);

            // Same marginal subtraction as the employee version.
            retVal -= existingIncomeClassINIC;

            return retVal;
        }

        /// <summary>
        /// Employer NIC on salary, plus the car benefit when Inco is true.
        /// </summary>
        public double ClassIAEmployersNIC(double salary, bool inco, double carBIK, HMRCYear options
            , double existingClassIEmployersNIC = 0)
        {
            // The existing NIC is deducted only when pay plus car benefit exceeds ERSlower;
            // otherwise the result is zero.
            var retVal = 0.0;

            var salaryCarBik = salary + CarBenefitInKind(inco, carBIK);
            if (salaryCarBik > options.ERSlower)
            {
                retVal = ((salaryCarBik - options.ERSlower) * options.ERSrate) - existingClassIEmployersNIC;
            }

            return retVal;
        }

        /// <summary>
        /// A flat weekly amount times 52 once profits pass Cexception, otherwise nothing.
        /// </summary>
        public double ClassIINIC(double shareOfPartnershipProfits, double fixedAllocationOfProfits, HMRCYear options)
        {
            return (shareOfPartnershipProfits + fixedAllocationOfProfits) > options.Cexception
                ? options.Cweekly * 52 : 0;
        }

        /// <summary>
        /// Crate between CFLower and CFUpper, and Chigher above. Example: CFLower 8000, CFUpper
        /// 43000, Crate 0.09, Chigher 0.02 and profits 50000 give 140 + 3150 = 3290.
        /// </summary>
        public double ClassIVNIC(double shareOfPartnershipProfits, double fixedAllocationOfProfits, HMRCYear options)
        {
            double retVal = 0;

            var totalProfits = shareOfPartnershipProfits + fixedAllocationOfProfits;

            if (totalProfits > options.CFLower)
            {
                if (totalProfits <= options.CFUpper)
                    retVal = (totalProfits - options.CFLower) * options.Crate;
                else
                    retVal = ((totalProfits - options.CFUpper) * options.Chigher) + ((options.CFUpper - options.CFLower) * options.Crate);
            }

            return retVal;
        }

        /// <summary>
        /// Takes the value from the CarBik field for partners without Inco.
        /// </summary>
        public double BusinessMileagePaymentsMadeByCompany(bool inco, double pCar)
        {
            return !inco ? pCar : 0;
        }

        /// <summary>
        /// RunCost counts only for partners with Inco.
        /// </summary>
        public double VehicleRunningCostsInCompany(bool inco, double runCost)
        {
            return inco ? runCost : 0;
        }

        /// <summary>
        /// Partners with ProfitPer of zero or below are not counted as owners.
        /// </summary>
        public int NumberOfBusinessOwners(IEnumerable<InternalPartner> partners)
        {
            return partners.Count(partner => partner.ProfitPer > 0);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Subtracts every partner's FProfit, floored at zero.
        /// </summary>
        private double ProfitsNotCoveredByFixedIncome(double netProfit, IEnumerable<InternalPartner> partners)
        {
            var retVal = netProfit;
            foreach (var partner in partners)
                retVal -= partner.FProfit;

            if (retVal < 0)
                retVal = 0;

            return retVal;
        }

        private double GrossProfit(double turn, double cos)
        {
            return turn - cos;
        }

        /// <summary>
        /// Expenses are negative, so adding them reduces profit.
        /// </summary>
        private double TaxableProfit(double grossProfit, params double[] expenses)
        {
            return expenses.Aggregate(grossProfit, (current, expense) => current + expense);
        }

        /// <summary>
        /// Negated so it reads as a cost.
        /// </summary>
        private double Drawings(IEnumerable<InternalPartner> partners)
        {
            return partners.Sum(partner => partner.RIncome) * -1;
        }

        private double RetainedProfit(double taxableProfit, double drawings)
        {
            return taxableProfit + drawings;
        }

        /// <summary>
        /// Each partner's income is their ProfitPer percent of AllProfit plus FProfit plus OIncome,
        /// taxed with non-dividend bands. The tax on OIncome alone is then subtracted.
        /// </summary>
        private double STIncomeTax(IEnumerable<InternalPartner> partners, double AllProfit, HMRCYear options)
        {
            double retVal = 0;

            var partnersArray = partners.ToArray();

            foreach (var partner in partnersArray)
            {
                // Example: AllProfit 40000 and ProfitPer 50 give 20000.
                var profitPer = AllProfit * (partner.ProfitPer / 100f);
                var fProfit = partner.FProfit;
                var oIncome = partner.OIncome;

                var totalIncome = profitPer + fProfit + oIncome;
                var allowance = Allowance(options.ITPA, options.AllAdd, totalIncome);

                retVal += TotalTaxWithoutDividend(totalIncome, allowance, options);
            }

            return TaxPayableForBusinessIncome(OtherIncomeIncomeTax(partnersArray, options), retVal);
        }

        /// <summary>
        /// Class II is summed per partner on their share plus FProfit.
        /// </summary>
        private double STClassIINIC(IEnumerable<InternalPartner> partners, double AllProfit, HMRCYear options)
        {
            double retVal = 0;

            foreach (var partner in partners)
            {
                double profitPer = AllProfit * (partner.ProfitPer / 100f);
                double fProfit = partner.FProfit;

                retVal += ClassIINIC(profitPer, fProfit, options);
            }

            return retVal;
        }

        /// <summary>
        /// Class IV is summed per partner on the same share plus FProfit.
        /// </summary>
        private double STClassIVNIC(IEnumerable<InternalPartner> partners, double AllProfit, HMRCYear options)
        {
            double retVal = 0;

            foreach (var partner in partners)
            {
                double profitPer = AllProfit * (partner.ProfitPer / 100f);
                double fProfit = partner.FProfit;

                retVal += ClassIVNIC(profitPer, fProfit, options);
            }

            return retVal;
        }

        private double TotalTaxAndNIC(params double[] taxes)
        {
            return taxes.Sum();
        }

        /// <summary>
        /// Remuneration arrives negative, so it is made positive before the expenses are
        /// subtracted.
        /// </summary>
        private double NetInPocket(double income, params double[] expenses)
        {
            if (income < 0) income *= -1;

            return income - expenses.Sum();
        }

        private double Totals(double netInPocket, double leftInCompany)
        {
            return netInPocket + leftInCompany;
        }

        /// <summary>
        /// Per partner, adds CarBik when Inco is false and subtracts RunCost when it is true.
        /// </summary>
        private double Overheads(IEnumerable<InternalPartner> partners)
        {
            double retVal = 0;

            foreach (var partner in partners)
            {
                double bMPMBC = BusinessMileagePaymentsMadeByCompany(partner.Inco, partner.CarBik);
                double vRCIC = VehicleRunningCostsInCompany(partner.Inco, partner.RunCost);
                retVal += bMPMBC - vRCIC;
            }

            return retVal;
        }

        /// <summary>
        /// Negated so the remuneration reads as a cost.
        /// </summary>
        private double DirectorsRenumeration(Route route, IEnumerable<InternalPartner> partners, double salaryPer, double ITPA)
        {
            double retVal = 0;

            foreach (var partner in partners)
                retVal += GetSalary(route, partner, salaryPer, ITPA);

            return retVal * -1;
        }

        private double EmployersNIC(Route route, IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            return -1 * ClassIAEmployersNICTotal(route, partners, salaryPer, options);
        }

        /// <summary>
        /// Three tiers: CTFull above CTProfitBig, and CTSmall at or below CTProfitSmall. Between
        /// them CTFull applies, less (CTProfitBig - profit) × CTMargFrac. Example: CTProfitBig
        /// 1500000, CTFull 0.2, CTMargFrac 0.01 and profit 500000 give 100000 - 10000 = 90000.
        /// </summary>
        private double CorporationTax(double taxableProfit, HMRCYear options)
        {
            double retVal;

            if (taxableProfit > options.CTProfitBig)
                retVal = taxableProfit * options.CTFull;
            else if (taxableProfit > options.CTProfitSmall)
                retVal = (taxableProfit * options.CTFull) - ((options.CTProfitBig - taxableProfit) * options.CTMargFrac);
            else
                retVal = taxableProfit * options.CTSmall;

            return retVal;
        }

        /// <summary>
        /// Salary is RIncome. Tax on salary, car benefit and OIncome, minus tax on OIncome alone.
        /// </summary>
        private double SRIncomeTax(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double retVal = 0;

            var partnersArray = partners.ToArray();

            foreach (var partner in partnersArray)
            {
                var salary = GetSalary(Route.Salary, partner, salaryPer, options.ITPA);
                var carBenifit = CarBenefitInKind(partner.Inco, partner.CarBik);
                var otherIncome = partner.OIncome;

                var totalPersonalIncome = salary + carBenifit + otherIncome;
                var allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);

                retVal += TotalTaxWithoutDividend(totalPersonalIncome, allowance, options);
            }

            return TaxPayableForBusinessIncome(OtherIncomeIncomeTax(partnersArray, options), retVal);
        }

        /// <summary>
        /// Employee NIC summed over partners on each route salary; car benefit isn't included.
        /// </summary>
        private double ClassIEmployeesNICTotal(Route route, IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double retVal = 0;
            foreach (var partner in partners)
                retVal += ClassIEmployeesNIC(GetSalary(route, partner, salaryPer, options.ITPA), options);
            return retVal;
        }

        /// <summary>
        /// Employer NIC summed over partners on salary plus any car benefit.
        /// </summary>
        private double ClassIAEmployersNICTotal(Route route, IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double retVal = 0;
            foreach (var partner in partners)
                retVal += ClassIAEmployersNIC(GetSalary(route, partner, salaryPer, options.ITPA), partner.Inco, partner.CarBik, options);

            return retVal;
        }

        private double LeftInCompany(double retainedProfit, double corporationTax)
        {
            return retainedProfit - corporationTax;
        }

        /// <summary>
        /// Positive when the route costs less than the default.
        /// </summary>
        private double PotentialTaxSaving(double STTotalTaxAndNIC, double CurrentRouteTotalTaxAndNIC)
        {
            return STTotalTaxAndNIC - CurrentRouteTotalTaxAndNIC;
        }

        /// <summary>
        /// For each partner, totals the grossed-up dividend and the dividend allowance used,
        /// separately for partner and spouse. Each gross dividend is taken back to a net figure
        /// with (1 - CTCredit), and the allowance used is added. The result is negative so it reads
        /// as a payout.
        /// </summary>
        private double Dividends(Route route, IEnumerable<InternalPartner> partners, double salaryPer, double ITPA, double CTCredit, double DivAll)
        {
            double yourGrossDividend = 0;
            double yourDividendAllowanceUsed = 0;
            double spouseGrossDividend = 0;
            double spouseDividendAllowanceUsed = 0;

            foreach (var partner in partners)
            {
                double yourSalary = GetSalary(route, partner, salaryPer, ITPA);
                double partnerGrossDividend = GrossDividend(partner.RIncome, partner.SpDiv, yourSalary, CTCredit, DivAll);
                yourGrossDividend += partnerGrossDividend;
                yourDividendAllowanceUsed += UsedDividendAllowance(partnerGrossDividend, DivAll);

                double partnerSpouseGrossDividend;
                // Only the salary route deducts the salary from the spouse's share; the other
                // routes pass zero.
                if (route == Route.Salary)
                    partnerSpouseGrossDividend = GrossDividendSpouse(partner.RIncome, partner.SpDiv, yourSalary, CTCredit, DivAll);
                else
                    partnerSpouseGrossDividend = GrossDividendSpouse(partner.RIncome, partner.SpDiv, 0, CTCredit, DivAll);
                spouseGrossDividend += partnerSpouseGrossDividend;
                spouseDividendAllowanceUsed += UsedDividendAllowance(partnerSpouseGrossDividend, DivAll);
            }

            // Example: partner gross 19444.44 with 5000 allowance used, and spouse gross 0, give
            // -(19444.44 × 0.9 + 5000) = -22500 with CTCredit 0.1.
            return ((spouseGrossDividend * ((1 - CTCredit) / 1) + yourDividendAllowanceUsed)
                    + (yourGrossDividend * ((1 - CTCredit) / 1) + spouseDividendAllowanceUsed)) * -1;
        }

        /// <summary>
        /// Taxes each partner's salary, car benefit, OIncome and dividend, and each spouse's
        /// SpIncome and dividend share.
        /// </summary>
        private double DRIncomeTax(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double retVal = 0;

            var partnersArray = partners.ToArray();

            foreach (var partner in partnersArray)
            {
                var salary = GetSalary(Route.Dividend, partner, salaryPer, options.ITPA);
                var carBenifit = CarBenefitInKind(partner.Inco, partner.CarBik);
                var otherIncome = partner.OIncome;

                var grossDividend = GrossDividend(partner.RIncome, partner.SpDiv, salary, options.CTCredit, options.DivAll);
                var totalPersonalIncome = salary + carBenifit + otherIncome + grossDividend;
                var allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);

                retVal += TotalTaxWithDividend(salary, carBenifit, grossDividend, otherIncome, totalPersonalIncome, allowance, allowance, options);

                otherIncome = partner.SpIncome;
                var grossDividendSpouse = GrossDividendSpouse(partner.RIncome, partner.SpDiv, 0, options.CTCredit, options.DivAll);
                var totalPersonalIncomeSpouse = grossDividendSpouse + otherIncome;
                var allowanceSpouse = Allowance(options.ITPA, options.AllAdd, totalPersonalIncomeSpouse);

                retVal += TotalTaxWithDividend(0, 0, grossDividendSpouse, otherIncome, totalPersonalIncomeSpouse, allowanceSpouse, allowanceSpouse, options);
            }

            // Tax on OIncome and SpIncome alone is subtracted, leaving only the tax the company
            // payments cause.
            retVal -= OtherIncomeIncomeTax(partnersArray, options) + SpouseOtherIncomeIncomeTax(partnersArray, options);

            return retVal;
        }

        /// <summary>
        /// Partner tax with dividends, minus tax on OIncome, plus the spouse's extra dividend tax
        /// from AdjustedSpouseIncomeTax.
        /// </summary>
        private double AdjustedIncomeTax(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double retVal = 0;

            var partnersArray = partners.ToArray();

            foreach (var partner in partnersArray)
            {
                var salary = GetSalary(Route.Adjusted, partner, salaryPer, options.ITPA);
                var carBenifit = CarBenefitInKind(partner.Inco, partner.CarBik);
                var otherIncome = partner.OIncome;

                var grossDividend = GrossDividend(partner.RIncome, partner.SpDiv, salary, options.CTCredit, options.DivAll);
                var totalPersonalIncome = salary + carBenifit + otherIncome + grossDividend;
                var allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);

                retVal += TotalTaxWithDividend(salary, carBenifit, grossDividend, otherIncome, totalPersonalIncome, allowance, allowance, options);
            }

            double afterOtherIncome = OtherIncomeIncomeTax(partnersArray, options);
            double afterSpouseIncome = AdjustedSpouseIncomeTax(partnersArray, options);

            return retVal - afterOtherIncome + afterSpouseIncome;
        }

        /// <summary>
        /// Marginal employee NIC from the goodwill share added to RIncome. Both calls are rounded
        /// half away from zero before subtraction.
        /// </summary>
        private double GW_EENIC(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            // CALCULATE EEC NIC PAYABLE ON GAIN TRANSFERRED AS A SALARY
            double retVal = 0;
            var partnersArray = partners.ToArray();
            var partnersCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                var taxableGainOnGoodwill = TaxableGainOnGoodwillTransferred(partner, partnersCount, GWill);
                double classINIC = Math.Round(ClassIEmployeesNIC(partner.RIncome, options), MidpointRounding.AwayFromZero);
                var goodwillClassINIC = Math.Round(ClassIEmployeesNIC(partner.RIncome, options, taxableGainOnGoodwill, classINIC), MidpointRounding.AwayFromZero);
                retVal += goodwillClassINIC;
            }

            return retVal;
        }

        /// <summary>
        /// The baseline that goodwill income tax is measured against: OIncome, RIncome and car
        /// benefit taxed with non-dividend bands.
        /// </summary>
        private double TaxOnExistingIncome(IEnumerable<InternalPartner> partners, HMRCYear options)
        {
            // CALCULATION FOR THOSE MOVING TO A SALARY OR DIVIDEND LIMITED COMPANY IN THE FUTURE
            double retVal = 0;
            var partnersArray = partners.ToArray();
            foreach (var partner in partnersArray)
            {
                var carBenefitAIT = CarBenefitInKind(partner.Inco, partner.CarBik);
                var otherIncomeAIT = partner.OIncome + partner.RIncome;

                var totalPersonalIncomeAIT = carBenefitAIT + otherIncomeAIT;
                var allowanceAIT = Allowance(options.ITPA, options.AllAdd, totalPersonalIncomeAIT);

                retVal += TotalTaxWithoutDividend(totalPersonalIncomeAIT, allowanceAIT, options);
            }
            return retVal;
        }

        /// <summary>
        /// Baseline tax on spouse SpIncome alone.
        /// </summary>
        private double SpouseOtherIncomeIncomeTax(IEnumerable<InternalPartner> partners, HMRCYear options)
        {
            double retVal = 0;
            foreach (var partner in partners)
            {
                var otherIncome = partner.SpIncome;
                var allowance = Allowance(options.ITPA, options.AllAdd, otherIncome);
                retVal += TotalTaxWithoutDividend(otherIncome, allowance, options);
            }
            return retVal;
        }

        /// <summary>
        /// The salary fills the room between otherIncome and ITPA, capped by requiredIncome.
        /// Example: ITPA 11000, otherIncome 3000 and requiredIncome 40000 give 8000. With
        /// otherIncome at or above ITPA, or ProfitPer of zero or below, the salary is 0.
        /// </summary>
        private double DividendSalary(double profitPer, double otherIncome, double requiredIncome, double ITPA)
        {
            double retVal = 0;
            if (profitPer > 0)
            {
                if (otherIncome < ITPA)
                    retVal = Math.Min(ITPA, Math.Min(requiredIncome, ITPA - otherIncome));
            }

            return retVal;
        }

        /// <summary>
        /// Example: rincome 40000 with salaryPer 25 gives 10000, rounded half to even.
        /// </summary>
        private double AdjustedSalary(double rincome, double salaryPer, double profitPer, double otherIncome, double requiredIncome, double ITPA)
        {
            return Math.Round(rincome * (salaryPer / 100));
        }

        /// <summary>
        /// Baseline tax on each partner's OIncome alone.
        /// </summary>
        private double OtherIncomeIncomeTax(IEnumerable<InternalPartner> partners, HMRCYear options)
        {
            double retVal = 0;
            foreach (var partner in partners)
            {
                var oIncome = partner.OIncome;
                var allowance = Allowance(options.ITPA, options.AllAdd, oIncome);
                retVal += TotalTaxWithoutDividend(oIncome, allowance, options);
            }
            return retVal;
        }

        /// <summary>
        /// Splits taxable income into the three bands and rounds each band's tax. The two zero
        /// constants leave nothing reserved for dividends.
        /// </summary>
        private double TotalTaxWithoutDividend(double totalPersonalIncome, double allowance, HMRCYear options)
        {
            const double dividendsAt0 = 0.0;
            const double dividendTaxedAt20 = 0.0;

            var taxableIncome = TaxableIncome(totalPersonalIncome, allowance);

            var taxedAt20 = TaxedAt20(taxableIncome, dividendsAt0, options.ITHighBand);
            var taxedAt20Total = TaxedAtTotal(taxedAt20, options.ITBasic);

            var taxedAt40 = TaxedAt40(taxableIncome, dividendsAt0, taxedAt20 + dividendTaxedAt20, options.ITHighBand, options.ITAddBand);
            var taxedAt40Total = TaxedAtTotal(taxedAt40, options.ITHigher);

            var taxedAt45 = TaxedAt45(taxableIncome, options.ITAddBand);
            var taxedAt45Total = TaxedAtTotal(taxedAt45, options.ITAdd);

            var retVal = taxedAt20Total + taxedAt40Total + taxedAt45Total;

            return retVal;
        }

        /// <summary>
        /// Non-dividend income goes through the Gross band functions, which take the dividend out.
        /// Dividend tax from TotalTaxDividend is added on top.
        /// </summary>
        private double TotalTaxWithDividend(double salary, double carBenefit, double grossDividend, double otherIncome, double totalPersonalIncome, double allowance, double ITPA, HMRCYear options)
        {
            const double dividendsAt0 = 0.0;

            var taxableIncome = TaxableIncome(totalPersonalIncome, allowance);

            // A zero first-slice value is passed, so the first band starts from all non-dividend
            // taxable income.
            var taxedAt20 = TaxedAt20Gross(grossDividend, taxableIncome, dividendsAt0, totalPersonalIncome, options.ITHighBand, options.ITPA, options.DivAll);
            var taxedAt20Total = TaxedAtTotal(taxedAt20, options.ITBasic);

            var taxedAt40 = TaxedAt40Gross(grossDividend, taxableIncome, taxedAt20, options.ITHighBand, options.ITAddBand);
            var taxedAt40Total = TaxedAtTotal(taxedAt40, options.ITHigher);

            var taxedAt45 = TaxedAt45Gross(grossDividend, taxableIncome, taxedAt20, taxedAt40, options.ITAddBand);
            var taxedAt45Total = TaxedAtTotal(taxedAt45, options.ITAdd);

            // The ITPA argument carries whatever callers pass; they pass the negative allowance,
            // which the unused-band helpers add to income.
            var totalTaxDividend = TotalTaxDividend(salary, carBenefit, grossDividend, otherIncome, taxableIncome, taxedAt20, ITPA, options);

            return taxedAt20Total + taxedAt40Total + taxedAt45Total + totalTaxDividend;
        }

        /// <summary>
        /// Returns only the dividend-band tax, leaving out tax on non-dividend income.
        /// </summary>
        private double GetDividendTax(double salary, double carBenefit, double grossDividend, double otherIncome, double totalPersonalIncome, double allowance, double ITPA, HMRCYear options)
        {
            var taxableIncome = TaxableIncome(totalPersonalIncome, allowance);

            var taxedAt20 = TaxedAt20Gross(grossDividend, taxableIncome, 0.0, totalPersonalIncome, options.ITHighBand, options.ITPA, options.DivAll);
            var totalTaxDividend = TotalTaxDividend(salary, carBenefit, grossDividend, otherIncome, taxableIncome, taxedAt20, ITPA, options);

            return totalTaxDividend;
        }

        /// <summary>
        /// Charges the zero-rate slice at BRDivs with no CTCredit offset. The middle slice is
        /// charged at CTDivs and the top slice at ARDivs, each net of CTCredit.
        /// </summary>
        private double TotalTaxDividend(double salary, double carBenefit, double grossDividend, double otherIncome, double taxableIncome, double taxedAt20
            , double ITPA, HMRCYear options)
        {
            // The unused band figures depend on each other only through their inputs, so they can
            // be computed in either order. The slice functions below need both of them.
            double unusedBasicRateBandsBeforeDiv = UnusedBasicRateBandsBeforeDiv(salary, carBenefit, otherIncome, options.ITHighBand, ITPA, options.DivAll, grossDividend);
            double unusedHigherRateBandsBeforeDiv = UnusedHigherRateBandsBeforeDiv(salary, carBenefit, otherIncome, options.ITAddBand, ITPA, options.DivAll, grossDividend);
            double dividendTaxedAt0 = DividendTaxedAt0(grossDividend, taxableIncome, taxedAt20, options.ITHighBand, unusedBasicRateBandsBeforeDiv);
            double dividendTaxedAt0Total = TaxedAtTotal(dividendTaxedAt0, options.BRDivs);

            double dividendTaxedAt325 = DividendTaxedAt325(grossDividend, unusedBasicRateBandsBeforeDiv, unusedHigherRateBandsBeforeDiv);
            double dividendTaxedAt325Total = TaxedAtDividendTotal(dividendTaxedAt325, options.CTCredit, options.CTDivs);

            double dividendTaxedAt375 = DividendTaxedAt375(grossDividend, taxableIncome, dividendTaxedAt0, dividendTaxedAt325, options.ITAddBand);
            double dividendTaxedAt375Total = TaxedAtDividendTotal(dividendTaxedAt375, options.CTCredit, options.ARDivs);

            return dividendTaxedAt0Total + dividendTaxedAt325Total + dividendTaxedAt375Total;
        }
        #endregion
    }
}
