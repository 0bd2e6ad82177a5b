/*
 * Builds the replacement fields for a detailed dividend working and follows the same layout as the
 * bonus version: company fields first, one field set per director, then a summary table. The
 * company figure skips the two extra deductions the bonus version applies, goes through the same
 * three profit bands, and then also takes off AFD3. Each director's dividend is placed into bands
 * around ITHighBand and ITAddBand, and each band's tax is rounded to whole units. Only extra
 * income tax and net amount are passed back for the summary, so the table has three columns.
 */
using System;
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions;
using Lib.Common.PDF;
using Lib.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine1.DetailedWorkings
{
	class DetailedDividend : BaseDetailed
	{
		/// <summary>
		/// Built once from the page. It supplies the company figures and each director's dividend
		/// and allowance.
		/// </summary>
		private SolutionDividendFomulas _formulas;

		public DetailedDividend(ClientPage clientPage, Pages.IllustrationPage page, string currencySymbol) : base(clientPage, page, currencySymbol)
		{
			_formulas = new SolutionDividendFomulas(page);
		}

		/// <summary>
		/// The summaries hold two values per director, extra income tax then net amount. As with
		/// result, they are sized from Page.Directors but filled by walking
		/// Page.DataEntry.Directors.
		/// </summary>
		public override ReplacementField[][] GenerateFields()
		{
			var result = new ReplacementField[Page.Directors + 2][];

			var masterFields = CreateMasterFields();

			var fieldIndex = 0;
			var summaries = new double[Page.Directors][];

			foreach (Director director in Page.DataEntry.Directors)
			{
				double e58, e60;
				var fields = CreateDirectorFields(director, fieldIndex, out e58, out e60);
				result[1 + fieldIndex] = fields;
				summaries[fieldIndex] = new[] { e58, e60 };
				++fieldIndex;
			}

			var summaryFields = CreateSummaryFields(summaries);
			result[Page.Directors + 1] = summaryFields;

			result[0] = masterFields;

			return result;
		}

		private ReplacementField[] CreateMasterFields()
		{
			var E6 = _formulas.PBDS1();
			var E7 = - _formulas.LDS1();
			var E8 = - _formulas.LENW1();
			var E9 = E6 + E7 + E8;
			// Here E13 is simply E9, because no further deductions come before the banding.
			var E13 = E9;
			// The banding works as in the bonus version, so I10 equals E13 when CTProfitSmall is
			// at most CTProfitBig. For example, CTProfitSmall 300, CTProfitBig 1500 and E13 2000
			// give 300, 1200 and 500.
			var I6 = Math.Min(E13, Page.CTProfitSmall);
			var I7 = Math.Min(Math.Max(E13 - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);
			var I8 = Math.Max(E13 - Page.CTProfitBig, 0);
			var I10 = I6 + I7 + I8;
			var K6 = Page.CTSmall;
			var K7 = Page.MRTaxRate;
			var K8 = Page.CTFull;
			var L6 = I6 * K6;
			var L7 = I7 * K7;
			var L8 = I8 * K8;
			var L15 = L6 + L7 + L8;
			var E15 = - L15;
			// AFD3 is deducted after the charge, so E17 is E13 less both.
			var E16 = -_formulas.AFD3();
			var E17 = E13 + E15 + E16;

			var fields = new[]
			{
				new ReplacementField("<BusinessName>", false, 
					new ParaReplacementFieldSection("", ClientPage.Name)), 

				new ReplacementField("<Formulas14E6>", false, 
					new ParaReplacementFieldSection("", Format(E6))), 

				new ReplacementField("<Formulas14E7>", false, 
					new ParaReplacementFieldSection("", Format(E7))), 

				new ReplacementField("<Formulas14E8>", false, 
					new ParaReplacementFieldSection("", Format(E8))), 

				new ReplacementField("<Formulas14E9>", false, 
					new ParaReplacementFieldSection("", Format(E9))), 

				new ReplacementField("<Formulas14E13>", false, 
					new ParaReplacementFieldSection("", Format(E13))), 

				new ReplacementField("<Formulas14E15>", false, 
					new ParaReplacementFieldSection("", Format(E15))), 

				new ReplacementField("<Formulas14E16>", false, 
					new ParaReplacementFieldSection("", Format(E16))), 

				new ReplacementField("<Formulas14E17>", false, 
					new ParaReplacementFieldSection("", Format(E17))), 

				new ReplacementField("<currency>", false, 
					new ParaReplacementFieldSection("", CurrencySymbol)), 

				new ReplacementField("<Formulas14I6>", false, 
					new ParaReplacementFieldSection("", Format(I6))), 

				new ReplacementField("<Formulas14I7>", false, 
					new ParaReplacementFieldSection("", Format(I7))), 

				new ReplacementField("<Formulas14I8>", false, 
					new ParaReplacementFieldSection("", Format(I8))), 

				new ReplacementField("<Formulas14I10>", false, 
					new ParaReplacementFieldSection("", Format(I10))), 

				new ReplacementField("<Formulas14K6>", false, 
					new ParaReplacementFieldSection("", FormatPercent(K6))), 

				new ReplacementField("<Formulas14K7>", false, 
					new ParaReplacementFieldSection("", FormatPercent(K7))), 

				new ReplacementField("<Formulas14K8>", false, 
					new ParaReplacementFieldSection("", FormatPercent(K8))), 

				new ReplacementField("<Formulas14L6>", false, 
					new ParaReplacementFieldSection("", Format(L6))), 

				new ReplacementField("<Formulas14L7>", false, 
					new ParaReplacementFieldSection("", Format(L7))), 

				new ReplacementField("<Formulas14L8>", false, 
					new ParaReplacementFieldSection("", Format(L8))), 

				new ReplacementField("<Formulas14L15>", false, 
					new ParaReplacementFieldSection("", Format(L15)))
			};

			return fields;
		}

		/// <summary>
		/// The before-tax fields and F32 come from GenerateBeforeTaxFields. F32 is subtracted from
		/// the summed banded tax to give the extra tax e58.
		/// </summary>
		private ReplacementField[] CreateDirectorFields(Director director, int index, out double e58, out double e60)
		{
			double F32;
			var result = GenerateBeforeTaxFields(director, out F32);

			var sectionTitle = index == 0 ? "Personal tax liabilities on dividend" : "";

			var C13 = _formulas.CalDividendGross(director);
			var C15 = _formulas.CalAllowance(director);
			var D17 = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
			// C19 equals D17 + C13 + C15, so the later expressions C19 - C13 reduce to D17 + C15.
			var C19 = director.SalaryAlreadyPaid + director.OtherTaxableIncome + C13 + C15;
			// C39 is the room left below ITHighBand after D17 + C15, floored at 0. C41 is the
			// ITHighBand-to-ITAddBand width, cut down once D17 passes ITHighBand. For example,
			// ITHighBand 100, ITAddBand 500 and D17 300 give C41 = min(200, 400) = 200.
			var C39 = Math.Max(0, Page.ITHighBand - (D17 + C15));
			var C41 = Math.Max(0, Math.Min(Page.ITAddBand - D17, Page.ITAddBand - Page.ITHighBand));
			var D36 = 0.0;
			// D36 is D17 + C15 capped at ITHighBand and floored at 0.
			if ((D17 + C15) < Page.ITHighBand )
			{
				D36 = D17 + C15;
			}
			else
			{
				D36 = Page.ITHighBand;
			}
			if ( D36 < 0 ) D36 = 0;
			// Math.Round with no midpoint option rounds halves to even, and the result is held as
			// a float. The same applies to D41, D44, D46 and D48.
			var D37 = (float)Math.Round(Page.ITBasic * D36, 0);
			var D38 = 0.0;
			// D38, the dividend taking up the room below ITHighBand, is the smaller of C13 and
			// C39.
			if (C13 < C39)
			{
				D38 = C13;
			}
			else 
			{
				D38 = C39;
			}
			var D40 = 0.0;
			// This is D17 + C15 above D36, capped at the band width and floored at 0. It is 0
			// whenever D17 + C15 is below ITHighBand, because D36 then equals D17 + C15.
			if ((C19 - C13 - D36) < (Page.ITAddBand - Page.ITHighBand))
			{
				D40 = C19 - C13 - D36;
			}
			else
			{
				D40 = Page.ITAddBand - Page.ITHighBand;
			}
			if ( D40 < 0 ) D40 = 0;
			var D41 = (float)Math.Round(Page.ITHigher * D40, 0);
			var D42 = 0.0;
			// D42, the dividend left after D38 that fits in C41, is taxed at CTDivs - 0.1.
			if ( C41 < (C13 - D38) )
			{
				D42 = C41;
			}
			else
			{
				D42 = (C13 - D38);
			}
			var D44 = (float)Math.Round((Page.CTDivs - 0.1) * D42, 0);
			double D45;
			// D45 is D17 + C15 above ITAddBand. It is 0 unless C19 exceeds ITAddBand, and a
			// negative result is floored at 0.
			if (C19 > Page.ITAddBand)
			{
				D45 = C19 - C13 - Page.ITAddBand;
			}
			else
			{
				D45 = 0;
			}
			if ( D45 < 0 ) D45 = 0;
			var D46 = (float)Math.Round(Page.ITAdd * D45, 0);
			// D47 is whatever dividend remains after D38 and D42, and it is taxed at ARDivs - 0.1.
			var D47 = C13 - D38 - D42;
			var D48 = (float)Math.Round(D47 * (Page.ARDivs - 0.1), 0);
			// D50 sums the five rounded parts. The net amount e60 is C13 × 0.9 less the extra tax
			// e58.
			var D50 = D37+D41+D44+D46+D48;
			e58 = D50 - F32;
			e60 = C13 * 0.9 - e58;

			// The token names do not match the variables: for example, <Formulas14D48> carries D36
			// and <Formulas14E48> carries D37. Both TaxAt7P5 tokens are always filled with empty
			// strings.
			var fields = new[]
			{
				new ReplacementField("<SectionTitle>", false, 
					new ParaReplacementFieldSection("", sectionTitle)), 

				new ReplacementField("<GrossDiv>", false, 
					new ParaReplacementFieldSection("", Format(C13))), 

				new ReplacementField("<Formulas14E45>", false, 
					new ParaReplacementFieldSection("", Format(C15))), 

				new ReplacementField("<Formulas14E46>", false, 
					new ParaReplacementFieldSection("", Format(C19))), 

				new ReplacementField("<Formulas14D48>", false, 
					new ParaReplacementFieldSection("", Format(D36))), 

				new ReplacementField("<Formulas14D50>", false, 
					new ParaReplacementFieldSection("", Format(D40))), 

				new ReplacementField("<Formulas14D51>", false, 
					new ParaReplacementFieldSection("", Format(D42))), 

				new ReplacementField("<Formulas14D52>", false, 
					new ParaReplacementFieldSection("", Format(D45))), 

				new ReplacementField("<Formulas14D53>", false, 
					new ParaReplacementFieldSection("", Format(D47))), 

				new ReplacementField("<TaxAt7P5Text>", false, 
					new ParaReplacementFieldSection("", "")), 

				new ReplacementField("<TaxAt7P5Amount>", false, 
					new ParaReplacementFieldSection("", "")),

				new ReplacementField("<Formulas14E48>", false, 
					new ParaReplacementFieldSection("", Format(D37))), 

				new ReplacementField("<Formulas14E50>", false, 
					new ParaReplacementFieldSection("", Format(D41))), 

				new ReplacementField("<Formulas14E51>", false, 
					new ParaReplacementFieldSection("", Format(D44))), 

				new ReplacementField("<Formulas14E52>", false, 
					new ParaReplacementFieldSection("", Format(D46))),

				new ReplacementField("<Formulas14E53>", false,
					new ParaReplacementFieldSection("", Format(D48))),

				new ReplacementField("<Formulas14E55>", false, 
					new ParaReplacementFieldSection("", Format(D50))), 

				new ReplacementField("<Formulas14E58>", false, 
					new ParaReplacementFieldSection("", Format(e58))), 

				new ReplacementField("<Formulas14E60>", false, 
					new ParaReplacementFieldSection("", Format(e60)))
			};

			// The dividend fields are appended after the before-tax fields.
			result.AddRange(fields);
			return result.ToArray();
		}


		/// <summary>
		/// The table has Page.Directors + 2 rows and 3 columns: headers, one row per director, then
		/// totals. Cell (0,0) is left unset.
		/// </summary>
		private ReplacementField[] CreateSummaryFields(double[][] summaries)
		{
			TableReplacementFieldSection table = new TableReplacementFieldSection(Page.Directors + 2, 3);

			table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Right);
			table[0, 2] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Right);

			double grandIncome = 0;
			double grandNet = 0;

			// Each name is paired with its summary by index, and the two grand totals are
			// accumulated in the same pass.
			for (int index = 0; index < Page.DataEntry.Directors.Length; ++index)
			{
				var director = Page.DataEntry.Directors[index];
				var summary = summaries[index];
				var income = summary[0];
				var net = summary[1];

				table[index + 1, 0] = new TableReplacementFieldSectionCell(
					director.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
				table[index + 1, 1] = new TableReplacementFieldSectionCell(
					Format(income), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);

				table[index + 1, 2] = new TableReplacementFieldSectionCell(
					Format(net), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);

				grandIncome += income;
				grandNet += net;
			}

			// The totals row sits at index Page.Directors + 1, so it lands just past the last
			// director only when that count matches the loop's.
			table[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell(
				"Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, TintColor);
			table[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(
				Format(grandIncome), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);
			table[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(
				Format(grandNet), true, TableReplacementFieldSectionCell.CellAlignment.Right, TintColor);

			// BusinessName and currency are repeated here so the summary section has its own
			// copies.
			var summaryFields = new[]
			{
				new ReplacementField("<BusinessName>", false, 
					new ParaReplacementFieldSection("", ClientPage.Name)),
				
				new ReplacementField("<currency>", false, 
					new ParaReplacementFieldSection("", CurrencySymbol)),

				new ReplacementField("<TableSummary>", false,
					table)
			};

			return summaryFields;
		}
	}
}
