/*
 * Computes the bonus leg of a custom solution from Page.Bonus and the directors in Page.DataEntry:
 * the gross bonus paid, the extra employee income tax, the extra employer and employee
 * contributions, and the net amount left. Every figure loops over the directors and splits the
 * bonus by GetPercentageOfShares. When GrossDistribution is set, the share is the bonus itself;
 * otherwise it is reduced so that the bonus plus the ERSrate charge above ERSlower fits inside the
 * share. NAR2 combines GrossBonusTotal, EEN2 and EIT2, and EIT2 calls LB2 for each director, so
 * all results depend on the Page set through UpdatePage.
 */
namespace App.RP.Common.RemunerationCalculations.RPEngine3.CustomSolutionCal
{
    using System;
    using RP.Common.Externals;
    using RP.Common.Pages;

    /// <summary>
    /// Class contains Bonus based formulas for YourSolutions
    /// </summary>
    internal class CustomBonusSolutionFormulas : BaseCustomSolutionFomulas
    {
        public CustomBonusSolutionFormulas()
        {
        }

        #region Public Methods
        
        /// <summary>
        /// Keeps the base solution but replaces LessBonus with the rounded all-director total from
        /// LB2 and LessEmployersNIC with the whole-number total from LEN2.
        /// </summary>
        public override Solution CalculateSolution()
        {
            Solution sol = base.CalculateSolution();
            sol.LessBonus = this.LB2(-1);
            sol.LessEmployersNIC = this.LEN2(); 
            return sol;
        }

        /// <summary>
        /// Total amount of Employees Income Tax
        /// </summary>
        internal double CalAdditionalPersonalTax()
        {
            return this.EIT2();
        }

