/*
 * Fills in the Bonus column of a solution. Starting from the base result, it adds the bonus paid,
 * employer NIC, corporation tax, retained profit, employee NIC, personal tax, net amount received
 * and effective rate. The helpers loop over Page.DataEntry.Directors and give each director a
 * share of Distribute by shareholding. GrossDistribution changes what that share means: when set,
 * it is the bonus itself, with employer NIC on top. When clear, it is the company's whole cost,
 * and the bonus is worked back so that bonus plus extra employer NIC fits inside it. Helpers call
 * one another, so totals are recomputed rather than stored.
 */
using System;
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions {
  class SolutionBonusFomulas : BaseSolutionFomulas {
    #region Public properties

    public SolutionBonusFomulas( IllustrationPage page )
      : base( page ) {
    }

    /// <summary>
    /// Order matters: the revised profit needs the bonus and employer NIC already set, and the
    /// retained profit needs the revised profit and corporation tax.
    /// </summary>
    public override Solution CalculateSolution() {
      Solution sol = base.CalculateSolution();
      sol.LessBonus = LB2();
      sol.LessEmployersNIC = LEN2();
      sol.RevisedProfitChareableToCorporationTax = sol.ExistingProfitChareableToCorporationTax - ( sol.LessBonus + sol.LessEmployersNIC );
      sol.LessCorporationTax = CT2();
      sol.RetainedProfit = sol.RevisedProfitChareableToCorporationTax - sol.LessCorporationTax;
      sol.EffectiveRateOfPersonalTax = EROPT2();
      sol.AdditionalEmployeesNIC = EEN2();
      sol.AdditionalPersonalTax = EIT2();
      sol.NetAmountRecieved = NAR2();
      sol.EffectiveTaxRateOnExtractionIncludingFees = ETROE2();
      return sol;
    }

    public override string Title {
      get { return "Bonus"; }
    }

    #endregion



    #region Looping over multiple directors

    /// <summary>
    /// Returns the total bonus over all directors. When zval is a director's position in the list,
    /// it returns that director's bonus alone; a position outside the list falls through to the
    /// total.
    /// </summary>
    internal double LB2( int zval = -1 ) {
      double sum = 0;
      double distibute = Page.Distribute;
      int p = -1;
      foreach ( Director x in Page.DataEntry.Directors ) {
        p++;
        double g = 0;
        int h = ( int )Math.Round( x.GetPercentageOfShares() * distibute );
        if ( !Page.DataEntry.GrossDistribution ) {
          // Net mode: if salary plus share stays at or under ERSlower, no employer NIC arises and
          // the whole share is bonus. Otherwise i is the employer NIC already due on salary, and g
          // is total pay solved so that the bonus plus the extra employer NIC equals the share.
          if ( h + x.SalaryAlreadyPaid <= Page.ERSlower ) {
            g = h + x.SalaryAlreadyPaid;
          } else {
            int i = 0;
            if ( x.SalaryAlreadyPaid <= Page.ERSlower ) {
              i = 0;
            } else {
              i = ( int )Math.Round( ( x.SalaryAlreadyPaid - Page.ERSlower ) * Page.ERSrate );
            }
            // Example: ERSlower 9000, ERSrate 0.138, salary 12000 and share 11380 give i = 414.
            // Then g = (11380 + 12000 + 414 - 9000) / 1.138 + 9000 = 22000, so the bonus is 10000,
            // and the extra NIC of 13000 × 0.138 - 414 = 1380 makes up the rest of the share.
            g = ( int )Math.Round( ( h + x.SalaryAlreadyPaid + i - Page.ERSlower ) / ( 1 + Page.ERSrate ) + Page.ERSlower );
          }
          sum += ( g - x.SalaryAlreadyPaid );
          if ( zval != -1 ) {
            if ( zval == p ) {
              return g - x.SalaryAlreadyPaid;
            }
          }
        } else // gross distibute
        {
          sum += h;
          if ( zval != -1 ) {
            if ( zval == p ) {
              return h;
            }
          }
          // Only the gross branch floors the running total at zero.
          if ( sum < 0 ) {
            sum = 0;
          }
        }
      }
      return sum;
    }

    /// <summary>
    /// Employer NIC caused by the bonus, summed over directors. b is the NIC already due on salary,
    /// and f is salary plus bonus; the charge is NIC on f above ERSlower less b. Each director's
    /// figure is rounded by Convert.ToInt32, which sends halves to even. With the LB2 example, f =
    /// 22000 gives 1794 - 414 = 1380.
    /// </summary>
    internal int LEN2() {
      int sum = 0;
      double distibute = Page.Distribute;
      foreach ( Director x in Page.DataEntry.Directors ) {
        double g = 0;
        double h = x.GetPercentageOfShares() * distibute;
        double b = 0;
        if ( !Page.DataEntry.GrossDistribution ) {
          if ( h + x.SalaryAlreadyPaid <= Page.ERSlower ) {
            g = h;
          } else {
            if ( x.SalaryAlreadyPaid <= Page.ERSlower ) {
              b = 0;
            } else {
              b = ( x.SalaryAlreadyPaid - Page.ERSlower ) * Page.ERSrate;
            }
            g = ( h + x.SalaryAlreadyPaid + b - Page.ERSlower ) / ( 1 + Page.ERSrate ) + Page.ERSlower - x.SalaryAlreadyPaid;
          }
        } else {
          g = h;
          if ( x.SalaryAlreadyPaid <= Page.ERSlower ) {
            b = 0;
          } else {
            b = ( x.SalaryAlreadyPaid - Page.ERSlower ) * Page.ERSrate;
          }
        }

        double f = 0;
        f = x.SalaryAlreadyPaid + g;

        if ( f <= Page.ERSlower ) {
          sum = sum - System.Convert.ToInt32( b );
        } else {
          sum = sum + System.Convert.ToInt32( ( f - Page.ERSlower ) * Page.ERSrate - b );
        }
      }
      return sum;
    }

    /// <summary>
    /// Corporation tax on the profit left after the distribution. Net mode subtracts Distribute,
    /// which already includes employer NIC; gross mode also subtracts LEN2 because that NIC is paid
    /// on top.
    /// </summary>
    internal int CT2() {
      double ct = 0;

      double apl = 0;
      if ( !Page.DataEntry.GrossDistribution ) {
        apl = Page.PCTCT - Page.Distribute;
      } else {
        apl = Page.PCTCT - Page.Distribute - LEN2();
      }

      // Three bands: the full rate at or above CTProfitBig, the small rate below CTProfitSmall,
      // and between them the full rate less CTMargFrac times the shortfall below CTProfitBig.
      // Example: Big 200000, apl 100000, CTFull 0.25 and CTMargFrac 0.02 give 25000 - 2000 =
      // 23000.
      if ( apl >= Page.CTProfitBig ) {
        ct = apl * Page.CTFull;
      } else {
        if ( apl < Page.CTProfitSmall ) {
          ct = apl * Page.CTSmall;
        } else {
          ct = apl * Page.CTFull - ( Page.CTProfitBig - apl ) * Page.CTMargFrac;
        }
      }
      return ( int )Math.Round( ct, 0 );
    }

    /// <summary>
    /// Effective personal rate on the bonus: extra employee NIC plus extra personal tax, divided by
    /// the total bonus from LB2 and rounded to four places. a1 is employee NIC on salary alone and
    /// a2 is employee NIC on total pay. Example: NIC 500 and tax 2000 on a 10000 bonus give 0.25.
    /// </summary>
    internal double EROPT2() {
      double erotp = 0;

      double sum = 0;
      double sum1 = 0;

      foreach ( Director x in Page.DataEntry.Directors ) {
        double a1 = 0;
        if ( x.SalaryAlreadyPaid <= Page.EESprimary ) {
          a1 = 0;
        } else {
          if ( x.SalaryAlreadyPaid <= Page.EESupper ) {
            a1 = ( x.SalaryAlreadyPaid - Page.EESprimary ) * Page.EESrate;
          } else {
            a1 = ( Page.EESupper - Page.EESprimary ) * Page.EESrate + ( x.SalaryAlreadyPaid - Page.EESupper ) * Page.EEShigher;
          }
        }

        double distibute = Page.Distribute;
        double pd = 0;

        double intd = x.GetPercentageOfShares() * distibute;
        double a4 = 0;
        if ( !Page.DataEntry.GrossDistribution ) {
          if ( intd + x.SalaryAlreadyPaid <= Page.ERSlower ) {
            pd = intd + x.SalaryAlreadyPaid;
          } else {
            if ( x.SalaryAlreadyPaid <= Page.ERSlower ) {
              a4 = 0;
            } else {
              a4 = ( x.SalaryAlreadyPaid - Page.ERSlower ) * Page.ERSrate;
            }


            pd = ( intd + x.SalaryAlreadyPaid + a4 - Page.ERSlower ) / ( 1 + Page.ERSrate ) + Page.ERSlower;
          }
        } else {
          pd = intd;
        }

        // Gross mode adds salary here, so pd is total pay in both modes, as it already is in the
        // net branch.
        double d = 1f;
        d = x.SalaryAlreadyPaid;

        if ( Page.DataEntry.GrossDistribution ) {
          pd = pd + d;
        }

        double a2 = 0;
        if ( pd <= Page.EESprimary ) {
          a2 = 0;
        } else {
          if ( System.Convert.ToSingle( pd ) <= Page.EESupper ) {
            a2 = ( pd - Page.EESprimary ) * Page.EESrate;
          } else {
            a2 = ( Page.EESupper - Page.EESprimary ) * Page.EESrate + ( pd - Page.EESupper ) * Page.EEShigher;
          }
        }
        sum = sum + a2 - a1;

        // EIT2 covers all directors, so sum1 ends as the total personal tax.
        sum1 = EIT2();

      }
      // A zero or negative total bonus yields 0 instead of dividing by it.
      if ( LB2() > 0 ) {
        erotp = System.Convert.ToInt32( sum ) + System.Convert.ToInt32( sum1 );
        double pluralApple = LB2();
        erotp = erotp / pluralApple;
      } else {
        erotp = 0;
      }
      return ( float )Math.Round( erotp, 4 );
    }

    /// <summary>
    /// Sums each director's extra income tax, passing the director's position so LB2 yields that
    /// director's own bonus.
    /// </summary>
    internal double EIT2() {
      double a = 0;
      int x = -1;
      foreach ( Director y in Page.DataEntry.Directors ) {
        x++;
        a += CalAdditionPersonalTax( y, x );
      }

      return a;
    }


    //calculate directors addtional personal tax
    internal double CalAdditionPersonalTax( Director director, int z = -1 ) {
      // z = -1 taxes the director on the total bonus of all directors, while a position uses that
      // director's own bonus. The result is CalculationOfIncomeTax on salary, other income and
      // bonus, less the same on salary and other income alone.
      if ( z == -1 ) {
        return ( CalculationOfIncomeTax( ( director.SalaryAlreadyPaid + director.OtherTaxableIncome + LB2() ), 2 ) - CalculationOfIncomeTax( ( director.SalaryAlreadyPaid + director.OtherTaxableIncome ), 2 ) );
      }
      return ( CalculationOfIncomeTax( ( director.SalaryAlreadyPaid + director.OtherTaxableIncome + LB2( z ) ), 2 ) - CalculationOfIncomeTax( ( director.SalaryAlreadyPaid + director.OtherTaxableIncome ), 2 ) );
    }


    internal double EEN2() {
      double amount = 0;
      foreach ( Director x in Page.DataEntry.Directors ) {
        amount += CalExtraEmployeeNIC( x );
      }
      return amount;
    }

    //calculate directors extra employee nic
    internal double CalExtraEmployeeNIC( Director director ) {
      // Employee NIC on salary alone, rounded to whole units because a1 is an int.
      var a1 = 0;
      if ( director.SalaryAlreadyPaid <= Page.EESprimary ) {
        a1 = 0;
      } else {
        if ( director.SalaryAlreadyPaid <= Page.EESupper ) {
          a1 = ( int )Math.Round( ( director.SalaryAlreadyPaid - Page.EESprimary ) * Page.EESrate );
        } else {
          a1 = ( int )Math.Round( ( Page.EESupper - Page.EESprimary ) * Page.EESrate + ( director.SalaryAlreadyPaid - Page.EESupper ) * Page.EEShigher );
        }
      }

      double distibute = Page.Distribute;
      double intermediateValue = 0;

      double intd = director.GetPercentageOfShares() * distibute;
      double intermediateValue2 = 0;
      if ( !Page.DataEntry.GrossDistribution ) {
        if ( intd + director.SalaryAlreadyPaid <= Page.ERSlower ) {
          intermediateValue = intd + director.SalaryAlreadyPaid;
        } else {
          if ( director.SalaryAlreadyPaid <= Page.ERSlower ) {
            intermediateValue2 = 0;
          } else {
            intermediateValue2 = ( director.SalaryAlreadyPaid - Page.ERSlower ) * Page.ERSrate;
          }


          intermediateValue = ( intd + director.SalaryAlreadyPaid + intermediateValue2 - Page.ERSlower ) / ( 1 + Page.ERSrate ) + Page.ERSlower;
        }
      } else {
        intermediateValue = intd;
      }


      // As in EROPT2, gross mode adds salary so intermediateValue is total pay.
      double d = 1f;
      d = director.SalaryAlreadyPaid;

      if ( Page.DataEntry.GrossDistribution ) {
        intermediateValue = intermediateValue + d;
      }


      var a2 = 0;
      if ( intermediateValue <= Page.EESprimary ) {
        a2 = 0;
      } else {
        if ( intermediateValue <= Page.EESupper ) {
          a2 = ( int )Math.Round( ( intermediateValue - Page.EESprimary ) * Page.EESrate );
        } else {
          a2 = ( int )Math.Round( ( Page.EESupper - Page.EESprimary ) * Page.EESrate + ( intermediateValue - Page.EESupper ) * Page.EEShigher );
        }
      }

      // The extra employee NIC from the bonus is NIC on total pay less NIC on salary alone, each
      // rounded first.
      double amount = a2 - a1;
      return amount;
    }


    /// <summary>
    /// The net amount the directors receive is the gross bonus less rounded employee NIC and
    /// personal tax. A zero or negative Distribute gives 0.
    /// </summary>
    internal double NAR2() {
      if ( Page.Distribute <= 0 ) {
        return 0;
      }
      double s = 0;
      if ( !Page.DataEntry.GrossDistribution ) {
        s = GrossBonusTotal( Page.Distribute ) - Convert.ToInt32( EEN2() ) - EIT2();
      } else {
        s = Page.Distribute - Convert.ToInt32( EEN2() ) - EIT2();
      }

      return s;
    }


    /// <summary>
    /// Gross mode returns Page.Bonus and ignores distibute; net mode sums GrossBonus over the
    /// directors by position.
    /// </summary>
    internal double GrossBonusTotal( double distibute ) {
      double sum = 0;

      // gross distribution
      if ( Page.DataEntry.GrossDistribution ) {
        return Page.Bonus;
      }
      // net distribution
      int j = -1;
      foreach ( Director x in Page.DataEntry.Directors ) {
        j++;
        sum += GrossBonus( j, distibute );
      }
      return sum;
    }

    internal double GrossBonus( int z, double distibute ) {
      var x = Page.DataEntry.Directors[z];
      return GrossBonus( x, distibute );
    }

    /// <summary>
    /// Uses the same grossing-down as LB2 but without rounding, so it can differ from LB2 by
    /// rounding amounts; the LB2 example gives 10000 here too.
    /// </summary>
    internal double GrossBonus( Director director, double distibute ) {
      double a7 = director.GetPercentageOfShares() * distibute;
      if ( Page.DataEntry.GrossDistribution ) {
        return a7;
      }

      double np = 0;
      double a2 = 0;
      if ( director.SalaryAlreadyPaid <= Page.ERSlower ) {
        a2 = 0;
      } else {
        a2 = ( director.SalaryAlreadyPaid - Page.ERSlower ) * Page.ERSrate;
      }
      if ( ( a7 + director.SalaryAlreadyPaid ) <= Page.ERSlower ) {
        np = ( a7 );
      } else {
        np = ( a7 + director.SalaryAlreadyPaid + a2 - Page.ERSlower ) / ( 1 + Page.ERSrate ) + Page.ERSlower - director.SalaryAlreadyPaid;
      }
      return np;
    }


    internal double ETROE2() {
      double etr = 0;
      // With nothing distributed there is no extraction, so the rate is zero.
      if ( Page.Distribute == 0 ) return 0;
      if ( !Page.DataEntry.GrossDistribution ) {
        // Total tax and NIC, less CTIDN2, over the gross paid.
        etr = ( LEN2() + CT2() + Convert.ToInt32( EEN2() ) + EIT2() - CTIDN2() ) / GrossBonusTotal( Page.Distribute );
      } else {
        etr = ( LEN2() + CT2() + Convert.ToInt32( EEN2() ) + EIT2() - CTIDN2() ) / Page.Distribute;
      }
      // Rounded to four places, so 0.123456 becomes 0.1235, then narrowed to float.
      return ( float )Math.Round( etr, 4 );
    }



    #endregion
  }
}
