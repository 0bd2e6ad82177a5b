/*
 * Works out a fund-based distribution: the part of ADirect left once a company fee is taken out,
 * the fee itself, per-director personal fees and the extra income tax. CalNetAmountRecieved
 * combines these into a net figure. AvailableForDistribution6 finds the amount whose fee, at rate
 * AlchemyCo plus AlchemyCoFin when finance is included, brings it back up to ADirect, with the fee
 * floored at MinAlchemyCon times that rate. EOFFTP6 prices the fee on that amount, AFD6 takes the
 * fee off ADirect in net mode, and TPPF6 and EIT6 split AFD6 over directors by shareholding.
 * Nothing is cached, so each member recomputes from Page on every call.
 */
namespace App.RP.Common.RemunerationCalculations.RPEngine3.CustomSolutionCal
{
    using System;
    using RP.Common.Externals;
    using RP.Common.Pages;
    using RP.Common.RemunerationCalculations.RPEngine3.YourSolutions;


    /// <summary>
    /// Contains methods calculating the hedge fund based changes for custom solution model based on user specified values.
    /// </summary>
    internal class CustomHedgeFundSolutionFormulas : BaseCustomSolutionFomulas
    {
        public CustomHedgeFundSolutionFormulas()
        {
        }

        internal double CalAvailableForDistribution()
        {
            return this.AvailableForDistribution6;
        }
        internal double CalThirdPartyPersonalFees()
        {
            return this.TPPF6();
        }

        public double CalLessThirdPartyFees()
        {
            return this.EOFFTP6();
        }

        /// <summary>
        /// Gives the same figure as CalAvailableForDistribution, since both read
        /// AvailableForDistribution6.
        /// </summary>
        internal double CalLessHedgeFundTrade()
        {
            return this.AvailableForDistribution6;
        }
        internal double CalAdditionalPersonalTax()
        {
            return this.EIT6();
        }

        internal double CalNetAmountRecieved()
        {
            // Net is the fund amount less the directors' extra income tax and personal fees,
            // rounded half away from zero.
            var res = CalLessHedgeFundTrade() - CalAdditionalPersonalTax() - CalThirdPartyPersonalFees();
            return Math.Round(res, MidpointRounding.AwayFromZero);
        }
        #region Private Methods

