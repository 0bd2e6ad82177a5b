/*
 * Builds the text and table replacement fields for a detailed bonus working, using figures from
 * SolutionBonusFomulas (created from the page) and rate and band values read from Page.
 * GenerateFields returns a jagged array with company-level fields in slot 0, one field set per
 * director after it, and a summary table in the last slot. Each director's extra income tax, extra
 * NIC and net amount come back through out parameters. They are gathered by position and then
 * totalled in CreateSummaryFields. Values are rendered with the inherited Format and FormatPercent
 * helpers.
 */
using System;
using System.Collections.Generic;
using App.RP.Common.Externals;
using App.RP.Common.RemunerationCalculations.RPEngine1.YourSolutions;
using Lib.Common.PDF;
using Lib.Common.Pages;

namespace App.RP.Common.RemunerationCalculations.RPEngine1.DetailedWorkings
{
	class DetailedBonus : BaseDetailed
	{
		/// <summary>
		/// Built once in the constructor from the same page. It supplies the company figures, each
		/// director's gross bonus and each director's extra NIC.
		/// </summary>
		private SolutionBonusFomulas _formulas;

		public DetailedBonus(ClientPage clientPage, Pages.IllustrationPage page, string currencySymbol) :base(clientPage, page, currencySymbol)
		{
			_formulas = new SolutionBonusFomulas(page);
			
		}



		/// <summary>
		/// Slot 0 is assigned only after the loop and the summary are built, but nothing depends on
		/// that order. result and summaries are sized from Page.Directors while the loop walks
		/// Page.DataEntry.Directors, so the two counts must match or indexing goes out of range.
		/// </summary>
		public override ReplacementField[][] GenerateFields()
		{
			var result = new ReplacementField[Page.Directors + 2][];

			var masterFields = CreateMasterFields();

			var fieldIndex = 0;
			var summaries = new double[Page.Directors][];

			// fieldIndex is the director's position, so director k fills result[k + 1] and
			// summaries[k]. CreateSummaryFields pairs names with figures by this same position.
			foreach (Director director in Page.DataEntry.Directors)
			{
				double e54, e56, e58;
				var fields = CreateDirectorFields(director, fieldIndex, out e54, out e56, out e58);
				result[1 + fieldIndex] = fields;
				// The order is extra income tax, extra NIC, net amount, and CreateSummaryFields
				// reads it in that order.
				summaries[fieldIndex] = new [] { e54, e56, e58 };
				++fieldIndex;
			}

			var summaryFields  = CreateSummaryFields(summaries);
			result[Page.Directors + 1] = summaryFields;

			result[0] = masterFields;

			return result;
		}