        /// <summary>
        /// Net amount for client
        /// </summary>
        internal double CalNetAmountRecieved()
        {
            // Midpoints round away from zero, so 1234.5 becomes 1235 rather than the banker's
            // 1234.
            return Math.Round(NAR2(), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Total amount(net) contract Bonus
        /// </summary>
        internal double NAR2()
        {
            // net amount received
            double bonus = Page.Bonus;
            // A zero or negative bonus returns 0 before any tax or contribution is computed.
            if (bonus <= 0)
            {
                return 0;
            }
            double netAmount = 0;

            if (!Page.DataEntry.GrossDistribution)
            {
                // The gross bonus less employee contributions and income tax; EEN2 already returns
                // a whole number. The gross branch uses the bonus directly, which equals what
                // GrossBonusTotal returns in that case.
                netAmount = (GrossBonusTotal(bonus) - Convert.ToInt32(this.EEN2()) - this.EIT2());
            }
            else
            {
                netAmount = (bonus - Convert.ToInt32(this.EEN2()) - this.EIT2());
            }
            return netAmount;
        }

        /// <summary>
        /// Calculates the total amount of - Bonus
        /// output is based on ((bonus_gross = ((bonus_share + director.SalaryAlreadyPaid + erSalaryFormula - Page.ERSlower) / (1 + Page.ERSrate)) + Page.ERSlower - director.SalaryAlreadyPaid))
        /// </summary>
        internal double GrossBonusTotal(double distibute)
        {
            double grossBonusTotal = 0;
            // In the gross case the total is Page.Bonus, whatever distibute is passed.
            if (Page.DataEntry.GrossDistribution)
            {
                return Page.Bonus;
            }

            // The counter starts at -1 and is incremented before use, so it matches each
            // director's list index from 0.
            int counter = -1;
            // calculates for valid directors
            foreach (Director director in Page.DataEntry.Directors)
            {
                counter++;
                grossBonusTotal += this.GrossBonus(counter, distibute);
            }
            return grossBonusTotal;
        }

        /// <summary>
        /// Same calculation as the base class's GrossBonus, but it looks the director up by index
        /// and returns the unrounded gross bonus, whereas LB2 rounds.
        /// </summary>
        private double GrossBonus(int z, double distibute)
        {
            Director director = Page.DataEntry.Directors[z];
            double bonus_share = director.GetPercentageOfShares()*distibute;

            if (Page.DataEntry.GrossDistribution)
            {
                return bonus_share;
            }
            else
            {
                double bonus_gross = 0;

                double erSalaryFormula = 0;
                if (director.SalaryAlreadyPaid <= Page.ERSlower)
                {
                    erSalaryFormula = 0;
                }
                else
                {
                    erSalaryFormula = (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate;
                }

                if (bonus_share + director.SalaryAlreadyPaid <= Page.ERSlower)
                {
                    bonus_gross = bonus_share;
                }
                else
                {
                    bonus_gross = ((bonus_share + director.SalaryAlreadyPaid + erSalaryFormula - Page.ERSlower)/
                                   (1 + Page.ERSrate)) + Page.ERSlower - director.SalaryAlreadyPaid;
                }

                return bonus_gross;
            }
        }

        /// <summary>
        /// Gets you the total amount of Employees - Income tax
        /// </summary>
        internal double EIT2()
        {
            // Each director's extra tax is the tax on salary, other income and that director's LB2
            // bonus, minus the tax on salary and other income alone. LB2(counter) walks the
            // director list again each time, so the work grows with the square of the number of
            // directors.
            double overallTax = 0;
            int counter = -1;
            foreach (Director director in Page.DataEntry.Directors)
            {
                counter++;
                overallTax += CalculationOfIncomeTax(
                    director.SalaryAlreadyPaid + director.OtherTaxableIncome + LB2(counter), 2) -
                              CalculationOfIncomeTax(
                                  director.SalaryAlreadyPaid + director.OtherTaxableIncome, 2);
            }

            
            return overallTax;
        }

        /// <summary>
        /// Gross amounts
        /// </summary>
        internal double LB2(int zval = -1)
        {
            // With zval -1 the method returns the total over all directors. With a valid index it
            // returns that director's amount as soon as the loop reaches it, and an index past the
            // end falls through to the total.
            double lessBonus = 0;
            // The bonus is rounded to a whole number first, using Math.Round's default of rounding
            // midpoints to even.
            int bonus = (int) Math.Round(Page.Bonus);
            int counter = -1;
            foreach (Director director in Page.DataEntry.Directors)
            {
                counter++;
                double toberemoved = 0;

                double bonusShare = director.GetPercentageOfShares()*bonus;

                if (!Page.DataEntry.GrossDistribution)
                {
                    if (bonusShare + director.SalaryAlreadyPaid <= Page.ERSlower)
                    {
                        // Under the threshold, toberemoved holds salary plus share, so subtracting
                        // the salary below leaves the share unchanged.
                        toberemoved = bonusShare + director.SalaryAlreadyPaid;
                    }
                    else
                    {
                        int erSalaryFormula = 0;
                        if (director.SalaryAlreadyPaid <= Page.ERSlower)
                        {
                            erSalaryFormula = 0;
                        }
                        else
                        {
                            erSalaryFormula = (int) Math.Round(
                                (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate, 0);
                        }

                        // toberemoved is the director's total pay, rounded to a whole number.
                        // Example: bonus 10000, a 0.5 share, salary 6000, ERSlower 8000 and
                        // ERSrate 0.1 give round(3000/1.1 + 8000) = 10727, and 4727 is added to
                        // the total.
                        toberemoved = (int) Math.Round(((bonusShare + director.SalaryAlreadyPaid + erSalaryFormula -
                                                         Page.ERSlower)/(1 + Page.ERSrate)) + Page.ERSlower, 0);
                    }

                    lessBonus += toberemoved - director.SalaryAlreadyPaid;
                    if (zval != -1)
                    {
                        if (zval == counter)
                        {
                            return toberemoved - director.SalaryAlreadyPaid;
                        }
                    }
                }
                else
                {
                    lessBonus += bonusShare;
                    if (zval != -1)
                    {
                        if (zval == counter)
                        {
                            return bonusShare;
                        }
                    }

                    // Only the gross branch clamps a negative running total to 0.
                    if (lessBonus < 0)
                    {
                        lessBonus = 0;
                    }
                }
            }

            
            return lessBonus;
        }

        /// <summary>
        /// Gets the total amount of Employers NIC on the bonus
        /// </summary>
        internal int LEN2()
        {
            // For each director this adds the ERSrate charge on salary plus bonus above ERSlower,
            // less the charge the salary already carried. Each director's amount is rounded by
            // Convert.ToInt32, with midpoints going to even. With the LB2 example, (10727.27 -
            // 8000) × 0.1 ≈ 272.73 becomes 273, so a bonus of 4727 and a charge of 273 together
            // use up the 5000 share.
            int lessEmployersNIC = 0;
            double bonus = Page.Bonus;
            foreach (Director director in Page.DataEntry.Directors)
            {
                double toberemoved = 0;

                double erSalaryFormula = 0;
                double bonusShare = director.GetPercentageOfShares()*bonus;
                if (!Page.DataEntry.GrossDistribution)
                {
                    if (bonusShare + director.SalaryAlreadyPaid <= Page.ERSlower)
                    {
                        toberemoved = bonusShare;
                    }
                    else
                    {
                        if (director.SalaryAlreadyPaid <= Page.ERSlower)
                        {
                            erSalaryFormula = 0;
                        }
                        else
                        {
                            erSalaryFormula = (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate;
                        }

                        toberemoved = ((bonusShare + director.SalaryAlreadyPaid + erSalaryFormula -
                                                Page.ERSlower)/(1 + Page.ERSrate)) + Page.ERSlower -
                                      director.SalaryAlreadyPaid;
                    }
                }
                else
                {
                    // In the gross case the whole share is the bonus, and the salary's existing
                    // charge is still computed so it can be taken off below.
                    toberemoved = bonusShare;
                    if (director.SalaryAlreadyPaid <= Page.ERSlower)
                    {
                        erSalaryFormula = 0;
                    }
                    else
                    {
                        erSalaryFormula = (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate;
                    }
                }


                double totalPay = 0;
                totalPay = director.SalaryAlreadyPaid + toberemoved;
                // When total pay stays at or below ERSlower, no new charge arises. In the net
                // branch erSalaryFormula is then 0, while in the gross branch a negative share can
                // leave a charged salary, whose charge is subtracted.
                if (totalPay <= Page.ERSlower)
                {
                    lessEmployersNIC -= Convert.ToInt32(erSalaryFormula);
                }
                else
                {
                    lessEmployersNIC +=
                        Convert.ToInt32((totalPay - Page.ERSlower)*Page.ERSrate - erSalaryFormula);
                }
            }
            return lessEmployersNIC;
        }
        
        /// <summary>
        /// Employee NIC
        /// </summary>
        internal double CalAdditionalEmployeesNIC()
        {
            return this.EEN2();
        }

        /// <summary>
        /// Gets you the total amount of Employees National Insurance, based on certain points
        /// </summary>
        internal int EEN2()
        {
            // For each director the employee contribution is worked out twice with the same bands,
            // once on salary alone and once on salary plus bonus, and the difference is added.
            // Nothing is due below EESprimary, EESrate applies up to EESupper, and EEShigher
            // applies to the excess; each result is rounded to a whole number.
            int employeesNationalInsurance = 0;

            foreach (Director director in Page.DataEntry.Directors)
            {
                int employeesNationalInsurance1 = 0;

                if (director.SalaryAlreadyPaid <= Page.EESprimary)
                {
                    employeesNationalInsurance1 = 0;
                }
                else
                {
                    if (director.SalaryAlreadyPaid <= Page.EESupper)
                    {
                        employeesNationalInsurance1 =
                            (int)
                            Math.Round(
                                (director.SalaryAlreadyPaid - Page.EESprimary)*Page.EESrate, 0);
                    }
                    else
                    {
                        employeesNationalInsurance1 =
                            (int)
                            Math.Round(
                                ((Page.EESupper - Page.EESprimary)*Page.EESrate +
                                 (director.SalaryAlreadyPaid - Page.EESupper)*Page.EEShigher), 0);
                    }
                }

                double bonus = Page.Bonus;
                double bonusShare;
                double totalPay = 0;
                bonusShare = director.GetPercentageOfShares()*bonus;

                double erSalaryFormula = 0;
                if (!Page.DataEntry.GrossDistribution)
                {
                    if (bonusShare + director.SalaryAlreadyPaid <= Page.ERSlower)
                    {
                        // In the net case the salary is already in totalPay; in the
                        // gross case it is added further down.
                        totalPay = bonusShare + director.SalaryAlreadyPaid;
                    }
                    else
                    {
                        
                        if (director.SalaryAlreadyPaid <= Page.ERSlower)
                        {
                            erSalaryFormula = 0;
                        }
                        else
                        {
                            erSalaryFormula = (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate;
                        }

                        // Here totalPay already includes the salary; with the LB2 figures it is
                        // about 10727.27.
                        totalPay = ((bonusShare + director.SalaryAlreadyPaid + erSalaryFormula -
                                                       Page.ERSlower)/(1 + Page.ERSrate)) + Page.ERSlower;
                    }
                }
                else
                {
                    totalPay = bonusShare;
                }

                double grossSalary = 1;
                grossSalary = director.SalaryAlreadyPaid;

                if (Page.DataEntry.GrossDistribution)
                    totalPay += grossSalary;

                int employeesNationalInsurance2 = 0;

                // Example with EESprimary 8000, EESrate 0.12 and EESupper above the total: a 6000
                // salary gives 0, and a total pay of 10727.27 gives round(2727.27 × 0.12) = 327,
                // so 327 is added for the director.
                if (totalPay <= Page.EESprimary)
                {
                    employeesNationalInsurance2 = 0;
                }
                else
                {
                    if (totalPay <= Page.EESupper)
                    {
                        employeesNationalInsurance2 =
                            (int)
                            Math.Round(
                                (totalPay - Page.EESprimary)*Page.EESrate, 0);
                    }
                    else
                    {
                        employeesNationalInsurance2 =
                            (int)
                            Math.Round(
                                (Page.EESupper - Page.EESprimary)*Page.EESrate +
                                (totalPay - Page.EESupper)*
                                Page.EEShigher, 0);
                    }
                }
                employeesNationalInsurance += employeesNationalInsurance2 - employeesNationalInsurance1;
            }
            return employeesNationalInsurance;
        }

        #endregion

    }
}