        /// <summary>
        /// Personal fee per director is AlchemyInd times that director's share, with a floor of
        /// MinAlchemyCon; each director therefore pays at least MinAlchemyCon * AlchemyInd.
        /// </summary>
        internal double TPPF6()
        {
            // AFD6 is recomputed on each call, here once for the check and once per director; the
            // result stays the same as long as Page does not change.
            if (this.AFD6() > 0)
            {
                double togethersum = 0;
                
                foreach (Director director in Page.DataEntry.Directors)
                {
                    // The share is rounded to whole pounds before it is compared with the floor.
                    int valueC = (int) Math.Round(this.AFD6()*director.GetPercentageOfShares(), 0);
                    // Example: AFD6 20,000 and a 0.3 share give 6,000, so the fee is AlchemyInd *
                    // 6,000 when MinAlchemyCon is below 6,000. A value equal to the floor takes
                    // the else branch, which gives the same fee.
                    if (valueC > Page.MinAlchemyCon)
                    {
                        togethersum += Page.AlchemyInd*valueC;
                    }
                    else
                        togethersum += Page.MinAlchemyCon*Page.AlchemyInd;
                }
                return togethersum;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets the available amount for distribution
        /// </summary>
        internal int AFD6()
        {
            // The cast truncates ADirect toward zero, so 1,000.9 becomes 1,000.
            // AvailableForDistribution6 instead rounds ADirect with Convert.ToInt32.
            int avlDist = (int)(Page.ADirect);
            if (!Page.DataEntry.GrossDistribution)
            {
                // In net mode the fee from EOFFTP6 is taken off ADirect. A result of zero or less
                // makes TPPF6 return 0.
                return avlDist - EOFFTP6();
        }
            else
            {
                return avlDist;
            }
        }

        internal int EOFFTP6()
        {
            // Fees are charged on the fund amount once it is above MinAlchemyCon; at or below that
            // amount a net distribution returns the minimum fee already deducted from it.
            if (this.AvailableForDistribution6 > Page.MinAlchemyCon)
            {
                if (Page.DataEntry.AchemyDirectIncludeFinance)
                {
                    if (this.AvailableForDistribution6 > Page.MinAlchemyCon)
                    {
                        // Since both sides share the same positive rate, this amounts to comparing
                        // the fund amount with MinAlchemyCon.
                        if (
                            AvailableForDistribution6*
                            (Page.AlchemyCo + Page.AlchemyCoFin) >
                            (Page.AlchemyCo + Page.AlchemyCoFin)*
                            Page.MinAlchemyCon)
                        {
                            // The fee is the fund amount times the combined rate, rounded to whole
                            // pounds with halves going to even.
                            return (int) Math.Round(AvailableForDistribution6*(Page.AlchemyCo + Page.AlchemyCoFin), 0);
                        }
                        else
                        {
                            return (int) Math.Round((Page.AlchemyCo + Page.AlchemyCoFin)*Page.MinAlchemyCon, 0);
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    if (this.AvailableForDistribution6 > Page.MinAlchemyCon)
                    {
                        // Without finance only AlchemyCo is charged, with the same floor.
                        if (AvailableForDistribution6*Page.AlchemyCo > Page.AlchemyCo*Page.MinAlchemyCon)
                        {
                            return (int) Math.Round(AvailableForDistribution6*Page.AlchemyCo, 0);
                        }
                        else
                        {
                            return (int) Math.Round(Page.AlchemyCo*Page.MinAlchemyCon, 0);
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            else
            {
                // The minimum fee applies only in net mode and only when ADirect rounds to a
                // non-zero whole number; otherwise the fee is 0.
                if (!Page.DataEntry.GrossDistribution && Convert.ToInt32(Page.ADirect) != 0)
                {
                    return (int) Math.Round((Page.DataEntry.AchemyDirectIncludeFinance
                        ? Page.AlchemyCo + Page.AlchemyCoFin
                        : Page.AlchemyCo)*Page.MinAlchemyCon, 0);
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the available amount for Distribution
        /// </summary>
        private double AvailableForDistribution6
        {
            get
            {
                double adirResult = (Page.ADirect);
                // Convert.ToInt32 rounds, so an ADirect below 0.5 counts as zero.
                if (Convert.ToInt32(adirResult) == 0)
                {
                    return 0;
                }
                else
                {
                    if (Page.DataEntry.GrossDistribution)
                    {
                        return adirResult;
                    }
                    else
                    {
                        double adir2Result;
                        if (Page.DataEntry.AchemyDirectIncludeFinance)
                        {
                            // With combined rate r, a fund amount F whose fee r * F brings it up
                            // to ADirect has a fee of r / (1 + r) * ADirect. For example, r 0.02
                            // and ADirect 10,200 give a fee of 200 and an F of 10,000. The fee is
                            // floored at MinAlchemyCon * r.
                            if (
                                (Page.AlchemyCo + Page.AlchemyCoFin)/
                                (1 + Page.AlchemyCo + Page.AlchemyCoFin)*
                                Convert.ToInt32(adirResult) >
                                Page.MinAlchemyCon*(Page.AlchemyCo + Page.AlchemyCoFin))
                            {
                                adir2Result = (Page.AlchemyCo + Page.AlchemyCoFin)/
                                              (1 + Page.AlchemyCo + Page.AlchemyCoFin)*
                                              Convert.ToInt32(adirResult);
                            }
                            else
                            {
                                adir2Result = Page.MinAlchemyCon*(Page.AlchemyCo + Page.AlchemyCoFin);
                            }
                        }
                        else
                        {
                            // Same split with AlchemyCo alone. This branch uses ADirect unrounded,
                            // while the finance branch rounds it first with Convert.ToInt32.
                            if (Page.AlchemyCo/(1 + Page.AlchemyCo)*adirResult >
                                Page.MinAlchemyCon*Page.AlchemyCo)
                            {
                                adir2Result = Page.AlchemyCo/(1 + Page.AlchemyCo)*adirResult;
                            }
                            else
                            {
                                adir2Result = Page.MinAlchemyCon*Page.AlchemyCo;
                            }
                        }
                        // The fund amount is ADirect less the fee, rounded to a whole number with
                        // halves going to even. It goes negative when the floored fee is larger
                        // than ADirect.
                        return (int) Math.Round(adirResult - adir2Result, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Details about additional Employees - Income Tax
        /// </summary>
        internal double EIT6()
        {
            // The extra tax per director is the tax on salary, other income and the fund slice,
            // less the tax without the slice. AFD6 is recomputed for each director.
            double eit6Result = 0;
            foreach (Director director in Page.DataEntry.Directors)
            {
                // Only PerContractVal of each director's fund share is treated as taxable income.
                eit6Result +=
                    CalculationOfIncomeTax(
                        director.SalaryAlreadyPaid + director.OtherTaxableIncome +
                        this.AFD6()*director.GetPercentageOfShares()*Page.PerContractVal, 2) -
                    CalculationOfIncomeTax(
                        director.SalaryAlreadyPaid + director.OtherTaxableIncome,2);

            }
            return eit6Result;
        }
        #endregion
        }
}
