/*
 * Builds the detailed-workings tables: subclasses return rows of ReplacementField, and this base
 * holds the client page, illustration page and currency symbol they share, all set once by the
 * constructor. GenerateBeforeTaxFields works out a director's income tax on salary and other
 * income alone. It returns that tax through its out parameter and as placeholder values, taking
 * the tapered allowance from PersonalAllowance as a negative deduction.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using Lib.Common;
using Lib.Common.Pages;
using Lib.Common.PDF;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.DetailedWorkings {
	abstract class BaseDetailed {

		public abstract ReplacementField[][] GenerateFields();

		protected Color TintColor {
			get { return new Color( 80, 129, 63, 1 ); }
		}
		protected ClientPage ClientPage {
			get;
			private set;
		}
		protected IllustrationPage Page {
			get;
			private set;
		}
		protected string CurrencySymbol {
			get;
			private set;
		}
		protected BaseDetailed( ClientPage clientPage, IllustrationPage page, string currencySymbol ) {
			this.ClientPage = clientPage;
			this.Page = page;
			this.CurrencySymbol = currencySymbol;
		}


		/// <summary>
		/// Splits taxable income A20 into three slices: up to ITHighBand at ITBasic, the next part
		/// up to ITAddBand at ITHigher, and anything above ITAddBand at ITAdd. For example, with
		/// ITHighBand 30000, ITAddBand 150000 and A20 160000, the slices are D30 30000, D32 120000
		/// and D34 10000.
		/// </summary>
		protected List<ReplacementField> GenerateBeforeTaxFields( Director director, out double totalTaxable ) {
			double A19 = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
			double D9 = PersonalAllowance( director );
			// D9 is zero or negative, so adding it deducts the allowance. The floor keeps every
			// band slice non-negative when the allowance exceeds income.
			double A20 = Math.Max( A19 + D9, 0 );
			double B30 = Page.ITBasic;
			double B32 = Page.ITHigher;
			double B34 = Page.ITAdd;
			double D30 = Math.Min( A20, Page.ITHighBand );
			double D32 = Math.Min( A20 - D30, Page.ITAddBand - Page.ITHighBand );
			double D34 = A20 > Page.ITAddBand ? A20 - Page.ITAddBand : 0;

			double E30 = B30 * D30;
			double E32 = B32 * D32;
			double E34 = B34 * D34;
			double E36 = E30 + E32 + E34;

			totalTaxable = E36;

			return new ReplacementField[]{ 
				new ReplacementField( "<BusinessName>", false, new ParaReplacementFieldSection( "", ClientPage.Name ) ),
				new ReplacementField("<DirectorName>", false,new ParaReplacementFieldSection("",director.Name)),
				new ReplacementField("<currency>",false,new ParaReplacementFieldSection("",CurrencySymbol)),
				new ReplacementField("<Salary>",false,new ParaReplacementFieldSection("",Format(director.SalaryAlreadyPaid))),
				new ReplacementField("<OtherIn>",false,new ParaReplacementFieldSection("",Format(director.OtherTaxableIncome))),
				new ReplacementField("<FormulasD45>", false, new ParaReplacementFieldSection("",Format(D9))),
				new ReplacementField("<FormulasD46>", false, new ParaReplacementFieldSection("",Format(A20))),

				new ReplacementField("<FormulasC48>",false,new ParaReplacementFieldSection("",Format(D30))),
				new ReplacementField("<FormulasC49>",false,new ParaReplacementFieldSection("",Format(D32))),
				new ReplacementField("<FormulasC50>",false,new ParaReplacementFieldSection("",Format(D34))),

				new ReplacementField("<FormulasD48>",false,new ParaReplacementFieldSection("",Format(E30))),
				new ReplacementField("<FormulasD49>",false,new ParaReplacementFieldSection("",Format(E32))),
				new ReplacementField("<FormulasD50>",false,new ParaReplacementFieldSection("",Format(E34))),

				new ReplacementField("<FormulasD52>",false,new ParaReplacementFieldSection("",Format(E36))),
			}.ToList();
		}


		/// <summary>
		/// Only an exact zero prints as a dash; negatives and every other value go through
		/// Helpers.Format.
		/// </summary>
		protected string Format( double price ) {
			if( price == 0 )
				return "-";
			else
				return Helpers.Format( price );
		}
		protected string FormatPercent( double value ) {
			// The P format multiplies by 100 and uses the current culture, so callers pass
			// fractions such as 0.2 for 20%.
			return value.ToString( "P" );
		}


		/// <summary>
		/// Returns the allowance as a negative amount. Above AllAdd it shrinks by half the excess
		/// and reaches zero once the excess is twice ITPA. With ITPA 10000 and AllAdd 100000,
		/// income of 110000 gives -(10000 - 5000) = -5000, and income of 120000 or more gives 0.
		/// </summary>
		public double PersonalAllowance( Director director ) {

			double I6 = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
			if( I6 < Page.AllAdd )
				return -Page.ITPA;
			else
				return -(Page.ITPA - Math.Min( (I6 - Page.AllAdd) / 2.0, Page.ITPA ));
		}
	}
}
