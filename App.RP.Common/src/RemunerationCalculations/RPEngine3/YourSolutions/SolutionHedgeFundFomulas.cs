/*
 * Works out the fee-based trade route: a company service charge and the trade amount both come out
 * of profit before corporation tax, and each director then pays income tax and an individual fee
 * on their share. AvailableForDistribution6 gives what remains after the company fee and drives
 * EOFFTP6. AFD6 gives the trade amount, TP6 the profit left to tax, and CT6 the tax on that
 * profit. Nothing is cached, so each method recomputes its inputs from Page on every call.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using Lib.Common;
using System;
using System.Collections.Generic;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions {
	class SolutionHedgeFundFomulas : BaseSolutionFomulas {
		public SolutionHedgeFundFomulas( IllustrationPage page ) : base( page ) {
		}
		public override string Title {
			get {
				return "Alpha Index Trades";
			}
		}
		public override void UpdatePotentialTaxSaving( Solution solution, Solution preSolution ) {
			// When Distribute is below MinAlchemyCon the route reports no saving. Otherwise every
			// cost of the route, the original corporation tax and SubPotentialCal of the
			// comparison solution are subtracted.
			int deduct6 = OriginalCorporationTax();
			if( Page.Distribute >= Page.MinAlchemyCon ) {
				solution.PotentialTaxSaving = Math.Round( -solution.LessCorporationTax - solution.LessThirdPartyFees - solution.AdditionalPersonalTax - solution.ThirdPartyPersonalFees - deduct6 - SubPotentialCal( preSolution ) );
			} else {
				solution.PotentialTaxSaving = 0.0;
			}
		}
		public override Solution CalculateSolution() {
			Solution solution = base.CalculateSolution();

			solution.LessThirdPartyFees = EOFFTP6();
			solution.LessHedgeFundTrade = AFD6();
			// Profit is reduced by employer NIC, the company fee and the trade amount before CT6
			// is applied.
			solution.RevisedProfitChareableToCorporationTax = solution.ExistingProfitChareableToCorporationTax - (solution.LessEmployersNIC + solution.LessThirdPartyFees + solution.LessHedgeFundTrade);
			solution.LessCorporationTax = CT6();
			solution.RetainedProfit = solution.RevisedProfitChareableToCorporationTax - solution.LessCorporationTax;
			solution.EffectiveRateOfPersonalTax = EPTR6();
			solution.AdditionalPersonalTax = EIT6();
			solution.ThirdPartyPersonalFees = TPPF6();
			solution.NetAmountRecieved = solution.LessHedgeFundTrade - solution.AdditionalPersonalTax - solution.ThirdPartyPersonalFees;
			solution.EffectiveTaxRateOnExtractionIncludingFees = ETROE6();
			return solution;
		}
		/// <summary>
		/// Settings!$B$31
		/// </summary>
		internal int EOFFTP6() //Less: Third Party Service Charge
		{
			//Settings!$B$31=IF((B6)>Settings!B32;IF((B6)*(Settings!B30+Settings!B29)>(Settings!B30+Settings!B29)*Settings!B32;(B6)*(Settings!B30+Settings!B29);(Settings!B30+Settings!B29)*Settings!B32);0)
			
			if( AvailableForDistribution6 > Page.MinAlchemyCon ) {
				// The company fee rate is AlchemyCo, plus AlchemyCoFin when finance is included.
				// The fee is rate times the available amount, with rate times MinAlchemyCon as its
				// floor, and zero when the available amount does not exceed MinAlchemyCon. For
				// example, 100000 available at a rate of 0.05 gives 5000.
				if( Page.DataEntry.AchemyDirectIncludeFinance ) {
					if( AvailableForDistribution6 > Page.MinAlchemyCon ) {
						if( AvailableForDistribution6 * (Page.AlchemyCo + Page.AlchemyCoFin) > (Page.AlchemyCo + Page.AlchemyCoFin) * Page.MinAlchemyCon ) {
							return (int)Math.Round( AvailableForDistribution6 * (Page.AlchemyCo + Page.AlchemyCoFin) );
						} else {
							return (int)Math.Round( (Page.AlchemyCo + Page.AlchemyCoFin) * Page.MinAlchemyCon );
						}
					} else {
						return 0;
					}
				} else {
					if( AvailableForDistribution6 > Page.MinAlchemyCon ) {
						if( AvailableForDistribution6 * Page.AlchemyCo > Page.AlchemyCo * Page.MinAlchemyCon ) {
							return (int)Math.Round( AvailableForDistribution6 * Page.AlchemyCo );
						} else {
							return (int)Math.Round( Page.AlchemyCo * Page.MinAlchemyCon );
						}
					} else {
						return 0;
					}
				}
			} else {
				return 0;
			}
		}
		/// <summary>
		/// In net mode the company fee comes out of Distribute; in gross mode Distribute is used
		/// whole.
		/// </summary>
		internal int AFD6()//Y1		amount for distribution
		{
			//`=B6-Settings!$B$31

			if( !Page.DataEntry.GrossDistribution )
				return (int)Math.Round( Page.Distribute - EOFFTP6() );
			else
				return (int)Math.Round( Page.Distribute );
		}
		/// <summary>
		/// The profit left for corporation tax after the company fee and the trade amount.
		/// </summary>
		internal int TP6() //tax charge
		//=K5-Settings!$B$31-B4
		{
			return (int)Math.Round( Page.PCTCT - EOFFTP6() - AFD6() );
		}
		/// <summary>
		/// CT6
		/// </summary>
		internal int CT6()
		//`=K5-Settings!$B$31-B4
		{
			// Uses the same three bands as the other routes but on TP6, working the lower two
			// bands in single precision before rounding.
			double DH8 = 0.0;
			if( TP6() >= Page.CTProfitBig ) {
				DH8 = TP6() * Page.CTFull;
			} else {
				if( TP6() < Page.CTProfitSmall ) {
					DH8 = System.Convert.ToSingle( TP6() * System.Convert.ToSingle( Page.CTSmall ) );
				} else {
					double DH8_Multi = 0.0;
					DH8_Multi = TP6() * System.Convert.ToSingle( Page.CTFull );

					double DH8_Deducted = 0.0;
					DH8_Deducted = System.Convert.ToSingle( Page.CTProfitBig ) - TP6();

					double DH8_MarginRi = 0.0;
					DH8_MarginRi = DH8_Deducted * System.Convert.ToSingle( Page.CTMargFrac );

					DH8 = DH8_Multi - DH8_MarginRi;
				}
			}
			return (int)Math.Round( DH8, 0 );
		}
		internal double EIT6() //Additional Personal Tax
		{
			double total = 0.0;
			foreach( Director director in Page.DataEntry.Directors ) {
				// Adds the director's share of the trade amount, scaled by PerContractVal, to
				// their income; the tax difference is the extra personal tax.
				double I18 = AFD6() * director.GetPercentageOfShares() * Page.PerContractVal;
				double DG27 = CalculationOfIncomeTax( (director.SalaryAlreadyPaid + director.OtherTaxableIncome + I18), 2 );
				double DG26 = CalculationOfIncomeTax( director.SalaryAlreadyPaid + director.OtherTaxableIncome, 2 );
				total += (DG27 - DG26);
			}
			return total;
		}
		/// <summary>
		/// TPPF6
		/// </summary>
		/// <returns>Third charge in relation to 6</returns>
		internal double TPPF6()
		//`=IF((AFD)>0;IF(Distribution Out!$C$34=0;Settings!$B$30*J8;
		//IF(J8>(Settings!$B$30*(K7));J8*Settings!$B$30;(K7)*Settings!$B$30));0)
		{
			// Each director pays AlchemyInd on their rounded share of AFD6, or on MinAlchemyCon
			// when the share does not exceed it. With AlchemyInd 0.02, MinAlchemyCon 10000 and a
			// share of 6000, the fee is 200.
			if( AFD6() > 0 ) {
				double J8_Multi = 0.0;

				IList<Director> directors = this.Page.DataEntry.Directors;
				for( int j = 0; j < directors.Count; j++ ) {
					Director director = directors[j];
					int J8 = (int)Math.Round( AFD6() * director.GetPercentageOfShares(), 0 ); //mulitple by the Directors percentage
					if( J8 > Page.MinAlchemyCon ) {
						J8_Multi += Page.AlchemyInd * J8;
					} else {
						J8_Multi += Page.MinAlchemyCon * Page.AlchemyInd;
					}
				}
				return J8_Multi;
			} else {
				return 0.0;
			}
		}
		internal double EPTR6() //effective personal tax rate
		//`=(I8+J9)/I1
		{
			if( AFD6() > 0 ) {
				// Personal tax plus individual fees, over the trade amount, to four decimals.
				return (float)Math.Round( (EIT6() + TPPF6()) / AFD6(), 4 );
			} else {
				return 0.0;
			}
		}
		internal double ETROE6() //effective tax rate on extraction, including fees  
		{
			// CTIDN2 is subtracted as a CT offset. When AFD6 is 0 the rate is 0.
			if( AFD6() == 0 )
				return 0.0;
			// The numerator adds corporation tax, personal tax and both kinds of fee.
			return (float)Math.Round( ( CT6() + EIT6() + EOFFTP6() - CTIDN2() + TPPF6()) / AFD6(), 4 );
		}
		public int AvailableForDistribution6 {
			get {
				
				//=IF(Distribution Out!$C$34=0;0;
				//	IF(
				//	B5=0;0;
				//	IF(
				//	Settings!B37=1;
				//	B5;
				//	IF(
				//		IF(Settings!$B$43=1;((Settings!B30+Settings!B29)/(1+Settings!B30+Settings!B29))*(B5)>(Settings!B32*(Settings!B30+Settings!B29));
				//		Settings!$B$30/(1+Settings!$B$30)*B6>Settings!$B$30*Settings!$B$32);
				//		ROUND((((Settings!B30+Settings!B29)/(1+Settings!B30+Settings!B29))*(B5));0);
				//		ROUND(((Settings!B30/(1+Settings!B30))*(B5));0))))))
				if( Convert.ToInt32( Page.Distribute ) == 0 ) { return 0; }
				// In gross mode the whole of Distribute is available.
				if( Page.DataEntry.GrossDistribution )
				{
					return (int)Math.Round( Page.Distribute );
				} else {
					// Net mode treats Distribute as including the fee, so the fee is rate/(1 +
					// rate) of it, floored at MinAlchemyCon times rate. For example, Distribute
					// 105000 at rate 0.05 gives a fee of 5000 and 100000 available.
					double DFee = 0.0;
					if( Page.DataEntry.AchemyDirectIncludeFinance ) {
						#region	//I13/(1+I13)*E2
						// This branch uses Distribute rounded to an int by Convert.ToInt32; the
						// other branch uses it unrounded.
						if( (Page.AlchemyCo + Page.AlchemyCoFin) / (1.0 + Page.AlchemyCo + Page.AlchemyCoFin) * Convert.ToInt32( Page.Distribute ) > Page.MinAlchemyCon * (Page.AlchemyCo + Page.AlchemyCoFin) ) {
							DFee = (Page.AlchemyCo + Page.AlchemyCoFin) / (1.0 + Page.AlchemyCo + Page.AlchemyCoFin) * Convert.ToInt32( Page.Distribute );
						} else {
							DFee = Page.MinAlchemyCon * (Page.AlchemyCo + Page.AlchemyCoFin);
						}
						#endregion
					} else { //I13/(1+I13)*B5
						if( Page.AlchemyCo / (1.0 + Page.AlchemyCo) * Page.Distribute > Page.MinAlchemyCon * Page.AlchemyCo ) {
							DFee = Page.AlchemyCo / (1.0 + Page.AlchemyCo) * Page.Distribute;
						} else {
							DFee = Page.MinAlchemyCon * Page.AlchemyCo;
						}
					}
					return (int)Math.Round( Page.Distribute - DFee, 0 );
				}
			}
		}

	}
}