		/// <summary>
		/// PBDS1 is reduced by LDS1, LENW1, LB2(-1) and LEN2, each negated so it shows as a
		/// deduction, to reach E13. E13 is then split across three profit bands, a rate is applied
		/// to each band, and the total charge is taken off.
		/// </summary>
		private ReplacementField[] CreateMasterFields()
		{
			var E6 = _formulas.PBDS1();
			var E7 = - _formulas.LDS1();
			var E8 = - _formulas.LENW1();
			var E9 = E6 + E7 + E8;
			var E11 = - _formulas.LB2(-1);
			var E12 = - _formulas.LEN2();
			var E13 = E9 + E11 + E12;
			// I6 is the part of E13 up to CTProfitSmall, I7 the part between CTProfitSmall and
			// CTProfitBig, and I8 the excess above CTProfitBig. For example, with CTProfitSmall
			// 300, CTProfitBig 1500 and E13 1000, this gives 300, 700 and 0. When CTProfitSmall is
			// at most CTProfitBig, I10 equals E13. A negative E13 lands entirely in I6, which
			// makes L15 negative.
			var I6 = Math.Min(E13, Page.CTProfitSmall);
			var I7 = Math.Min(Math.Max(E13 - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);
			var I8 = Math.Max(E13 - Page.CTProfitBig, 0);
			var I10 = I6 + I7 + I8;
			// Each band has its own rate: CTSmall for the lowest, MRTaxRate for the middle and
			// CTFull for the top. They are shown as percentages.
			var K6 = Page.CTSmall;
			var K7 = Page.MRTaxRate;
			var K8 = Page.CTFull;
			var L6 = I6 * K6;
			var L7 = I7 * K7;
			var L8 = I8 * K8;
			var L15 = L6 + L7 + L8;
			// The charge is negated so that E16 reads as E13 after the deduction.
			var E15 = -L15;
			var E16 = E13 + E15;

			var fields = new[]
			{
				new ReplacementField("<BusinessName>", false, 
					new ParaReplacementFieldSection("", ClientPage.Name)), 

				new ReplacementField("<Formulas13E6>", false, 
					new ParaReplacementFieldSection("", Format(E6))), 

				new ReplacementField("<Formulas13E7>", false, 
					new ParaReplacementFieldSection("", Format(E7))), 

				new ReplacementField("<Formulas13E8>", false, 
					new ParaReplacementFieldSection("", Format(E8))), 

				new ReplacementField("<Formulas13E9>", false, 
					new ParaReplacementFieldSection("", Format(E9))), 

				new ReplacementField("<Formulas13E11>", false, 
					new ParaReplacementFieldSection("", Format(E11))), 

				new ReplacementField("<Formulas13E12>", false, 
					new ParaReplacementFieldSection("", Format(E12))), 

				new ReplacementField("<Formulas13E13>", false, 
					new ParaReplacementFieldSection("", Format(E13))), 

				new ReplacementField("<Formulas13E15>", false, 
					new ParaReplacementFieldSection("", Format(E15))), 

				new ReplacementField("<Formulas13E16>", false, 
					new ParaReplacementFieldSection("", Format(E16))), 

				new ReplacementField("<currency>", false, 
					new ParaReplacementFieldSection("", CurrencySymbol)), 

				new ReplacementField("<Formulas13I6>", false, 
					new ParaReplacementFieldSection("", Format(I6))), 

				new ReplacementField("<Formulas13I7>", false, 
					new ParaReplacementFieldSection("", Format(I7))), 

				new ReplacementField("<Formulas13I8>", false, 
					new ParaReplacementFieldSection("", Format(I8))), 

				new ReplacementField("<Formulas13I10>", false, 
					new ParaReplacementFieldSection("", Format(I10))), 

				new ReplacementField("<Formulas13K6>", false, 
					new ParaReplacementFieldSection("", FormatPercent(K6))), 

				new ReplacementField("<Formulas13K7>", false, 
					new ParaReplacementFieldSection("", FormatPercent(K7))), 

				new ReplacementField("<Formulas13K8>", false, 
					new ParaReplacementFieldSection("", FormatPercent(K8))), 

				new ReplacementField("<Formulas13L6>", false, 
					new ParaReplacementFieldSection("", Format(L6))), 

				new ReplacementField("<Formulas13L7>", false, 
					new ParaReplacementFieldSection("", Format(L7))), 

				new ReplacementField("<Formulas13L8>", false, 
					new ParaReplacementFieldSection("", Format(L8))), 

				new ReplacementField("<Formulas13L15>", false, 
					new ParaReplacementFieldSection("", Format(L15)))
			};

			return fields;
		}

		/// <summary>
		/// The before-tax fields and A32 come from GenerateBeforeTaxFields. This method appends the
		/// bonus workings to them and reports extra tax as the banded total D66 minus A32.
		/// </summary>
		private ReplacementField[] CreateDirectorFields(Director director, int index, out double e54, out double e56, out double e58)
		{
			double A32;
			var result = GenerateBeforeTaxFields(director, out A32);

			

			var C11 = _formulas.GrossBonus(director, Page.Distribute);

			var D17 = director.SalaryAlreadyPaid + director.OtherTaxableIncome;
			var D27 = D17 + C11;
			var D40 = D27;
			// Below AllAdd, ITPA is deducted in full. Above it, the deduction shrinks by half the
			// excess and never goes below zero. For example, ITPA 1000, AllAdd 10000 and D40 10600
			// give -(1000 - 300) = -700, and from AllAdd + 2 × ITPA upward D59 is 0.
			var D59 = -(D40 < Page.AllAdd ? Page.ITPA : Page.ITPA - Math.Min((D40 - Page.AllAdd) / 2, Page.ITPA));
			// Floored at zero, so a deduction larger than the income cannot produce negative
			// banded amounts.
			var D60 = Math.Max(D40 + D59, 0);
			// D60 is split into C62 up to ITHighBand, C63 up to ITAddBand and C64 above ITAddBand,
			// and the three parts sum back to D60. For example, ITHighBand 100, ITAddBand 500 and
			// D60 600 give 100, 400 and 100.
			var C62 = Math.Min(D60, Page.ITHighBand);
			var C63 = Math.Min(D60 - C62, Page.ITAddBand - Page.ITHighBand);
			var C64 = D60 > Page.ITAddBand ? D60 - Page.ITAddBand : 0;
			var D62 = Page.ITBasic * C62;
			var D63 = Page.ITHigher * C63;
			var D64 = Page.ITAdd * C64;
			var D66 = D62 + D63 + D64;
			// The net amount e58 is the gross bonus less both the extra tax and the extra NIC.
			e54 = D66 - A32;
			e56 = _formulas.CalExtraEmployeeNIC(director);
			e58 = C11 - e54 - e56;

			// Only the first director's set carries the heading, so it appears once across all
			// directors.
			var sectionTitle = index == 0 ? "Personal tax liabilities on bonus" : "";
			// The token names differ from the variable names: C29, C22 and C31 carry e54, e56 and
			// e58. These tokens must stay in step with the template, not the variables.
			var fields = new[]
			{
				

				new ReplacementField("<SectionTitle>", false, 
					new ParaReplacementFieldSection("", sectionTitle)),

				new ReplacementField("<FormulasC11>", false, 
					new ParaReplacementFieldSection("", Format(C11))),

				new ReplacementField("<FormulasD59>", false, 
					new ParaReplacementFieldSection("", Format(D59))),

				new ReplacementField("<FormulasD60>", false, 
					new ParaReplacementFieldSection("", Format(D60))),

				new ReplacementField("<FormulasC62>", false, 
					new ParaReplacementFieldSection("", Format(C62))),

				new ReplacementField("<FormulasC63>", false, 
					new ParaReplacementFieldSection("", Format(C63))),

				new ReplacementField("<FormulasC64>", false, 
					new ParaReplacementFieldSection("", Format(C64))),

				new ReplacementField("<FormulasD62>", false, 
					new ParaReplacementFieldSection("", Format(D62))),

				new ReplacementField("<FormulasD63>", false, 
					new ParaReplacementFieldSection("", Format(D63))),

				new ReplacementField("<FormulasD64>", false, 
					new ParaReplacementFieldSection("", Format(D64))),

				new ReplacementField("<FormulasD66>", false, 
					new ParaReplacementFieldSection("", Format(D66))),

				new ReplacementField("<FormulasC29>", false, 
					new ParaReplacementFieldSection("", Format(e54))),

				new ReplacementField("<FormulasC22>", false, 
					new ParaReplacementFieldSection("", Format(e56))),

				new ReplacementField("<FormulasC31>", false, 
					new ParaReplacementFieldSection("", Format(e58)))
			};

			// The bonus fields go after the before-tax fields in each director's set.
			result.AddRange(fields);

			return result.ToArray();
		}

		/// <summary>
		/// The table has Page.Directors + 2 rows and 4 columns. Row 0 holds the headers, with cell
		/// (0,0) left unset, then there is one row per director and a final totals row.
		/// </summary>
		private ReplacementField[] CreateSummaryFields(double[][] summaries)
		{
			TableReplacementFieldSection table = new TableReplacementFieldSection(Page.Directors + 2, 4);

			table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Right);
			table[0, 2] = new TableReplacementFieldSectionCell("Extra employees NIC", true, TableReplacementFieldSectionCell.CellAlignment.Right);
			table[0, 3] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Right);
			// The tint is applied to every figure cell and to the whole totals row, but not to the
			// headers or director names.
			Color tintColor = TintColor;

