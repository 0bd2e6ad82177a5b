/*
 * Models paying each director's part of Page.Distribute as a salary bonus, split by share
 * percentage. On the net path the share is grossed down so that the bonus plus the employer's NIC
 * on it equals the share; on the gross path the share is the bonus and NIC comes on top.
 * CalculateSolution starts from the base solution and fills the bonus, NIC, corporation tax,
 * personal tax, net received and rate lines in that order. The shown methods keep no state; each
 * rereads the page and directors, so LB2, LEN2 and EIT2 are recomputed many times.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine2.YourSolutions
{
  /// <summary>
  /// Works out the bonus route. The bonus and employer's NIC are deducted before corporation tax is
  /// calculated on what remains.
  /// </summary>
  class SolutionBonusFomulas : BaseSolutionFomulas
  {
    public SolutionBonusFomulas(IllustrationPage page)
      : base(page)
    {
    }

    public override Solution CalculateSolution()
    {
      Solution solution = base.CalculateSolution();
      solution.LessBonus = LB2();
      solution.LessEmployersNIC = LEN2();
      // The revised profit reads the two deductions just assigned, so LessBonus and
      // LessEmployersNIC must be set before this line.
      solution.RevisedProfitChareableToCorporationTax = solution.ExistingProfitChareableToCorporationTax - (solution.LessBonus + solution.LessEmployersNIC);
      // CT2 works from the page's PCTCT and Distribute, not from the revised profit figure above.
      solution.LessCorporationTax = CT2();
      solution.RetainedProfit = (solution.RevisedProfitChareableToCorporationTax) - solution.LessCorporationTax;
      solution.EffectiveRateOfPersonalTax = EROPT2();
      solution.AdditionalEmployeesNIC = EEN2();
      solution.AdditionalPersonalTax = EIT2();
      solution.NetAmountRecieved = NAR2();
      solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE2();

      return solution;

    }

    public override string Title
    {
      get { return "Bonus"; }
    }

    /// <summary>
    /// Passing zval returns only that director's share of the bonus. The default -1 totals every
    /// director.
    /// </summary>
    internal double LB2(int zval = -1)
    {
      double value = 0;
      var pd = Page.Distribute;
      int z = -1;
      foreach (Director director in Page.DataEntry.Directors)
      {
          z++;
          double x = 0;
          // The share is rounded to whole pounds before the NIC split, so LB2 can differ by small
          // rounding amounts from GrossBonus, which does not round.
          var td = (int) System.Math.Round((director.GetPercentageOfShares()*pd));

          if (!Page.DataEntry.GrossDistribution)
          {
              // While salary plus share stays at or below ERSlower no employer's NIC is due, so x
              // is the full pay and the whole share becomes bonus.
              if (td + director.SalaryAlreadyPaid <= Page.ERSlower)
              {
                  x = (td + director.SalaryAlreadyPaid);
              }
              else
              {
                  int r = 0;
                  if (director.SalaryAlreadyPaid <= Page.ERSlower)
                  {
                      r = 0;
                  }
                  else
                  {
                      // This is employer's NIC already owed on salary above the lower threshold.
                      // It is added back so the gross-up spreads the director's share across both
                      // the bonus and the NIC.
                      r = (int) System.Math.Round((director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate, 0);
                  }

                  // Gross-down example with ERSlower 8,000, ERSrate 0.138, salary 5,000 and a
                  // share of 20,000: r is 0, x = round(17,000 / 1.138 + 8,000) = 22,938, so the
                  // bonus is 17,938 and the NIC on the 14,938 above the threshold is about 2,061,
                  // together about the 20,000 share.
                  x =
                      (int)
                          System.Math.Round(
                              ((td + director.SalaryAlreadyPaid + r - Page.ERSlower)/(1 + Page.ERSrate) +
                                Page.ERSlower), 0);
              }

              value += x - director.SalaryAlreadyPaid;
              // If zval matches no director index the loop runs to the end and the total is
              // returned instead.
              if ((zval != -1) && (zval == z))
              {
                  return (x - director.SalaryAlreadyPaid);
              }
          }
          else
          {
              value += td;
              if ((zval != -1) && (zval == z))
              {
                  return td;
              }
              // Negative totals are clamped only on the gross path.
              if (value < 0)
              {
                  value = 0;
              }

          }
      }
      return value;
    }

    /// <summary>
    /// Totals the extra employer's NIC per director: NIC on salary plus bonus above ERSlower, less
    /// y, the NIC already owed on salary alone.
    /// </summary>
    internal int LEN2()
    {
      int value = 0;
      var pd = Page.Distribute;
      foreach (Director director in Page.DataEntry.Directors)
      {
          double td = 0;
          double x = director.GetPercentageOfShares() * pd;

          double y = 0;

          if (!Page.DataEntry.GrossDistribution)
          {
              if (x + director.SalaryAlreadyPaid <= Page.ERSlower)
              {
                  td = x;
              }
              else
              {
                  if (director.SalaryAlreadyPaid <= Page.ERSlower)
                  {
                      y = 0;
                  }
                  else
                  {
                      y = (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate;
                  }


                  // Same gross-down as LB2 but unrounded; td is the bonus part of the share.
                  td = ((x + director.SalaryAlreadyPaid + y - Page.ERSlower) / (1 + Page.ERSrate) + Page.ERSlower) -
                       director.SalaryAlreadyPaid;
              }
          }
          else
          {
              // On the gross path the whole share is the bonus, and its NIC is paid on top rather
              // than taken out of it.
              td = x;
              if (director.SalaryAlreadyPaid <= Page.ERSlower)
              {
                  y = 0;
              }
              else
              {
                  y = (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate;
              }
          }

          double z = 0;
          z = director.SalaryAlreadyPaid + td;
          if (z <= Page.ERSlower)
          {
              // If total pay stays at or below the threshold, the NIC already counted on salary is
              // taken back off, so the result can be negative.
              value -= System.Convert.ToInt32(y);
          }
          else
          {
              // Convert.ToInt32 rounds each director's figure to the nearest whole number, halves
              // going to the even number.
              value += System.Convert.ToInt32((z - Page.ERSlower)*Page.ERSrate - y);
          }
      }
      return value;
    }

    internal int CT2()
    {
      double ret = 0;

      double v;

      if (!Page.DataEntry.GrossDistribution)
      {
          // On the net path the distribution already holds both the bonus and its employer's NIC,
          // so subtracting it removes both from profit.
          v = Page.PCTCT - Page.Distribute;
      }
      else
      {
          // On the gross path employer's NIC is not inside the distribution, so it also reduces
          // taxable profit.
          v = Page.PCTCT - Page.Distribute - LEN2();
      }
    

      if (v >= Page.CTProfitBig)
      {
        ret = v*Page.CTFull;
      }
      else if (v < Page.CTProfitSmall)
      {
        ret = v*Page.CTSmall;
      }
      else
      {
        // Marginal relief between the small and big profit limits: the full rate less a fraction
        // of the distance from the big limit.
        ret = (v*Page.CTFull) - ((Page.CTProfitBig - v)*Page.CTMargFrac);
      }

      return (int) System.Math.Round(ret,0);
    }

    /// <summary>
    /// The rate is the extra employee NIC plus the extra income tax, divided by the total bonus
    /// from LB2, rounded to four decimal places.
    /// </summary>
    internal double EROPT2()
    {
      double value = 0;
      double y = 0;
      double q = 0;

      foreach (Director director in Page.DataEntry.Directors)
      {
        double e2 = 0;

        // e2 is employee NIC on existing salary alone: nothing up to EESprimary, EESrate between
        // EESprimary and EESupper, and EEShigher above EESupper.
        if (director.SalaryAlreadyPaid <= Page.EESprimary)
        {
          e2 = 0;
        }
        else if (director.SalaryAlreadyPaid <= Page.EESupper)
        {
          e2 = (director.SalaryAlreadyPaid - Page.EESprimary)*Page.EESrate;
        }
        else
        {
          e2 = ((Page.EESupper - Page.EESprimary)*Page.EESrate) +
               ((director.SalaryAlreadyPaid - Page.EESupper)*Page.EEShigher);
        }

          var pd = Page.Distribute;
          double d;
          double td = director.GetPercentageOfShares() * pd;
          double big1 = 0.0;

          if (!Page.DataEntry.GrossDistribution)
          {
              if (td + director.SalaryAlreadyPaid <= Page.ERSlower)
              {
                  d = td + director.SalaryAlreadyPaid;
              }
              else
              {
                  if (director.SalaryAlreadyPaid <= Page.ERSlower)
                  {
                      big1 = 0;
                  }
                  else
                  {
                      big1 = (director.SalaryAlreadyPaid - Page.ERSlower) * Page.ERSrate;
                  }

                  // d is the director's total pay once the bonus is added, grossed down exactly as
                  // in LB2 but without rounding.
                  d = ((td + director.SalaryAlreadyPaid + big1 - Page.ERSlower) / (1 + Page.ERSrate) +
                       Page.ERSlower);
              }
          }
          else
          {
              d = td;
          }

          double e1 = 0;

          e1 = director.SalaryAlreadyPaid;

          // Only the gross path adds the salary here, because on the net path d already includes
          // it.
          if (Page.DataEntry.GrossDistribution)

              d = d + e1;
          double e4 = 0;
          if (d <= Page.EESprimary)
          {
              e4 = 0;
          }
          else
          {
              if (System.Convert.ToSingle(d) <= Page.EESupper)
              {
                  e4 = (d - Page.EESprimary) * Page.EESrate;
              }
              else
              {
                  e4 = (Page.EESupper - Page.EESprimary) * Page.EESrate + (d - Page.EESupper) * Page.EEShigher;
              }
          }
          // y sums the extra employee NIC across directors without rounding each band, unlike
          // CalExtraEmployeeNIC.
          y += e4 - e2;

        // q is overwritten on every pass, but EIT2 already totals all directors, so only the final
        // value is used.
        q = EIT2();
      }
      // A zero bonus gives a rate of 0 instead of dividing by zero.
      if (LB2() > 0)
      {
        // y and q are each rounded to whole numbers before being divided by the bonus.
        value = System.Convert.ToInt32(y) + System.Convert.ToInt32(q);
        var lb = LB2();
        value = value/lb;

      }
      else
      {
        value = 0;
      }

      return (float) System.Math.Round(value,4);
    }

    /// <summary>
    /// Passing each director's index makes LB2 inside CalAdditionPersonalTax return only that
    /// director's bonus.
    /// </summary>
    internal double EIT2()
    {
      double value = 0;
      int z = -1;
      foreach (Director director in Page.DataEntry.Directors)
      {
        z++;
        value += CalAdditionPersonalTax(director, z);
      }
      return value;
    }

    /// <summary>
    /// Called with the default z of -1, LB2 returns every director's bonus combined, not this
    /// director's share.
    /// </summary>
    internal double CalAdditionPersonalTax(Director director, int z = -1)
    {
      // The extra tax is the income tax with the bonus minus the income tax without it, for the
      // same director.
      return CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome + LB2(z), 2) - CalculationOfIncomeTax(director.SalaryAlreadyPaid + director.OtherTaxableIncome, 2);
    }

    internal double EEN2()
    {
      double value = 0;
      foreach (Director director in Page.DataEntry.Directors)
      {
        value += CalExtraEmployeeNIC(director);
      }
      return value;
    }

    /// <summary>
    /// Repeats the employee NIC steps of EROPT2 for one director, but rounds e2 and e4 to whole
    /// pounds, so the sum can differ slightly from EROPT2's y.
    /// </summary>
    internal double CalExtraEmployeeNIC(Director director)
    {

      int e2 = 0;
      if (director.SalaryAlreadyPaid <= Page.EESprimary)
      {
        e2 = 0;
      }
      else if (director.SalaryAlreadyPaid <= Page.EESupper)
      {
        e2 = (int)System.Math.Round((director.SalaryAlreadyPaid - Page.EESprimary) * Page.EESrate,0);
      }
      else
      {
        e2 =
          (int)
            System.Math.Round(((Page.EESupper - Page.EESprimary)*Page.EESrate) +
                       ((director.SalaryAlreadyPaid - Page.EESupper)*Page.EEShigher),0);
      }
      var pd = Page.Distribute;
      double d;
      double td = director.GetPercentageOfShares() * pd;
      double big1 = 0.0;

      if (!Page.DataEntry.GrossDistribution)
      {
          if (td + director.SalaryAlreadyPaid <= Page.ERSlower)
          {
              d = td + director.SalaryAlreadyPaid;
          }
          else
          {
              if (director.SalaryAlreadyPaid <= Page.ERSlower)
              {
                  big1 = 0;
              }
              else
              {
                  big1 = (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate;
              }

              d = ((td + director.SalaryAlreadyPaid + big1 - Page.ERSlower)/(1 + Page.ERSrate) + Page.ERSlower);
          }
      }
      else
      {
          d = td;
      }
     
      double e1 = 0;
    
      e1 = director.SalaryAlreadyPaid;

      // Salary is added only on the gross path, where d so far holds just the share.
      if (Page.DataEntry.GrossDistribution)

        d = d + e1;

      int e4 = 0;
      if (d <= Page.EESprimary)
      {
        e4 = 0;
      }
      else if (d <= Page.EESupper)
      {
        e4 = (int)System.Math.Round((d - Page.EESprimary)*Page.EESrate, 0);
      }
      else
      {
        e4 =
          (int)
            System.Math.Round(((Page.EESupper - Page.EESprimary)*Page.EESrate) +
                       ((d - Page.EESupper)*Page.EEShigher),0);
      }
      double res = e4 - e2;
      return (res);
    }

    /// <summary>
    /// Net received is the bonus before employee deductions, less extra employee NIC and extra
    /// income tax.
    /// </summary>
    internal double NAR2()
    {
      // Returns 0 when nothing is distributed, so no NIC or tax is taken off.
      if (Page.Distribute <= 0)
      {
        return 0;
      }

      double value = 0;

      if (!Page.DataEntry.GrossDistribution)
      {
          // On the net path the bonus is GrossBonusTotal, the distribution after employer's NIC is
          // taken out; EEN2 is rounded to a whole number before subtracting.
          value = GrossBonusTotal(Page.Distribute) - System.Convert.ToInt32(EEN2()) - EIT2();
      }
      else
      {
          value = Page.Distribute - System.Convert.ToInt32(EEN2()) - EIT2();
      }
     
      return value;
    }

    internal double GrossBonusTotal(double distibute)
    {
      double value = 0;

      if (Page.DataEntry.GrossDistribution)
      {        
          // On the gross path the page's own bonus figure is used directly, without summing per
          // director.
          return Page.Bonus;
      }
      int z = -1;
      foreach (Director director in Page.DataEntry.Directors)
      {
        z++;
        value += GrossBonus(z, distibute);
      }
      return value;
    }

    /// <summary>
    /// The director is found by position in Directors, the same z index that LB2 and EIT2 count
    /// through.
    /// </summary>
    internal double GrossBonus(int z, double distibute)
    {
      Director director = Page.DataEntry.Directors[z];
      return GrossBonus(director, distibute);
    }

      /// <summary>
      /// Same split as LB2 without its rounding: on the net path the share less the employer's NIC
      /// that falls inside it, and on the gross path the plain share.
      /// </summary>
      internal double GrossBonus(Director director, double distibute)
      {
          double pd = director.GetPercentageOfShares() * distibute;
            if (Page.DataEntry.GrossDistribution)

                return pd; 

          double x = 0;
          double y = 0;

          if (director.SalaryAlreadyPaid <= Page.ERSlower)
          {
              y = 0;
          }
          else
          {
              y = (director.SalaryAlreadyPaid - Page.ERSlower)*Page.ERSrate;
          }

          if (pd + director.SalaryAlreadyPaid <= Page.ERSlower)
          {
              x = pd;
          }
          else
          {
              x =
           ((pd + director.SalaryAlreadyPaid + y - Page.ERSlower) /
            (1 + Page.ERSrate) + Page.ERSlower) -

           director.SalaryAlreadyPaid;
          }
          return x;
      }

        internal double ETROE2()
    {
      double value = 0;
      // With nothing distributed there is no extraction, so the rate is zero.
      if (Page.Distribute == 0)
      {
          return 0;
      }

      if (!Page.DataEntry.GrossDistribution)
      {
          // The numerator and divisor are the bonus route figures. The divisor is the gross bonus,
          // or the distribution on the gross path.
          value = (LEN2() + CT2() + System.Convert.ToInt32(EEN2()) + EIT2() - CTIDN2())/GrossBonusTotal(Page.Distribute);

      }

      else
      {
          // EEN2 is rounded to a whole number in both branches before it is added to the
          // numerator.
          value = (LEN2() + CT2() + System.Convert.ToInt32(EEN2()) + EIT2() - CTIDN2())/Page.Distribute;
      }
    
      // The rate is kept to four decimal places and at float precision, matching EROPT2.
      return (float) System.Math.Round(value,4);
    }
  }
}
