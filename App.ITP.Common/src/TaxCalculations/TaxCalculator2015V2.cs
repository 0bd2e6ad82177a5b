/*
 * Works out year-specific tax figures that compare a default sole trader or partnership route with
 * three limited company routes (salary, dividend and an adjusted salary/dividend mix), and the tax
 * effect of moving goodwill into a company. Each route method starts from the project's turnover,
 * cost of sales and overheads and builds a Result through the per-partner helpers further down.
 * Those helpers derive salary, dividends, banded income tax, NIC and corporation tax, with every
 * rate and threshold read from an HMRCYear. The company routes take the default route's Result and
 * report PotentialTaxSaving against its TotalTax, so CalculateDefaultRoute must run first. The
 * class holds no state, so calls can come in any other order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using Lib.Common.Externals;
using Lib.Common.Pages;
using Result = App.ITP.Common.Externals.Result;

namespace App.ITP.Common.TaxCalculations
{
    /// <summary>
    /// Has no fields, so each method's output depends only on its arguments and the partner objects
    /// passed in. Amounts meant to reduce a total (overheads, remuneration, employer NIC,
    /// dividends, allowances) are carried as negative numbers, so summing helpers can simply add
    /// them.
    /// </summary>
    internal class TaxCalculator2015V2 : ITaxCalculator
    {
        #region Tax calculations

        /// <summary>
        /// Sole trader or partnership figures. Income tax and Class II/IV NIC are charged on profit
        /// left after every partner's fixed allocation. The displayed taxable profit comes from
        /// gross profit less overheads. Each Result value is rounded away from zero on its own.
        /// </summary>
        public Result CalculateDefaultRoute(InternalProject project, ClientPage clientPage, HMRCYear options)
        {
            // Net profit is floored at zero, so Turn 50000, COS 20000 and Ohds 40000 give 0 rather
            // than -10000, and no tax can come out negative.
            double netProfit = CalculateNetProfit(project.Turn, project.COS, project.Ohds);
            // Subtracts every partner's FProfit and floors the remainder at zero. Only this
            // remainder is later split by ProfitPer. Each partner's FProfit is added back to their
            // own share inside the tax and NIC helpers.
            double profitsNotCoveredByFixedIncome = ProfitsNotCoveredByFixedIncome(netProfit, project.Partners);
            // Only partners with ProfitPer above zero count as owners. With two partners where one
            // has a zero share, the business is still labelled Sole Trader.
            string businessType = NumberOfBusinessOwners(project.Partners) > 1 ? "Partnership" : "Sole Trader";

            Result result = new Result(businessType, businessType, null);
            result.Turnover.Value = project.Turn;
            result.CostOfSales.Value = project.COS;
            result.GrossProfit.Value = (int) Math.Round(GrossProfit(project.Turn, project.COS),
                MidpointRounding.AwayFromZero);
            // Overheads are stored negated so that TaxableProfit can add them like any other
            // expense.
            result.OverHeads.Value = project.Ohds * -1;
            // Built from the already rounded gross profit. For example, Turn 60000 and COS 10000
            // give 50000, and Ohds 5000 stored as -5000 give 45000.
            double taxableProfit = TaxableProfit(result.GrossProfit.Value, result.OverHeads.Value);
            result.TaxableProfit.Value = (int) Math.Round(taxableProfit, MidpointRounding.AwayFromZero);
            // Drawings is the negated sum of every partner's RIncome, so retained profit is
            // taxable profit minus drawings, for example 45000 + (-30000) = 15000.
            result.Drawings.Value = (int) Math.Round(Drawings(project.Partners), MidpointRounding.AwayFromZero);
            result.RetainedProfit.Value =
                (int) Math.Round(RetainedProfit(result.TaxableProfit.Value, result.Drawings.Value),
                    MidpointRounding.AwayFromZero);
            double incomeTax = STIncomeTax(project.Partners, profitsNotCoveredByFixedIncome, options);
            result.IncomeTax.Value = (int) Math.Round(incomeTax, MidpointRounding.AwayFromZero);
            double classII = STClassIINIC(project.Partners, profitsNotCoveredByFixedIncome, options);
            result.ClassII.Value = (int) Math.Round(classII, MidpointRounding.AwayFromZero);
            double classIV = STClassIVNIC(project.Partners, profitsNotCoveredByFixedIncome, options);
            // Keeps the unrounded sum. It can therefore differ by one from ClassII.Value +
            // ClassIV.Value, which are rounded separately.
            result.ClassIIPlusClassIVNIC = classII + classIV;
            result.ClassIV.Value = (int) Math.Round(classIV, MidpointRounding.AwayFromZero);
            result.TotalTax.Value = (int) Math.Round(TotalTaxAndNIC(incomeTax, classII, classIV),
                MidpointRounding.AwayFromZero);
            // Uses the unrounded taxable profit and taxes, so the rounded NetInPocket is not
            // always the difference of the rounded fields shown.
            var netInPocket = taxableProfit - TotalTaxAndNIC(incomeTax, classII, classIV);
            result.NetInPocket = (int) Math.Round(netInPocket, MidpointRounding.AwayFromZero);
            // Left-in-company is zero here because there is no company on this route. Totals
            // therefore equals net in pocket.
            result.Totals = (int) Math.Round(Totals(netInPocket, 0), MidpointRounding.AwayFromZero);

            return result;
        }

        /// <summary>
        /// Company route where each partner's whole RIncome is paid as salary. Salary and employer
        /// NIC are deducted before corporation tax, and there are no dividends. salaryPer has no
        /// effect here because GetSalary ignores it for Route.Salary.
        /// </summary>
        public Result CalculateSalaryRoute(InternalProject project, Result defaultResult, HMRCYear options,
            int salaryPer)
        {
            Route route = Route.Salary;
            Result result = new Result("Limited Company - Salary Route", "Salary", null);
            result.Turnover.Value = project.Turn;
            result.CostOfSales.Value = project.COS;
            result.GrossProfit.Value = (int) Math.Round(GrossProfit(project.Turn, project.COS),
                MidpointRounding.AwayFromZero);
            // Overheads(partners) adds or removes car-related amounts per partner, and the
            // project's Ohds is then subtracted. A non-Inco partner with CarBik 3000 and Ohds 5000
            // give -2000.
            double overheads = Overheads(project.Partners) - project.Ohds;
            result.OverHeads.Value = (int) Math.Round(overheads, MidpointRounding.AwayFromZero);
            // Returns the negated total of salaries, so it can be added to gross profit as an
            // expense.
            double directorsRenumeration = DirectorsRenumeration(route, project.Partners, salaryPer, options.ITPA);
            result.DirectorsRemuneration.Value = (int) Math.Round(directorsRenumeration, MidpointRounding.AwayFromZero);
            double employersNIC = EmployersNIC(route, project.Partners, salaryPer, options);
            result.EmployersNIC.Value = (int) Math.Round(employersNIC, MidpointRounding.AwayFromZero);
            // Adds all signed amounts to the rounded gross profit. For example, 100000 + (-5000) +
            // (-40000) + (-4000) = 51000.
            double taxableProfit = TaxableProfit(result.GrossProfit.Value, overheads, directorsRenumeration,
                employersNIC);
            result.TaxableProfit.Value = (int) Math.Round(taxableProfit, MidpointRounding.AwayFromZero);
            // Retained profit equals taxable profit because nothing is distributed on this route.
            result.RetainedProfit.Value = (int) Math.Round(taxableProfit, MidpointRounding.AwayFromZero);
            // Corporation tax is charged on the unrounded taxable profit, using the banded rates
            // in CorporationTax.
            double corporationTax = CorporationTax(taxableProfit, options);
            result.CorporationTax.Value = (int) Math.Round(corporationTax, MidpointRounding.AwayFromZero);
            // Income tax on salary plus car benefit plus other income, less the tax each partner
            // would already pay on OIncome alone.
            double incomeTax = SRIncomeTax(project.Partners, salaryPer, options);
            result.IncomeTax.Value = (int) Math.Round(incomeTax, MidpointRounding.AwayFromZero);
            double classIEmployeesNIC = ClassIEmployeesNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIEES.Value = (int) Math.Round(classIEmployeesNIC, MidpointRounding.AwayFromZero);
            double classIEmployersNIC = ClassIAEmployersNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIERS.Value = (int)Math.Round(classIEmployersNIC, MidpointRounding.AwayFromZero);
            result.ClassINIC = classIEmployeesNIC + classIEmployersNIC;
            // Employer NIC counts here as a tax, even though it also reduced taxable profit above.
            double totalTax = TotalTaxAndNIC(corporationTax, incomeTax, classIEmployeesNIC, classIEmployersNIC);
            result.TotalTax.Value = (int) Math.Round(totalTax, MidpointRounding.AwayFromZero);
            // NetInPocket turns the negative remuneration positive, then subtracts income tax and
            // employee NIC. For example, 40000 - 5000 - 3000 = 32000.
            double netInPocket = NetInPocket(directorsRenumeration, incomeTax, classIEmployeesNIC);
            result.NetInPocket = (int) Math.Round(netInPocket, MidpointRounding.AwayFromZero);
            // Cash kept by the company is taxable profit less corporation tax.
            double leftInCompany = LeftInCompany(taxableProfit, corporationTax);
            result.LeftInCompany = (int) Math.Round(leftInCompany, MidpointRounding.AwayFromZero);
            result.Totals = (int) Math.Round(Totals(netInPocket, leftInCompany), MidpointRounding.AwayFromZero);
            // The default route's rounded TotalTax minus this route's unrounded total. A positive
            // value means this route costs less tax.
            result.PotentialTaxSaving = PotentialTaxSaving(defaultResult.TotalTax.Value, totalTax);

            return result;
        }

        /// <summary>
        /// Company route paying each owner a salary only up to ITPA, net of other income, with the
        /// rest of RIncome taken as dividends. Dividends come out of post-tax retained profit
        /// rather than reducing taxable profit. Income tax also covers each partner's spouse share
        /// of the dividend.
        /// </summary>
        public Result CalculateDividendRoute(InternalProject project, Result defaultResult, HMRCYear options,
            int salaryPer)
        {
            Route route = Route.Dividend;
            Result result = new Result("Limited Company - Dividend Route", "Dividend", null);
            result.Turnover.Value = project.Turn;
            result.CostOfSales.Value = project.COS;
            result.GrossProfit.Value = (int) Math.Round(GrossProfit(project.Turn, project.COS),
                MidpointRounding.AwayFromZero);
            double overheads = Overheads(project.Partners) - project.Ohds;
            result.OverHeads.Value = (int) Math.Round(overheads, MidpointRounding.AwayFromZero);
            // Route.Dividend makes GetSalary use DividendSalary, which pays nothing to partners
            // with no ProfitPer.
            double directorsRenumeration = DirectorsRenumeration(route, project.Partners, salaryPer, options.ITPA);
            result.DirectorsRemuneration.Value = (int) Math.Round(directorsRenumeration, MidpointRounding.AwayFromZero);
            double employersNIC = EmployersNIC(route, project.Partners, salaryPer, options);
            result.EmployersNIC.Value = (int) Math.Round(employersNIC, MidpointRounding.AwayFromZero);
            double taxableProfit = TaxableProfit(result.GrossProfit.Value, overheads, directorsRenumeration,
                employersNIC);
            result.TaxableProfit.Value = (int) Math.Round(taxableProfit, MidpointRounding.AwayFromZero);
            // Returns a negative total of cash dividends plus used allowances for partners and
            // spouses, in the sign convention explained inside Dividends.
            double dividends = Dividends(route, project.Partners, salaryPer, options.ITPA, options.CTCredit,
                options.DivAll);
            result.Dividends.Value = (int) Math.Round(dividends, MidpointRounding.AwayFromZero);
            // Adding the negative dividends lowers retained profit below taxable profit.
            double retainedProfit = RetainedProfit(taxableProfit, dividends);
            result.RetainedProfit.Value = (int) Math.Round(retainedProfit, MidpointRounding.AwayFromZero);
            // Corporation tax stays on the full taxable profit, because dividends are paid after
            // tax.
            double corporationTax = CorporationTax(taxableProfit, options);
            result.CorporationTax.Value = (int) Math.Round(corporationTax, MidpointRounding.AwayFromZero);
            // DRIncomeTax adds partner and spouse tax, then removes the tax both would pay on
            // their other income alone.
            double incomeTax = DRIncomeTax(project.Partners, salaryPer, options);
            result.IncomeTax.Value = (int) Math.Round(incomeTax, MidpointRounding.AwayFromZero);
            double classIEmployeesNIC = ClassIEmployeesNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIEES.Value = (int) Math.Round(classIEmployeesNIC, MidpointRounding.AwayFromZero);
            double classIEmployersNIC = ClassIAEmployersNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIERS.Value = (int)Math.Round(classIEmployersNIC, MidpointRounding.AwayFromZero);
            result.ClassINIC = classIEmployeesNIC + classIEmployersNIC;
            double totalTax = TotalTaxAndNIC(corporationTax, incomeTax, classIEmployeesNIC, classIEmployersNIC);
            result.TotalTax.Value = (int) Math.Round(totalTax, MidpointRounding.AwayFromZero);
            // Dividends are negative, so subtracting them inside NetInPocket adds them to the cash
            // received alongside remuneration.
            double netInPocket = NetInPocket(directorsRenumeration, dividends, incomeTax, classIEmployeesNIC);
            result.NetInPocket = (int) Math.Round(netInPocket, MidpointRounding.AwayFromZero);
            // Uses retained profit, so the dividends paid out are no longer counted as left in the
            // company.
            double leftInCompany = LeftInCompany(retainedProfit, corporationTax);
            result.LeftInCompany = (int) Math.Round(leftInCompany, MidpointRounding.AwayFromZero);
            result.Totals = (int) Math.Round(Totals(netInPocket, leftInCompany), MidpointRounding.AwayFromZero);
            result.PotentialTaxSaving = PotentialTaxSaving(defaultResult.TotalTax.Value, totalTax);

            return result;
        }

        /// <summary>
        /// Same flow as the dividend route, but each salary starts at salaryPer percent of RIncome
        /// and is topped up towards ITPA by AdjustedSalary. Income tax comes from
        /// AdjustedIncomeTax, which adds the spouse's extra tax.
        /// </summary>
        public Result CalculateAdjustedRoute(InternalProject project, Result defaultResult, HMRCYear options,
            int salaryPer)
        {
            Route route = Route.Adjusted;
            Result result = new Result("Your Route", "Your Route", null);
            result.Turnover.Value = project.Turn;
            result.CostOfSales.Value = project.COS;
            result.GrossProfit.Value = (int) Math.Round(GrossProfit(project.Turn, project.COS),
                MidpointRounding.AwayFromZero);
            double overheads = Overheads(project.Partners) - project.Ohds;
            result.OverHeads.Value = (int) Math.Round(overheads, MidpointRounding.AwayFromZero);
            // Route.Adjusted makes GetSalary call AdjustedSalary with salaryPer, so this route is
            // the only one where salaryPer changes the figures.
            double directorsRenumeration = DirectorsRenumeration(route, project.Partners, salaryPer, options.ITPA);
            result.DirectorsRemuneration.Value = (int) Math.Round(directorsRenumeration, MidpointRounding.AwayFromZero);
            double employersNIC = EmployersNIC(route, project.Partners, salaryPer, options);
            result.EmployersNIC.Value = (int) Math.Round(employersNIC, MidpointRounding.AwayFromZero);
            double taxableProfit = TaxableProfit(result.GrossProfit.Value, overheads, directorsRenumeration,
                employersNIC);
            result.TaxableProfit.Value = (int) Math.Round(taxableProfit, MidpointRounding.AwayFromZero);
            double dividends = Dividends(route, project.Partners, salaryPer, options.ITPA, options.CTCredit,
                options.DivAll);
            result.Dividends.Value = (int) Math.Round(dividends, MidpointRounding.AwayFromZero);
            var retainedProfit = RetainedProfit(taxableProfit, dividends);
            result.RetainedProfit.Value = (int) Math.Round(retainedProfit, MidpointRounding.AwayFromZero);
            double corporationTax = CorporationTax(taxableProfit, options);
            result.CorporationTax.Value = (int) Math.Round(corporationTax, MidpointRounding.AwayFromZero);
            // The partner's dividend tax plus the spouse's extra dividend tax, less the tax each
            // partner already pays on OIncome alone.
            double incomeTax = AdjustedIncomeTax(project.Partners, salaryPer, options);
            result.IncomeTax.Value = (int) Math.Round(incomeTax, MidpointRounding.AwayFromZero);
            double classIEmployeesNIC = ClassIEmployeesNICTotal(route, project.Partners, salaryPer, options);
            result.ClassIEES.Value = (int) Math.Round(classIEmployeesNIC, MidpointRounding.AwayFromZero);
            double classIEmployersNIC = ClassIAEmployersNICTotal(route, project.Partners, salaryPer, options);
            // Set before ClassIERS, unlike the other routes. Both read the same local value, so
            // the order changes nothing.
            result.ClassINIC = classIEmployeesNIC + classIEmployersNIC;
            result.ClassIERS.Value = (int)Math.Round(classIEmployersNIC, MidpointRounding.AwayFromZero);
            double totalTax = TotalTaxAndNIC(corporationTax, incomeTax, classIEmployeesNIC, classIEmployersNIC);
            result.TotalTax.Value = (int) Math.Round(totalTax, MidpointRounding.AwayFromZero);
            double netInPocket = NetInPocket(directorsRenumeration, dividends, incomeTax, classIEmployeesNIC);
            result.NetInPocket = (int) Math.Round(netInPocket, MidpointRounding.AwayFromZero);
            double leftInCompany = LeftInCompany(retainedProfit, corporationTax);
            result.LeftInCompany = (int) Math.Round(leftInCompany, MidpointRounding.AwayFromZero);
            result.Totals = (int) Math.Round(Totals(netInPocket, leftInCompany), MidpointRounding.AwayFromZero);
            result.PotentialTaxSaving = PotentialTaxSaving(defaultResult.TotalTax.Value, totalTax);

            return result;
        }

        #endregion Tax calculations

        #region Goodwill calculations

        /// <summary>
        /// Picks the goodwill figure for the chosen planning option. Any option value not listed
        /// falls through to 0.0.
        /// </summary>
        public double GoodwillSavings(IEnumerable<InternalPartner> partners, IllustrationOptions.PlanningOptionsOnGoodwill selectedPlanningOption, bool compareGoodwillWithSalaryOrDividend, bool ERelief, double GWill, HMRCYear options)
        {
            switch (selectedPlanningOption)
            {
                //Sell Goodwill to New Ltd Company
                case IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                    // Income tax and NIC saved by passing goodwill to a company, less the capital
                    // gains tax the sale costs.
                    return PotentialSavingsOnSellingGoodwill(partners, compareGoodwillWithSalaryOrDividend, ERelief, GWill, options);

                //Defer gain to realise in a future sale    
                case IllustrationOptions.PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                    // Returns the capital gains tax itself, not a net saving.
                    return CGTGoodwill(partners, ERelief, GWill, options);

                //Advanced Planning
                case IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning:
                    // Same comparison as selling goodwill, but with no capital gains tax
                    // subtracted.
                    return PotentialTaxSavingWithFurtherAdvancedPlanning(partners, compareGoodwillWithSalaryOrDividend, ERelief, GWill, options);
            }

            return 0.0;
        }

        /// <summary>
        /// Charge is a percentage of the saving with a floor. A saving of 20000 at 5 gives 1000,
        /// raised to 1500 if that is the minimum. A zero or negative saving gets the minimum
        /// whenever that minimum is positive.
        /// </summary>
        public double GoodwillAdditionalInvestment(double goodwillSavings, IllustrationOptions options)
        {
            double value =  goodwillSavings * (options.GoodwillPercentages/100);
            if (value < options.GoodwillMinimumCharge)
                value = options.GoodwillMinimumCharge;

            return value;
        }

        /// <summary>
        /// Capital gains tax on each owner's equal share of goodwill, summed over all partners.
        /// Partners with no ProfitPer get a zero gain and add nothing.
        /// </summary>
        public double CGTGoodwill(IEnumerable<InternalPartner> partners, bool ERelief, double GWill, HMRCYear options)
        {
            double saving = 0;
            var partnersArray = partners.ToArray();
            // Computed once so each partner's share uses the same divisor. When it is zero, no
            // partner has a positive ProfitPer, so the division in
            // TaxableGainOnGoodwillTransferred is never reached.
            int partnerCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                double totalIncome = TotalIncome(partner.Inco, partner.OIncome, partner.RIncome, partner.CarBik);
                double taxableGainOnGoodwillTransferred = TaxableGainOnGoodwillTransferred(partner, partnerCount, GWill);
                // Returns the exemption as a negative amount, capped at the gain, so adding it
                // cannot push the liable gain below zero.
                double lessAnnualExemption = LessAnnualExemption(options.Aexempt, taxableGainOnGoodwillTransferred);
                double gainLiableToCapitalGains = GainLiableToCapitalGainsTax(taxableGainOnGoodwillTransferred,
                    lessAnnualExemption);

                // With ERelief, only this flat-rate term is non-zero, because both band helpers
                // below return zero when relief applies.
                double enterprenuersRate = EnterprenuersRate(ERelief, gainLiableToCapitalGains, options.EntRate);
                // Without relief, the gain is split: the part fitting under ITHighBand above
                // existing income goes here at CGTRate, and the rest goes to HigherCapitalGains.
                double capitalGainsTax = CapitalGainsTax(ERelief, totalIncome, gainLiableToCapitalGains, options);
                double higherCapitalGains = HigherCapitalGains(ERelief, totalIncome, gainLiableToCapitalGains, options);

                saving += enterprenuersRate + capitalGainsTax + higherCapitalGains;
            }

            return saving;
        }

        /// <summary>
        /// Corporation tax on the goodwill shares plus the employer NIC on them, all at the flat
        /// CTSmall rate rather than the banded CorporationTax.
        /// </summary>
        public double GW_CT(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            double saving = 0;
            var partnersArray = partners.ToArray();
            int partnerCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
                saving += TaxableGainOnGoodwillTransferred(partner, partnerCount, GWill);

            // For example, gains of 100000 and employer NIC of 13800 at CTSmall 0.2 give 22760.
            saving = (saving + GW_ERNIC(partnersArray, GWill, options)) * options.CTSmall;
            return saving;
        }

        /// <summary>
        /// Extra income tax from taking each owner's goodwill share as a dividend on top of their
        /// existing income. The local named grossDividend holds TotalIncome (other, required and
        /// car income) and is passed in the salary position. The goodwill dividend is passed as the
        /// dividend.
        /// </summary>
        public double GW_ITDiv(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            double saving = 0;
            var partnersArray = partners.ToArray();
            int partnerCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                double grossDividend = TotalIncome(partner.Inco, partner.OIncome, partner.RIncome, partner.CarBik);
                // The goodwill share is grossed up by CTCredit and reduced by DivAll, rounded away
                // from zero and floored at zero.
                double goodwillPassedAsDividend = GoodwillTakenAsCashDividend(TaxableGainOnGoodwillTransferred(partner, partnerCount, GWill), options.CTCredit, options.DivAll);
                double totalPersonalIncome = grossDividend + goodwillPassedAsDividend;
                double allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);
                // The tapered allowance goes in both allowance slots, so the dividend band helpers
                // also see this negative allowance.
                saving += TotalTaxWithDividend(grossDividend, 0, goodwillPassedAsDividend, 0, totalPersonalIncome,
                    allowance, allowance, options);
            }

            // Subtracting each partner's tax on existing income leaves only the increase caused by
            // the goodwill.
            saving = saving - TaxOnExistingIncome(partnersArray, options);
            return saving;
        }
        /// <summary>
        /// Extra income tax if each owner's goodwill share were taxed as ordinary income on top of
        /// OIncome, RIncome and any car benefit. The tax on existing income alone is subtracted at
        /// the end.
        /// </summary>
        public double GWIT_Salary(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            double saving = 0;
            var partnersArray = partners.ToArray();
            int partnerCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                double taxableGainOnGoodwillTransferred = TaxableGainOnGoodwillTransferred(partner, partnerCount, GWill);
                double otherIncome = partner.OIncome + partner.RIncome + CarBenefitInKind(partner.Inco, partner.CarBik);
                double totalPersonalIncome = taxableGainOnGoodwillTransferred + otherIncome;
                double allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);
                saving += TotalTaxWithoutDividend(totalPersonalIncome, allowance, options);
            }

            saving = saving - TaxOnExistingIncome(partnersArray, options);
            return saving;
        }
        /// <summary>
        /// Employee plus employer NIC on the goodwill shares, each already net of NIC on existing
        /// RIncome.
        /// </summary>
        public double GW_NIC(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            var partnersArray = partners.ToArray();

            double EENIC = GW_EENIC(partnersArray, GWill, options);
            double ERNIC = GW_ERNIC(partnersArray, GWill, options);
            double nic = EENIC + ERNIC;
            return nic;
        }
        /// <summary>
        /// Employer NIC added by the goodwill share. The first call is NIC on RIncome alone, and
        /// the second passes that result as the amount to subtract. With ERSlower 8000, rate 0.138,
        /// RIncome 30000 and gain 50000, this gives 9936 - 3036 = 6900.
        /// </summary>
        public double GW_ERNIC(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            double saving = 0;
            var partnersArray = partners.ToArray();
            int partnerCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                double taxableGainOnGoodwillTransferred = TaxableGainOnGoodwillTransferred(partner, partnerCount, GWill);
                double classIERSNIC1 = ClassIEmployersNIC(partner.RIncome, options, 0, 0);
                double classIERSNIC2 = ClassIEmployersNIC(partner.RIncome, options, taxableGainOnGoodwillTransferred, classIERSNIC1);

                saving += classIERSNIC2;
            }

            return saving;
        }
        /// <summary>
        /// Grosses the gain up by CTCredit, then removes DivAll. With gain 50000, CTCredit 0.1 and
        /// DivAll 5000: 55555.56 - 5000 rounds to 50556. Results below zero become zero.
        /// </summary>
        public double GoodwillTakenAsCashDividend(double taxableGainOnGoodwill, double CTCredit, double DivAll)
        {
            double cashDividend = Math.Round((taxableGainOnGoodwill) * (1 / (1 - CTCredit)) - DivAll, MidpointRounding.AwayFromZero);
            if (cashDividend < 0)
                cashDividend = 0;

            return cashDividend;
        }
        /// <summary>
        /// Without the dividend comparison, the saving is salary-style income tax plus both NICs,
        /// less corporation tax and capital gains tax. With it, the saving is dividend income tax
        /// less capital gains tax.
        /// </summary>
        public double PotentialSavingsOnSellingGoodwill(IEnumerable<InternalPartner> partners, bool compareGoodwillWithSalaryOrDividend, bool ERelief, double GWill, HMRCYear options)
        {
            double saving;

            var partnersArray = partners.ToArray();

            if (!compareGoodwillWithSalaryOrDividend)
                saving = GWIT_Salary(partnersArray, GWill, options) + GW_EENIC(partnersArray, GWill, options) + GW_ERNIC(partnersArray, GWill, options) - GW_CT(partnersArray, GWill, options) - CGTGoodwill(partnersArray, ERelief, GWill, options);
            else
                saving = GW_ITDiv(partnersArray, GWill, options) - CGTGoodwill(partnersArray, ERelief, GWill, options);

            return saving;
        }

        /// <summary>
        /// Same two comparisons as PotentialSavingsOnSellingGoodwill, without deducting capital
        /// gains tax.
        /// </summary>
        public double PotentialTaxSavingWithFurtherAdvancedPlanning(IEnumerable<InternalPartner> partners, bool compareGoodwillWithSalaryOrDividend, bool ERelief, double GWill, HMRCYear options)
        {
            double saving;

            var partnersArray = partners.ToArray();
            if (!compareGoodwillWithSalaryOrDividend)
                //Selling Goodwill to New Company and Compare with Salary
                saving = GWIT_Salary(partnersArray, GWill, options) + GW_EENIC(partnersArray, GWill, options) + GW_ERNIC(partnersArray, GWill, options) - GW_CT(partnersArray, GWill, options);
            else
                //Selling Goodwill to New Company and Compare with Dividend
                saving = GW_ITDiv(partnersArray, GWill, options);

            return saving;
        }

        /// <summary>
        /// Every owner gets an equal share regardless of the size of their ProfitPer. Math.Round
        /// without a mode rounds halves to even, so 100000 over 3 owners gives 33333 each.
        /// Non-owners get 0.
        /// </summary>
        public double TaxableGainOnGoodwillTransferred(InternalPartner partner, int ownersCount, double GWill)
        {
            return partner.ProfitPer > 0 ? Math.Round(GWill / ownersCount) : 0;
        }

        /// <summary>
        /// Returns minus the smaller of Aexempt and the gain floored at zero. A gain of 20000 with
        /// Aexempt 11000 gives -11000, a gain of 5000 gives -5000, and a negative gain gives zero.
        /// </summary>
        public double LessAnnualExemption(double Aexempt, double taxableGainOnGoodwill)
        {
            double min = 0;
            if (taxableGainOnGoodwill > 0)
                min = taxableGainOnGoodwill;

            if (Aexempt < min)
                min = Aexempt;

            min = min * -1;

            return min;
        }

        public double GainLiableToCapitalGainsTax(double taxableGainOnGoodwill, double lessAnnual)
        {
            return taxableGainOnGoodwill + lessAnnual;
        }

        /// <summary>
        /// Flat rate on the whole liable gain when relief applies, otherwise zero.
        /// </summary>
        public double EnterprenuersRate(bool enterprenuerReliefAvailable, double gainLiableToCapitalGains, double EntRate)
        {
            return enterprenuerReliefAvailable ? (gainLiableToCapitalGains * EntRate) : 0;
        }

        /// <summary>
        /// Basic-rate part of the gain: the lesser of the gain and the room left below ITHighBand.
        /// It is computed only when relief is off and income is below ITPA plus ITHighBand. With
        /// ITHighBand 32000, income 20000 and gain 30000, 12000 is charged at CGTRate. A negative
        /// room is floored at zero.
        /// </summary>
        public double CapitalGainsTax(bool enterprenuerReliefAvailable, double totalIncome, double gainLiableToCapitalGains, HMRCYear options)
        {
            double min = 0;
            if (!enterprenuerReliefAvailable && totalIncome < (options.ITPA + options.ITHighBand))
            {
                if (gainLiableToCapitalGains < (options.ITHighBand - totalIncome))
                {
                    min = gainLiableToCapitalGains;
                }
                else
                {
                    min = options.ITHighBand - totalIncome;
                }
            }

            if (min < 0)
                min = 0;
            min *= options.CGTRate;
            return min;
        }

        /// <summary>
        /// Higher-rate part of the gain: the amount by which income plus gain exceeds ITHighBand,
        /// capped at the whole gain. With ITHighBand 32000, income 20000 and gain 30000, 18000 is
        /// charged at HighCGT, which matches the 12000 basic part. When income is already above
        /// ITHighBand, the whole gain is charged.
        /// </summary>
        public double HigherCapitalGains(bool enterprenuerReliefAvailable, double totalIncome, double gainLiableToCapitalGains, HMRCYear options)
        {
            double min = 0;
            if (!enterprenuerReliefAvailable && (totalIncome + gainLiableToCapitalGains) > options.ITHighBand)
            {
                if ((gainLiableToCapitalGains - options.ITHighBand + totalIncome) < gainLiableToCapitalGains)
                {
                    min = gainLiableToCapitalGains - options.ITHighBand + totalIncome;
                }
                else
                {
                    min = gainLiableToCapitalGains;
                }
            }

            min *= options.HighCGT;

            return min;
        }

        #endregion Goodwill calculations

        #region Helper functions

        /// <summary>
        /// Floored at zero so loss-making projects produce no tax.
        /// </summary>
        public double CalculateNetProfit(double turn, double cos, double ohds)
        {
            double netProfit = turn - cos - ohds;
            if (netProfit < 0)
                netProfit = 0;

            return netProfit;
        }
        /// <summary>
        /// Dividend-band tax for partners on the adjusted route, less the spouses' extra dividend
        /// tax from AdjustedSpouseIncomeTax.
        /// </summary>
        public double IncomeTaxOnDividendPlusPaymentsOnAccount(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            // Reuses the sequence if it is already a list, so it is not enumerated more than once.
            var partnersList = partners as IList<InternalPartner> ?? partners.ToList();
            double income = IncomeTaxOnDividend(partnersList, salaryPer, options);
            double spouseIncome = AdjustedSpouseIncomeTax(partnersList, options);
            double taxPayableAfterPOAdjustments = income - spouseIncome;

            return taxPayableAfterPOAdjustments;
        }
        /// <summary>
        /// Sums only the dividend-band tax per partner via GetDividendTax. Tax on salary, car
        /// benefit and other income in the 20/40/45 bands is left out. Salaries use the adjusted
        /// route.
        /// </summary>
        public double IncomeTaxOnDividend(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double taxPayable = 0;
            var partnersArray = partners as IList<InternalPartner> ?? partners.ToList();

            foreach (var partner in partnersArray)
            {
                double salary = GetSalary(Route.Adjusted, partner, salaryPer, options.ITPA);
                double carBenefit = CarBenefitInKind(partner.Inco, partner.CarBik);
                double otherIncome = partner.OIncome;
                double grossDividend = GrossDividend(partner.RIncome, partner.SpDiv, salary, options.CTCredit, options.DivAll);
                double totalPersonalIncome = salary + carBenefit + otherIncome + grossDividend;
                double allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);
                taxPayable += GetDividendTax(salary, carBenefit, grossDividend, otherIncome, totalPersonalIncome, allowance, allowance, options);
            }

            return taxPayable;
        }

        /// <summary>
        /// Extra tax each spouse pays on their SpDiv share of the dividend. It taxes SpIncome plus
        /// that dividend, then subtracts the tax on SpIncome alone.
        /// </summary>
        public double AdjustedSpouseIncomeTax(IEnumerable<InternalPartner> partners, HMRCYear options)
        {
            double taxPayable = 0;
            var partnersArray = partners.ToArray();

            foreach (var partner in partnersArray)
            {
                double otherIncome = partner.SpIncome;
                // Salary is passed as zero, so the spouse's dividend is not reduced by any salary.
                double grossDividend = GrossDividendSpouse(partner.RIncome, partner.SpDiv, 0, options.CTCredit, options.DivAll);
                double totalPersonalIncome = grossDividend + otherIncome;
                double allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);
                taxPayable += TotalTaxWithDividend(0, 0, grossDividend, otherIncome, totalPersonalIncome, allowance, allowance, options);

            }

            taxPayable -= SpouseOtherIncomeIncomeTax(partnersArray, options);
            return taxPayable;
        }

        /// <summary>
        /// Car benefit counts only when Inco is set, matching CarBenefitInKind.
        /// </summary>
        public double TotalIncome(bool inco, double oIncome, double rIncome, double carBIK)
        {
            double totalIncome = oIncome + rIncome;
            if (inco)
                totalIncome += carBIK;

            return totalIncome;
        }

        /// <summary>
        /// The partner keeps 100 - SpDiv percent of RIncome. The salary is taken off, the rest is
        /// grossed up by CTCredit and DivAll is subtracted. RIncome 40000, SpDiv 25, salary 10000
        /// and CTCredit 0.1 give 20000 / 0.9 = 22222.22, and minus DivAll 5000 gives 17222.22. The
        /// smaller of the two candidates is used, and it is floored at zero.
        /// </summary>
        public double GrossDividend(double rincome, double spDiv, double salary, double CTCredit, double DivAll)
        {
            double d1 = (rincome * (1 - spDiv / 100)) * (1 / (1 - CTCredit)) - DivAll;
            double d2 = (rincome * (1 - spDiv / 100) - salary) * (1 / (1 - CTCredit)) - DivAll;

            double dividend = (d1 < d2 ? d1 : d2);
            if (dividend < 0)
                dividend = 0;

            return dividend;
        }

        /// <summary>
        /// Same calculation as GrossDividend, on the SpDiv percent of RIncome that goes to the
        /// spouse.
        /// </summary>
        public double GrossDividendSpouse(double rincome, double spDiv, double salary, double CTCredit, double DivAll)
        {
            double d1 = rincome * (spDiv / 100) * (1 / (1 - CTCredit)) - DivAll;
            double d2 = (rincome * (spDiv / 100) - salary) * (1 / (1 - CTCredit)) - DivAll;

            double dividend = (d1 < d2 ? d1 : d2);
            if (dividend < 0)
                dividend = 0;

            return dividend;
        }

        /// <summary>
        /// Salary route pays the whole RIncome. The dividend route fills ITPA above other income.
        /// The adjusted route starts from salaryPer percent. Any other route value gives 0.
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
            }

            return 0;
        }

        public double CarBenefitInKind(bool inco, double carBIK)
        {
            return inco ? carBIK : 0;
        }

        /// <summary>
        /// Tapered personal allowance returned as a negative number. Below alladd, the full itpa
        /// applies. Above it, the allowance falls by half the excess: itpa 10000, alladd 100000 and
        /// income 110000 give -5000, and income of 130000 or more gives 0.
        /// </summary>
        public double Allowance(double itpa, double alladd, double totalPersonalIncome)
        {
            double total;

            if (totalPersonalIncome < alladd)
                total = itpa;
            else
                if (itpa < (totalPersonalIncome - alladd) / 2)
                    total = 0;
                else
                    total = itpa - (totalPersonalIncome - alladd) / 2;

            // Forces the sign negative so TaxableIncome can add the allowance.
            total = 0 - Math.Abs(total);

            return total;
        }

        /// <summary>
        /// Adds the negative allowance and floors the result at zero.
        /// </summary>
        public double TaxableIncome(double totalPersonalIncome, double allowance)
        {
            double taxableIncome = totalPersonalIncome + allowance;
            if (taxableIncome < 0)
                taxableIncome = 0;

            return taxableIncome;
        }

        public double TaxPayableForBusinessIncome(double totalTaxPayableAfterOtherIncome,
            double totalTaxPayableAfterRequiredIncome)
        {
            return totalTaxPayableAfterRequiredIncome - totalTaxPayableAfterOtherIncome;
        }

        /// <summary>
        /// All callers here pass taxedAt0 as 0, so this is taxable income capped at ITHighBand and
        /// floored at zero.
        /// </summary>
        public double TaxedAt20(double taxableIncome, double taxedAt0, double ITHighBand)
        {
            double taxedAt20;
            if ((taxableIncome - taxedAt0) < ITHighBand)
                taxedAt20 = taxableIncome - taxedAt0;
            else
                taxedAt20 = ITHighBand;

            if (taxedAt20 < 0)
                taxedAt20 = 0;

            return taxedAt20;
        }

        /// <summary>
        /// The slice between ITHighBand and ITAddBand. Because taxedAt20 is the lesser of the
        /// income and ITHighBand, the result is zero or positive whenever taxedAt0 is 0.
        /// </summary>
        public double TaxedAt40(double taxableIncome, double taxedAt0, double taxedAt20, double ITHighBand, double ITAddBand)
        {
            double taxedAt40;
            if (taxableIncome - taxedAt0 - taxedAt20 < (ITAddBand - ITHighBand))
                taxedAt40 = taxableIncome - taxedAt0 - taxedAt20;
            else
                taxedAt40 = ITAddBand - ITHighBand;

            return taxedAt40;
        }

        /// <summary>
        /// Everything above ITAddBand. With bands 30000 and 150000 and taxable income 160000, the
        /// split is 30000, 120000 and 10000.
        /// </summary>
        public double TaxedAt45(double taxableIncome, double ITAddBand)
        {
            double taxedAt45 = 0;

            if (taxableIncome > ITAddBand)
                taxedAt45 = taxableIncome - ITAddBand;

            if (taxedAt45 < 0)
                taxedAt45 = 0;

            return taxedAt45;
        }

        /// <summary>
        /// Math.Round without a mode rounds halves to even, unlike the away-from-zero rounding used
        /// for Result fields, so 2.5 becomes 2.
        /// </summary>
        public double TaxedAtTotal(double taxedAt, double rate)
        {
            return Math.Round(taxedAt * rate);
        }

        /// <summary>
        /// Dividend in the lowest dividend band. It is capped at taxable income not already in the
        /// 20 band, or, when that cap does not apply, at the band room left above taxedAt20. The
        /// result is floored at zero.
        /// </summary>
        public double DividendTaxedAt0(double grossDividend, double taxableIncome, double taxedAt20, double ITHighBand, double unusedBasicRateBandsBeforeDiv)
        {
            double dividendTaxedAt0 = grossDividend;

            if ((dividendTaxedAt0 > (taxableIncome - taxedAt20)))
                dividendTaxedAt0 = taxableIncome - taxedAt20;
            else if ((dividendTaxedAt0 > (ITHighBand - taxedAt20)))
                dividendTaxedAt0 = ITHighBand - taxedAt20;

            if (dividendTaxedAt0 < 0)
                dividendTaxedAt0 = 0;

            return dividendTaxedAt0;
        }
        /// <summary>
        /// Dividend above the unused basic band, capped at the unused higher band. When the
        /// dividend fits within the basic band, this gives zero.
        /// </summary>
        public double DividendTaxedAt325(double grossDividend, double unusedBasicRateBandsBeforeDiv, double unusedHigherRateBandsBeforeDiv)
        {
            double dividendTaxedAt325;

            if (unusedHigherRateBandsBeforeDiv < (grossDividend - unusedBasicRateBandsBeforeDiv))
                dividendTaxedAt325 = unusedHigherRateBandsBeforeDiv;
            else
                dividendTaxedAt325 = grossDividend - unusedBasicRateBandsBeforeDiv;

            if (dividendTaxedAt325 < 0)
                dividendTaxedAt325 = 0;

            return dividendTaxedAt325;
        }

        /// <summary>
        /// Only when total taxable income exceeds ITAddBand: the dividend left after the two lower
        /// dividend bands, floored at zero.
        /// </summary>
        public double DividendTaxedAt375(double grossDividend, double taxableIncome, double dividendTaxedAt0, double dividendTaxedAt325, double ITAddBand)
        {
            double dividendTaxedAt375 = 0;

            if (taxableIncome > ITAddBand)
            {
                dividendTaxedAt375 = grossDividend - dividendTaxedAt0 - dividendTaxedAt325;
                if (dividendTaxedAt375 < 0)
                    dividendTaxedAt375 = 0;
            }

            return dividendTaxedAt375;
        }

        /// <summary>
        /// Callers pass the negative allowance as Allowance, so this is ITHighBand less
        /// non-dividend taxable income, floored at zero.
        /// </summary>
        public double UnusedBasicRateBandsBeforeDiv(double salary, double carBenefit, double otherIncome, double ITHighBand,
            double Allowance, double divAll, double dividend)
        {
            double unusedBasicRateBandsBeforeDiv = 0;
            if (0 <= (ITHighBand - (salary + carBenefit + otherIncome + Allowance)))
                unusedBasicRateBandsBeforeDiv = (ITHighBand - (salary + carBenefit + otherIncome + Allowance));

            return unusedBasicRateBandsBeforeDiv;
        }

        /// <summary>
        /// Same as the basic-band helper, measured against ITAddBand.
        /// </summary>
        public double UnusedHigherRateBandsBeforeDiv(double salary, double carBenefit, double otherIncome, double ITAddBand,
            double Allowance, double divAll, double dividend)
        {
            double unusedHigherRateBandsBeforeDiv = 0;
            if (0 <= (ITAddBand - (salary + carBenefit + otherIncome + Allowance)))
                unusedHigherRateBandsBeforeDiv = (ITAddBand - (salary + carBenefit + otherIncome + Allowance));

            return unusedHigherRateBandsBeforeDiv;
        }

        /// <summary>
        /// The smaller of the dividend and DivAll, giving the part of one recipient's allowance
        /// actually used.
        /// </summary>
        private double UsedDividendAllowance(double grossDividend, double DivAll)
        {
            double usedDividendAllowance = 0;

            if (grossDividend < DivAll)
                usedDividendAllowance = grossDividend;
            else
                usedDividendAllowance = DivAll;

            return usedDividendAllowance;
        }
        /// <summary>
        /// Non-dividend income in the basic band. The band is reduced by DivAll unless total income
        /// exceeds ITHighBand plus ITPA, in which case the whole band is available. The result is
        /// floored at zero.
        /// </summary>
        public double TaxedAt20Gross(double grossDividend, double taxableIncome, double taxedAt0, double totalPersonalIncome,
            double ITHighBand, double ITPA, double DivAll)
        {
            double taxedAt20;
            double divAll = (totalPersonalIncome > (ITHighBand + ITPA)) ? 0 : DivAll;

            if ((taxableIncome - taxedAt0 - grossDividend) < (ITHighBand - divAll))
                taxedAt20 = (taxableIncome - taxedAt0 - grossDividend);
            else
                taxedAt20 = (ITHighBand - divAll);

            if (taxedAt20 < 0)
                taxedAt20 = 0;

            return taxedAt20;
        }

        /// <summary>
        /// Non-dividend income in the higher band, capped at the gap between ITAddBand and
        /// ITHighBand, and floored at zero.
        /// </summary>
        public double TaxedAt40Gross(double grossDividend, double taxableIncome, double taxedAt20, double ITHighBand, double ITAddBand)
        {
            double taxedAt40;
            if ((taxableIncome - taxedAt20 - grossDividend) < (ITAddBand - ITHighBand))
                taxedAt40 = (taxableIncome - taxedAt20 - grossDividend);
            else
                taxedAt40 = ITAddBand - ITHighBand;

            if (taxedAt40 < 0)
                taxedAt40 = 0;

            return taxedAt40;
        }

        /// <summary>
        /// Non-dividend income left after the two lower bands, counted only when taxable income is
        /// above ITAddBand.
        /// </summary>
        public double TaxedAt45Gross(double grossDividend, double taxableIncome, double taxedAt20, double taxedAt40, double ITAddBand)
        {
            double taxedAt45 = 0;

            if (taxableIncome > ITAddBand)
                taxedAt45 = taxableIncome - grossDividend - taxedAt20 - taxedAt40;

            if (taxedAt45 < 0)
                taxedAt45 = 0;

            return taxedAt45;
        }

        /// <summary>
        /// Charges the band rate less CTCredit. For example, 10000 at 0.325 with credit 0.1 gives
        /// 2250. Halves round to even.
        /// </summary>
        public double TaxedAtDividendTotal(double taxedAt, double CTCredit, double Rate)
        {
            return Math.Round(taxedAt * (Rate - CTCredit));
        }

        /// <summary>
        /// An empty argument list sums to zero.
        /// </summary>
        public double TotalTaxPayable(params double[] values)
        {
            return values.Sum();
        }

        /// <summary>
        /// Two-tier employee NIC on salary plus goodwillSalary, less existingIncomeClassINIC. With
        /// primary 8000, upper 40000, rates 0.12 and 0.02 and pay of 50000, this gives 3840 + 200 =
        /// 4040. The subtraction is not floored at zero.
        /// </summary>
        public double ClassIEmployeesNIC(double salary, HMRCYear options, double goodwillSalary = 0, double existingIncomeClassINIC = 0)
        {
            double classINIC = 0;
            if ((salary) + goodwillSalary > options.EESprimary)
            {
                if (salary + goodwillSalary <= options.EESupper)
                {
                    classINIC = ((salary + goodwillSalary - options.EESprimary) * options.EESrate);
                }
                else
                {
                    classINIC = (options.EESupper - options.EESprimary) * options.EESrate + (salary + goodwillSalary - options.EESupper) * options.EEShigher;
                }
            }

            classINIC -= existingIncomeClassINIC;
            return classINIC;
        }

        /// <summary>
        /// Single-rate employer NIC above ERSlower, rounded away from zero before
        /// existingIncomeClassINIC is subtracted.
        /// </summary>
        public double ClassIEmployersNIC(double rincome, HMRCYear options, double goodwillSalary = 0, double existingIncomeClassINIC = 0)
        {
            double employersNIC = 0;

            if (rincome + goodwillSalary > options.ERSlower)
                employersNIC = Math.Round((rincome + goodwillSalary - options.ERSlower) * options.ERSrate, MidpointRounding.AwayFromZero);

            employersNIC -= existingIncomeClassINIC;
            return employersNIC;
        }

        /// <summary>
        /// Not rounded. The existing amount is subtracted only when pay exceeds ERSlower, so pay at
        /// or below the threshold always returns zero.
        /// </summary>
        public double ClassIAEmployersNIC(double salary, bool inco, double carBIK, HMRCYear options, double existingClassIEmployersNIC = 0)
        {
            double employersNIC = 0;
            // Employer NIC is charged on salary, plus the car benefit when Inco is set.
            double annualTotal = salary + CarBenefitInKind(inco, carBIK);
            if (annualTotal > options.ERSlower)
            {
                employersNIC = ((annualTotal - options.ERSlower) * options.ERSrate) - existingClassIEmployersNIC;
            }

            return employersNIC;

        }

        /// <summary>
        /// Flat annual charge once profit share plus fixed allocation exceeds Cexception, otherwise
        /// zero.
        /// </summary>
        public double ClassIINIC(double shareOfPartnershipProfits, double fixedAllocationOfProfits, HMRCYear options)
        {
            return (shareOfPartnershipProfits + fixedAllocationOfProfits > options.Cexception) ? (options.Cweekly * 52) : 0;
        }

        /// <summary>
        /// Crate between CFLower and CFUpper, and Chigher above. With bands 8000 and 40000, rates
        /// 0.09 and 0.02 and profit 50000, this gives 2880 + 200 = 3080.
        /// </summary>
        public double ClassIVNIC(double shareOfPartnershipProfits, double fixedAllocationOfProfits, HMRCYear options)
        {
            double classIV = 0;

            double totalClassIV = shareOfPartnershipProfits + fixedAllocationOfProfits;
            if (totalClassIV > options.CFLower)
            {
                if (totalClassIV <= options.CFUpper)
                {
                    classIV = (totalClassIV - (options.CFLower)) * options.Crate;
                }
                else
                {
                    classIV = (totalClassIV - (options.CFUpper)) * options.Chigher + (options.CFUpper - options.CFLower) * options.Crate;
                }
            }

            return classIV;
        }

        /// <summary>
        /// Complement of VehicleRunningCostsInCompany, so for each partner exactly one of the two
        /// is non-zero.
        /// </summary>
        public double BusinessMileagePaymentsMadeByCompany(bool inco, double pCar)
        {
            return !inco ? pCar : 0;
        }

        public double VehicleRunningCostsInCompany(bool inco, double runCost)
        {
            return inco ? runCost : 0;
        }

        #endregion Helper functions

        #region Private helper calculations

        /// <summary>
        /// Number of partners that own a share of the business
        /// </summary>
        /// <param name="partners"></param>
        /// <returns></returns>
        public int NumberOfBusinessOwners(IEnumerable<InternalPartner> partners)
        {
            // Empty input returns 0. A ProfitPer of zero or less does not count.
            return partners.Count(partner => partner.ProfitPer > 0);
        }

        /// <summary>
        /// Net profit not covered by sum of fixed income earned by all partners
        /// </summary>
        /// <param name="netProfit"></param>
        /// <param name="partners"></param>
        /// <returns></returns>
        private double ProfitsNotCoveredByFixedIncome(double netProfit, IEnumerable<InternalPartner> partners)
        {
            double profitsNotCoveredByFixedIncome = netProfit;
            foreach (InternalPartner partner in partners)
                profitsNotCoveredByFixedIncome -= partner.FProfit;

            // Fixed allocations larger than net profit leave nothing to split, rather than a
            // negative share.
            if (profitsNotCoveredByFixedIncome < 0)
                profitsNotCoveredByFixedIncome = 0;

            return profitsNotCoveredByFixedIncome;
        }

        /// <summary>
        /// Not floored, so a cost of sales above turnover gives a negative gross profit.
        /// </summary>
        private double GrossProfit(double turn, double cos)
        {
            return turn - cos;
        }

        /// <summary>
        /// Starts from gross profit and adds each expense, which callers pass already negative.
        /// </summary>
        private double TaxableProfit(double grossProfit, params double[] expenses)
        {
            return expenses.Aggregate(grossProfit, (current, expense) => current + expense);
        }

        /// <summary>
        /// Negative so RetainedProfit can add it.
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
        /// Each partner's income is their ProfitPer percent of AllProfit, plus FProfit and OIncome.
        /// AllProfit 60000 at 50 gives 30000 before those are added. The tax on OIncome alone is
        /// then subtracted, leaving only the tax caused by the business.
        /// </summary>
        private double STIncomeTax(IEnumerable<InternalPartner> partners, double AllProfit, HMRCYear options)
        {
            double totalTaxPayableAfterRequiredIncome = 0;

            var partnersArray = partners.ToArray();
            foreach (InternalPartner partner in partnersArray)
            {
                double profitShare = AllProfit * (partner.ProfitPer / 100f);
                double fixedAllocation = partner.FProfit;
                double otherIncome = partner.OIncome;
                double totalPersonalIncome = profitShare + fixedAllocation + otherIncome;
                double allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);

                totalTaxPayableAfterRequiredIncome += TotalTaxWithoutDividend(totalPersonalIncome, allowance, options);
            }

            return TaxPayableForBusinessIncome(OtherIncomeIncomeTax(partnersArray, options),
                totalTaxPayableAfterRequiredIncome);
        }

        /// <summary>
        /// Summed per partner, so each partner's own share and fixed allocation is tested against
        /// the threshold separately.
        /// </summary>
        private double STClassIINIC(IEnumerable<InternalPartner> partners, double AllProfit, HMRCYear options)
        {
            double classII = 0;
            foreach (InternalPartner partner in partners)
            {
                double profitShare = AllProfit * (partner.ProfitPer / 100f);
                double fixedAllocation = partner.FProfit;
                classII += ClassIINIC(profitShare, fixedAllocation, options);
            }

            return classII;
        }

        /// <summary>
        /// Per-partner Class IV on the same share-plus-fixed figure used for Class II.
        /// </summary>
        private double STClassIVNIC(IEnumerable<InternalPartner> partners, double AllProfit, HMRCYear options)
        {
            double classIV = 0;
            foreach (InternalPartner partner in partners)
            {
                double profitShare = AllProfit * (partner.ProfitPer / 100f);
                double fixedAllocation = partner.FProfit;
                classIV += ClassIVNIC(profitShare, fixedAllocation, options);
            }

            return classIV;
        }

        private double TotalTaxAndNIC(params double[] taxes)
        {
            return taxes.Sum();
        }

        /// <summary>
        /// A negative income is flipped positive before the expenses are subtracted, because
        /// remuneration arrives negated.
        /// </summary>
        private double NetInPocket(double income, params double[] expenses)
        {
            if (income < 0)
                income *= -1;

            return income - expenses.Sum();
        }

        private double Totals(double netInPocket, double leftInCompany)
        {
            return netInPocket + leftInCompany;
        }

        /// <summary>
        /// Adds CarBik as a mileage amount for partners without Inco, and subtracts RunCost for
        /// partners with Inco. Callers then subtract project.Ohds.
        /// </summary>
        private double Overheads(IEnumerable<InternalPartner> partners)
        {
            double overheads = 0;
            foreach (InternalPartner partner in partners)
            {
                double businessMileagePaymentsMadeByCompany = BusinessMileagePaymentsMadeByCompany(partner.Inco,
                    partner.CarBik);
                double vehicleRunningCostsInCompany = VehicleRunningCostsInCompany(partner.Inco,
                    partner.RunCost);
                overheads += businessMileagePaymentsMadeByCompany - vehicleRunningCostsInCompany;
            }

            return overheads;
        }

        /// <summary>
        /// Negated so it works as an expense in TaxableProfit.
        /// </summary>
        private double DirectorsRenumeration(Route route, IEnumerable<InternalPartner> partners, double salaryPer,
            double ITPA)
        {
            double directorsRemuneration = 0;
            foreach (InternalPartner partner in partners)
            {
                double salary = GetSalary(route, partner, salaryPer, ITPA);

                directorsRemuneration += salary;
            }

            return directorsRemuneration * -1;
        }

        private double EmployersNIC(Route route, IEnumerable<InternalPartner> partners, double salaryPer,
            HMRCYear options)
        {
            return ClassIAEmployersNICTotal(route, partners, salaryPer, options) * -1;
        }

        /// <summary>
        /// Up to CTProfitSmall, profit is charged at CTSmall. Above CTProfitBig, it is charged at
        /// CTFull. In between, CTFull less marginal relief. With Small 300000, Big 1500000, CTFull
        /// 0.21 and CTMargFrac 0.0075, a profit of 500000 gives 105000 - 7500 = 97500.
        /// </summary>
        private double CorporationTax(double taxableProfit, HMRCYear options)
        {
            double corporationTax; // marginal relief
            if (taxableProfit > options.CTProfitBig)
                corporationTax = taxableProfit * options.CTFull;
            else if (taxableProfit > options.CTProfitSmall)
                corporationTax = taxableProfit * options.CTFull - (options.CTProfitBig - taxableProfit) * options.CTMargFrac;
            else
                corporationTax = taxableProfit * options.CTSmall;

            return corporationTax;
        }

        /// <summary>
        /// Salary plus car benefit plus other income is taxed without dividends, and the tax on
        /// OIncome alone is then removed.
        /// </summary>
        private double SRIncomeTax(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double totalTaxPayableAfterRequiredIncome = 0;
            var partnersArray = partners.ToArray();

            foreach (InternalPartner partner in partnersArray)
            {
                double salary = GetSalary(Route.Salary, partner, salaryPer, options.ITPA);
                double carBenefit = CarBenefitInKind(partner.Inco, partner.CarBik);
                double otherIncome = partner.OIncome;
                double totalPersonalIncome = salary + carBenefit + otherIncome;
                double allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);
                totalTaxPayableAfterRequiredIncome += TotalTaxWithoutDividend(totalPersonalIncome, allowance, options);
            }

            return TaxPayableForBusinessIncome(OtherIncomeIncomeTax(partnersArray, options),
                totalTaxPayableAfterRequiredIncome);
        }

        /// <summary>
        /// Employee NIC per partner on that route's salary, with no goodwill and no existing NIC.
        /// </summary>
        private double ClassIEmployeesNICTotal(Route route, IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double classIEmployeesNIC = 0;
            foreach (InternalPartner partner in partners)
            {
                double salary = GetSalary(route, partner, salaryPer, options.ITPA);
                classIEmployeesNIC += ClassIEmployeesNIC(salary, options);
            }

            return classIEmployeesNIC;
        }

        /// <summary>
        /// Employer NIC per partner on salary plus car benefit for Inco partners, returned
        /// positive.
        /// </summary>
        private double ClassIAEmployersNICTotal(Route route, IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double classIEmployersNIC = 0;
            foreach (InternalPartner partner in partners)
            {
                double salary = GetSalary(route, partner, salaryPer, options.ITPA);
                bool inco = partner.Inco;
                double carBIK = partner.CarBik;
                classIEmployersNIC += ClassIAEmployersNIC(salary, inco, carBIK, options);
            }

            return classIEmployersNIC;
        }

        private double LeftInCompany(double retainedProfit, double corporationTax)
        {
            return retainedProfit - corporationTax;
        }

        /// <summary>
        /// Positive when the current route's total is below the default route's.
        /// </summary>
        private double PotentialTaxSaving(double STTotalTaxAndNIC, double CurrentRouteTotalTaxAndNIC)
        {
            return STTotalTaxAndNIC - CurrentRouteTotalTaxAndNIC;
        }

        /// <summary>
        /// Totals dividends and used allowances for partners and their spouses on the given route.
        /// It returns them negated for use as a deduction.
        /// </summary>
        private double Dividends(Route route, IEnumerable<InternalPartner> partners, double salaryPer, double ITPA,
            double CTCredit, double DivAll)
        {
            double grossDividend = 0;
            double usedDividendAllowance = 0;
            double spouseGrossDividend = 0;
            double spouseUsedDividendAllowance = 0;

            foreach (InternalPartner partner in partners)
            {
                double salary = GetSalary(route, partner, salaryPer, ITPA);
                double partnerDividend = GrossDividend(partner.RIncome, partner.SpDiv, salary, CTCredit, DivAll);
                grossDividend += partnerDividend;
                // The cap applies to this partner's own dividend, not the running total.
                usedDividendAllowance += UsedDividendAllowance(partnerDividend, DivAll);

                double spouseDividend;
                // On the salary route, the spouse's dividend is reduced by the partner's salary.
                // The other routes pass zero.
                if (route == Route.Salary)
                    spouseDividend = GrossDividendSpouse(partner.RIncome, partner.SpDiv, salary, CTCredit, DivAll);
                else
                    spouseDividend = GrossDividendSpouse(partner.RIncome, partner.SpDiv, 0, CTCredit, DivAll);
                spouseGrossDividend += spouseDividend;
                // The spouse side is capped on each spouse's own dividend in the same way.
                spouseUsedDividendAllowance += UsedDividendAllowance(spouseDividend, DivAll);
            }

            // Sign convention: the result is negative so it can be added as a deduction. Each
            // gross figure is scaled back by (1 - CTCredit), so with CTCredit 0.1 a gross 10000
            // becomes 9000 of cash. The allowance totals are added on top. The allowance counters
            // are fed the per-partner and per-spouse amounts.
            return (((spouseGrossDividend * ((1 - CTCredit) / 1)) + usedDividendAllowance) + (grossDividend * ((1 - CTCredit) / 1) + spouseUsedDividendAllowance)) * -1;
        }

        /// <summary>
        /// Per partner, this adds the tax with dividends for the partner and separately for the
        /// spouse. It then subtracts the tax both would owe on their other income alone, so only
        /// the extra tax remains.
        /// </summary>
        private double DRIncomeTax(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double taxDue = 0;
            var partnersArray = partners.ToArray();

            foreach (InternalPartner partner in partnersArray)
            {
                //For partner
                double salary = GetSalary(Route.Dividend, partner, salaryPer, options.ITPA);
                double carBenefit = CarBenefitInKind(partner.Inco, partner.CarBik);
                double otherIncome = partner.OIncome;
                double grossDividend = GrossDividend(partner.RIncome, partner.SpDiv, salary, options.CTCredit, options.DivAll);
                double totalPersonalIncome = salary + carBenefit + otherIncome + grossDividend;
                double allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);
                taxDue += TotalTaxWithDividend(salary, carBenefit, grossDividend, otherIncome, totalPersonalIncome,
                    allowance, allowance, options);

                //For spouse
                otherIncome = partner.SpIncome;
                double spouseGrossDividend = GrossDividendSpouse(partner.RIncome, partner.SpDiv, 0, options.CTCredit, options.DivAll);
                double totalPersonalIncomeForSpouse = spouseGrossDividend + otherIncome;
                double spouseAllowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncomeForSpouse);
                taxDue += TotalTaxWithDividend(0, 0, spouseGrossDividend, otherIncome, totalPersonalIncomeForSpouse, spouseAllowance, spouseAllowance, options);
            }

            taxDue -= OtherIncomeIncomeTax(partnersArray, options) + SpouseOtherIncomeIncomeTax(partnersArray, options);
            return taxDue;
        }

        /// <summary>
        /// Partner tax with dividends, less tax on OIncome alone, plus the spouse's extra dividend
        /// tax. That spouse figure is already net of tax on SpIncome, so it is added rather than
        /// subtracted.
        /// </summary>
        private double AdjustedIncomeTax(IEnumerable<InternalPartner> partners, double salaryPer, HMRCYear options)
        {
            double taxPayable = 0;
            var partnersArray = partners.ToArray();

            foreach (InternalPartner partner in partnersArray)
            {
                double salary = GetSalary(Route.Adjusted, partner, salaryPer, options.ITPA);
                double carBenefit = CarBenefitInKind(partner.Inco, partner.CarBik);
                double otherIncome = partner.OIncome;
                double grossDividend = GrossDividend(partner.RIncome, partner.SpDiv, salary, options.CTCredit, options.DivAll);
                double totalPersonalIncome = salary + carBenefit + otherIncome + grossDividend;
                double allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);
                taxPayable += TotalTaxWithDividend(salary, carBenefit, grossDividend, otherIncome, totalPersonalIncome,
                    allowance, allowance, options);
            }

            double otherIncomeIncomeTax = OtherIncomeIncomeTax(partnersArray, options);
            double adjustedSpouseIncomeTax = AdjustedSpouseIncomeTax(partnersArray, options);
            taxPayable = taxPayable - otherIncomeIncomeTax + adjustedSpouseIncomeTax;
            return taxPayable;
        }

        /// <summary>
        /// Employee NIC added by each owner's goodwill share. Both calls are rounded away from
        /// zero, so the difference is between rounded figures.
        /// </summary>
        private double GW_EENIC(IEnumerable<InternalPartner> partners, double GWill, HMRCYear options)
        {
            double nic = 0;
            var partnersArray = partners.ToArray();
            int partnerCount = NumberOfBusinessOwners(partnersArray);

            foreach (var partner in partnersArray)
            {
                double taxableGainOnGoodwillTransferred = TaxableGainOnGoodwillTransferred(partner, partnerCount, GWill);
                double classINIC1 = Math.Round(ClassIEmployeesNIC(partner.RIncome, options, 0, 0), MidpointRounding.AwayFromZero);
                double classINIC2 = Math.Round(ClassIEmployeesNIC(partner.RIncome, options, taxableGainOnGoodwillTransferred, classINIC1), MidpointRounding.AwayFromZero);

                nic += classINIC2;
            }

            return nic;
        }

        /// <summary>
        /// Tax each partner already pays on OIncome, RIncome and any car benefit. It is used as the
        /// baseline the goodwill comparisons subtract.
        /// </summary>
        private double TaxOnExistingIncome(IEnumerable<InternalPartner> partners, HMRCYear options)
        {
            double taxPayable = 0;
            foreach (var partner in partners)
            {
                double carBenefitInKind = CarBenefitInKind(partner.Inco, partner.CarBik);
                double otherIncome = partner.OIncome + partner.RIncome;
                double totalPersonalIncome = carBenefitInKind + otherIncome;
                double allowance = Allowance(options.ITPA, options.AllAdd, totalPersonalIncome);

                taxPayable += TotalTaxWithoutDividend(totalPersonalIncome, allowance, options);
            }

            return taxPayable;
        }

        /// <summary>
        /// Baseline tax on each spouse's SpIncome alone.
        /// </summary>
        private double SpouseOtherIncomeIncomeTax(IEnumerable<InternalPartner> partners, HMRCYear options)
        {
            double taxPayable = 0;

            foreach (InternalPartner partner in partners)
            {
                double otherIncome = partner.SpIncome;
                double allowance = Allowance(options.ITPA, options.AllAdd, otherIncome);
                taxPayable += TotalTaxWithoutDividend(otherIncome, allowance, options);
            }

            return taxPayable;
        }

        /// <summary>
        /// Only owners get a salary, and only when other income leaves room below ITPA. ITPA 10000,
        /// other income 3000 and required income 30000 give 7000.
        /// </summary>
        private double DividendSalary(double profitPer, double otherIncome, double requiredIncome, double ITPA)
        {
            double salary = 0;
            if (profitPer > 0)
            {
                if (otherIncome < ITPA)
                    salary = Math.Min(ITPA, Math.Min(requiredIncome, ITPA - otherIncome));
            }

            return salary;
        }

        /// <summary>
        /// Starts at salaryPer percent of rincome, with halves rounded to even. Owners are then
        /// topped up to fill ITPA after other income. rincome 30000 at 10 gives 3000; with other
        /// income 2000 and ITPA 10000, 5000 is added, giving 8000.
        /// </summary>
        private double AdjustedSalary(double rincome, double salaryPer, double profitPer, double otherIncome,
            double requiredIncome, double ITPA)
        {
            var salary = Math.Round(rincome * (salaryPer / 100));
            if (profitPer > 0)
            {
                if (salary + otherIncome < ITPA)
                {
                    salary += Math.Min(ITPA, Math.Min(requiredIncome, ITPA - otherIncome - salary));
                }
            }

            return salary;
        }

        /// <summary>
        /// Tax on OIncome alone for every partner, used as the baseline removed from route income
        /// tax.
        /// </summary>
        private double OtherIncomeIncomeTax(IEnumerable<InternalPartner> partners, HMRCYear options)
        {
            double taxPayable = 0;

            foreach (InternalPartner partner in partners)
            {
                double otherIncome = partner.OIncome;
                double allowance = Allowance(options.ITPA, options.AllAdd, otherIncome);
                taxPayable += TotalTaxWithoutDividend(otherIncome, allowance, options);
            }

            return taxPayable;
        }

        /// <summary>
        /// Applies ITBasic, ITHigher and ITAdd to the three slices of taxable income. Each slice is
        /// rounded before summing.
        /// </summary>
        private double TotalTaxWithoutDividend(double totalPersonalIncome, double allowance, HMRCYear options)
        {
            double taxableIncome = TaxableIncome(totalPersonalIncome, allowance);
            double taxedAt20 = TaxedAt20(taxableIncome, 0, options.ITHighBand);
            double BR = TaxedAtTotal(taxedAt20, options.ITBasic);
            double HR = TaxedAtTotal(TaxedAt40(taxableIncome, 0, taxedAt20, options.ITHighBand, options.ITAddBand),
                options.ITHigher);
            double AR = TaxedAtTotal(TaxedAt45(taxableIncome, options.ITAddBand), options.ITAdd);

            double value = ((BR - 0) + (HR - 0) + (AR - 0));
            return value;
        }

        /// <summary>
        /// Non-dividend income is taxed in the bands left after the dividend is removed, then the
        /// dividend-band tax from TotalTaxDividend is added. The ITPA parameter goes into
        /// TotalTaxDividend, where callers supply the negative allowance.
        /// </summary>
        private double TotalTaxWithDividend(double salary, double carBenefit, double grossDividend, double otherIncome,
            double totalPersonalIncome, double allowance, double ITPA, HMRCYear options)
        {
            double taxableIncome = TaxableIncome(totalPersonalIncome, allowance);
            double taxedAt20 = TaxedAt20Gross(grossDividend, taxableIncome, 0, totalPersonalIncome,
                options.ITHighBand, options.ITPA, options.DivAll);
            double BR = TaxedAtTotal(taxedAt20, options.ITBasic);
            double taxedAt40 = TaxedAt40Gross(grossDividend, taxableIncome, taxedAt20, options.ITHighBand, options.ITAddBand);
            double HR = TaxedAtTotal(taxedAt40, options.ITHigher);
            double AR = TaxedAtTotal(TaxedAt45Gross(grossDividend, taxableIncome, taxedAt20, taxedAt40,
                options.ITAddBand), options.ITAdd);

            var totalTaxWithDividend = TotalTaxDividend(salary, carBenefit, grossDividend, otherIncome, taxableIncome, taxedAt20, ITPA, options);

            double value = (BR - 0) + (HR - 0) + (AR - 0) + totalTaxWithDividend;
            return value;
        }

        /// <summary>
        /// Returns just the dividend-band part of TotalTaxWithDividend, leaving out the tax on
        /// non-dividend income.
        /// </summary>
        private double GetDividendTax(double salary, double carBenefit, double grossDividend, double otherIncome,
            double totalPersonalIncome, double allowance, double ITPA, HMRCYear options)
        {
            double taxableIncome = TaxableIncome(totalPersonalIncome, allowance);
            double taxedAt20 = TaxedAt20Gross(grossDividend, taxableIncome, 0, totalPersonalIncome,
                options.ITHighBand, options.ITPA, options.DivAll);
            double totalTaxWithDividend = TotalTaxDividend(salary, carBenefit, grossDividend, otherIncome, taxableIncome, taxedAt20, ITPA, options);
            return totalTaxWithDividend;
        }

        /// <summary>
        /// The lowest dividend band is charged at BRDivs with no credit. The two upper bands are
        /// charged at their rate less CTCredit. Each is rounded separately.
        /// </summary>
        private double TotalTaxDividend(double salary, double carBenefit, double grossDividend, double otherIncome,
            double taxableIncome, double taxedAt20, double ITPA, HMRCYear options)
        {
            double unusedBasicRateBandsBeforeDiv = UnusedBasicRateBandsBeforeDiv(salary, carBenefit, otherIncome, options.ITHighBand, ITPA, options.DivAll, grossDividend);
            double unusedHigherRateBandsBeforeDiv =
                UnusedHigherRateBandsBeforeDiv(salary, carBenefit, otherIncome, options.ITAddBand, ITPA, options.DivAll, grossDividend);

            double dividendTaxedAt0 = DividendTaxedAt0(grossDividend, taxableIncome, taxedAt20, options.ITHighBand,
                unusedBasicRateBandsBeforeDiv);
            double BR = TaxedAtTotal(dividendTaxedAt0, options.BRDivs);

            double dividendTaxedAt325 = DividendTaxedAt325(grossDividend, unusedBasicRateBandsBeforeDiv, unusedHigherRateBandsBeforeDiv);
            double HR = TaxedAtDividendTotal(dividendTaxedAt325, options.CTCredit, options.CTDivs);

            double dividendTaxedAt375 = DividendTaxedAt375(grossDividend, taxableIncome, dividendTaxedAt0, dividendTaxedAt325, options.ITAddBand);
            double AR = TaxedAtDividendTotal(dividendTaxedAt375, options.CTCredit, options.ARDivs);

            return (BR - 0) + (HR - 0) + (AR - 0);
        }

        #endregion Private helper calculations
    }
}