			double grandIncome = 0;
			double grandContribution = 0;
			double grandNet = 0;

			// Figures are paired with names by index, and the grand totals are accumulated in the
			// same pass.
			for (int index = 0; index < Page.DataEntry.Directors.Length; ++index)
			{
				var director = Page.DataEntry.Directors[index];
				var summary = summaries[index];
				var income = summary[0];
				var ernic = summary[1];
				var net = summary[2];

				table[index + 1, 0] = new TableReplacementFieldSectionCell(
					director.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);
				table[index + 1, 1] = new TableReplacementFieldSectionCell(
					Format(income), true, TableReplacementFieldSectionCell.CellAlignment.Right, tintColor);

				table[index + 1, 2] = new TableReplacementFieldSectionCell(
					Format(ernic), true, TableReplacementFieldSectionCell.CellAlignment.Right, tintColor);

				table[index + 1, 3] = new TableReplacementFieldSectionCell(
					Format(net), true, TableReplacementFieldSectionCell.CellAlignment.Right, tintColor);

				grandIncome += income;
				grandContribution += ernic;
				grandNet += net;
			}

			table[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell(
				"Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, tintColor);
			table[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(
				Format(grandIncome), true, TableReplacementFieldSectionCell.CellAlignment.Right, tintColor);
			table[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(
				Format(grandContribution), true, TableReplacementFieldSectionCell.CellAlignment.Right, tintColor);
			table[Page.Directors + 1, 3] = new TableReplacementFieldSectionCell(
				Format(grandNet), true, TableReplacementFieldSectionCell.CellAlignment.Right, tintColor);


			// BusinessName and currency are repeated here so the summary section has its own
			// copies, separate from the master fields.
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
