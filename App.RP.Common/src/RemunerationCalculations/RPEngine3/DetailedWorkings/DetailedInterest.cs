/*
 * Builds the placeholder-tagged values for the detailed workings of the interest illustration.
 * GenerateFields returns the company set first, then one set per director in
 * Page.DataEntry.Directors order, then a summary table. The company set subtracts salaries,
 * employer NI and Page.Distribute from profit and splits the remainder into three corporation tax
 * bands. Each director's share of Page.Distribute is added to that director's other income and run
 * through the tapered allowance and three income tax bands. The tax above the base class's
 * before-tax figure becomes the extra tax carried into the summary, with no fee deducted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common.PDF;
using App.RP.Common.Externals;
using App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.DetailedWorkings
{
	internal class DetailedInterest: BaseDetailed
	{
		/// <summary>
		/// Created from Page in the constructor; only the company set reads it, since director
		/// shares come straight from Page.Distribute.
		/// </summary>
		private SolutionInterestFomulas _formulas;

		public DetailedInterest(Lib.Common.Pages.ClientPage clientPage, Common.Pages.IllustrationPage page, string currencySymbol)
			: base(clientPage, page, currencySymbol)
		{
			this._formulas = new SolutionInterestFomulas(Page);
		}

		public override ReplacementField[][] GenerateFields()
		{
			// Slot 0 holds the company set, slots 1 to Page.Directors hold the director sets, and
			// the final slot holds the summary.
			ReplacementField[][] datas = new ReplacementField[Page.Directors + 2][];

			ReplacementField[] master = CreateMasterFields();



			int count = 0;

			// Each entry holds the extra tax at index 0 and the net amount at 1. It is sized by
			// Page.Directors but filled per DataEntry director, so that list must not be longer.
			double[][] summaries = new double[Page.Directors][];

			foreach (Director director in Page.DataEntry.Directors)
			{
				double personalTaxOnInterest, netAmountTheyReceive;

				ReplacementField[] fields = CreateDirectorFields(director, count
					, out personalTaxOnInterest, out netAmountTheyReceive);

				datas[1 + count] = fields;

				summaries[count] = new double[] { personalTaxOnInterest, netAmountTheyReceive };

				count++;
			}

			ReplacementField[] summary = CreateSummaryFields(summaries);

			datas[Page.Directors + 1] = summary;

			datas[0] = master;

			return datas;
		}

		private ReplacementField[] CreateMasterFields()
		{

			double profitBeforeDirectorRemuneration = _formulas.PBDS1();

			double lessDirectorSalary = -_formulas.LDS1();

			double directorsEmployersNI = -_formulas.LENW1();

			double profitBeforeDistribution = profitBeforeDirectorRemuneration + lessDirectorSalary + directorsEmployersNI;

			// The same Page.Distribute amount is shared among directors in CreateDirectorFields,
			// so what the company deducts equals what directors are taxed on when their share
			// factors add up to one.
			double lessDistribution = -Page.Distribute;

			double taxableProfitBeforeReinvestmentRelief = profitBeforeDistribution + lessDistribution;


			// With band bounds of 50,000 and 250,000, a profit of 120,000 gives 50,000 small,
			// 70,000 marginal and 0 large. A loss stays whole in the small band as a negative
			// amount, which makes the tax negative too.
			double taxableSmall = Math.Min(taxableProfitBeforeReinvestmentRelief, Page.CTProfitSmall);

			double taxableMarginal = Math.Min(Math.Max(taxableProfitBeforeReinvestmentRelief - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);

			double taxableLarge = Math.Max(taxableProfitBeforeReinvestmentRelief - Page.CTProfitBig, 0);

			// Matches taxableProfitBeforeReinvestmentRelief whenever CTProfitBig is not below
			// CTProfitSmall, because the bands partition it.
			double finalCalculation = taxableSmall + taxableMarginal + taxableLarge;

			double smallRate = Page.CTSmall;

			double marginalRate = Page.MRTaxRate;

			double largeRate = Page.CTFull;


			double taxOnSmall = taxableSmall * smallRate;

			double taxOnMarginal = taxableMarginal * marginalRate;

			double taxOnLarge = taxableLarge * largeRate;

			double totalTax = taxOnSmall + taxOnMarginal + taxOnLarge;

			// Negated so that adding it to taxable profit gives the after-tax figure.
			double underR26 = -totalTax;

			double afterTaxProfitPreRetainedProfit = taxableProfitBeforeReinvestmentRelief + underR26;


			ReplacementField[] fields = new ReplacementField[]{
				new ReplacementField ("<BusinessName>", false, new ParaReplacementFieldSection ("", ClientPage.Name)),
				new ReplacementField ("<Formulas15E6>", false, new ParaReplacementFieldSection ("", Format (profitBeforeDirectorRemuneration))),
				new ReplacementField ("<Formulas15E7>", false, new ParaReplacementFieldSection ("", Format (lessDirectorSalary))),
				new ReplacementField ("<Formulas15E8>", false, new ParaReplacementFieldSection ("", Format (directorsEmployersNI))),
				new ReplacementField ("<Formulas15E9>", false, new ParaReplacementFieldSection ("", Format (profitBeforeDistribution))),
				new ReplacementField ("<Formulas15E11>", false, new ParaReplacementFieldSection ("", Format (lessDistribution))),
				new ReplacementField ("<Formulas15E13>", false, new ParaReplacementFieldSection ("", Format (taxableProfitBeforeReinvestmentRelief))),
				new ReplacementField ("<Formulas15E15>", false, new ParaReplacementFieldSection ("", Format (underR26))),
				new ReplacementField ("<Formulas15E16>", false, new ParaReplacementFieldSection ("", Format (afterTaxProfitPreRetainedProfit))),

				new ReplacementField("<currency>", false, new ParaReplacementFieldSection ("", CurrencySymbol)),

				new ReplacementField ("<Formulas15I6>", false, new ParaReplacementFieldSection ("", Format (taxableSmall))),
				new ReplacementField ("<Formulas15I7>", false, new ParaReplacementFieldSection ("", Format (taxableMarginal))),
				new ReplacementField ("<Formulas15I8>", false, new ParaReplacementFieldSection ("", Format (taxableLarge))),
				new ReplacementField ("<Formulas15I10>", false, new ParaReplacementFieldSection ("", Format (finalCalculation))),

				new ReplacementField ("<Formulas15K6>", false, new ParaReplacementFieldSection ("", FormatPercent (smallRate))),
				new ReplacementField ("<Formulas15K7>", false, new ParaReplacementFieldSection ("", FormatPercent (marginalRate))),
				new ReplacementField ("<Formulas15K8>", false, new ParaReplacementFieldSection ("", FormatPercent (largeRate))),

				new ReplacementField ("<Formulas15L6>", false, new ParaReplacementFieldSection ("", Format (taxOnSmall))),
				new ReplacementField ("<Formulas15L7>", false, new ParaReplacementFieldSection ("", Format (taxOnMarginal))),
				new ReplacementField ("<Formulas15L8>", false, new ParaReplacementFieldSection ("", Format (taxOnLarge))),
				new ReplacementField ("<Formulas15L15>", false, new ParaReplacementFieldSection ("", Format (totalTax)))
			};

			return fields;
		}


		/// <summary>
		/// Builds on the base before-tax fields and returns the tax increase the interest causes
		/// and what the director keeps. The index only controls the heading.
		/// </summary>
		private ReplacementField[] CreateDirectorFields(Director director, int index
			, out double personalTaxOnInterest, out double netAmountTheyReceive)
		{
			double taxBeforeInterest = 0.0;

			// The returned list already holds the base fields; this method's fields are appended
			// after them.
			List<ReplacementField> fields = GenerateBeforeTaxFields(director, out taxBeforeInterest);



			// Printed only in the first director's set, so the heading appears once.
			string sectionTitle = (index == 0) ? "Personal tax liabilities on interest" : "";

			// Added to income in full, with no per-contract scaling; for example, 80,000 at a
			// share factor of 0.25 gives 20,000.
			double availableDistribution = (Page.Distribute) * director.GetPercentageOfShares();

			int round = 2;

			double taxableIncome = 0.0;

			double netTotal = 0.0;

			double taxableIncomeTotal = director.SalaryAlreadyPaid + director.OtherTaxableIncome + availableDistribution;



			double lessAmount = 0.0;

			// The allowance shrinks by half of any income above AllAdd until it reaches zero. With
			// ITPA at 10,000 and AllAdd at 100,000, an income of 104,000 leaves 10,000 − 2,000 =
			// 8,000.
			if (taxableIncomeTotal < Page.AllAdd)
			{
				lessAmount = Page.ITPA;
			}
			else
			{
				if ((taxableIncomeTotal - Page.AllAdd) / 2.0 < Page.ITPA)
				{
					lessAmount = Page.ITPA - (taxableIncomeTotal - Page.AllAdd) / 2.0;
				}
				else
				{
					lessAmount = Page.ITPA - Page.ITPA;
				}
			}

			// Made negative regardless of what the branches gave, so the sum below subtracts it.
			lessAmount = 0.0 - Math.Abs(lessAmount);

			double taxableAmount = taxableIncomeTotal + lessAmount;

			// Prevents a negative amount when the allowance exceeds the income.
			if (taxableAmount < 0)
			{
				taxableAmount = 0.0;
			}



			// With ITHighBand at 40,000 and ITAddBand at 150,000, a taxable amount of 60,000 gives
			// 40,000 basic, 20,000 higher and 0 additional.
			double basicTaxableAmount = 0.0;

			if (taxableAmount < Page.ITHighBand)
			{
				basicTaxableAmount = taxableAmount;
			}
			else
			{
				basicTaxableAmount = Page.ITHighBand;
			}

			// The tax is rounded to two places and then narrowed to float, keeping about seven
			// significant digits, before it returns to double.
			double basicTaxAmount = (float)Math.Round(Page.ITBasic * basicTaxableAmount, round);


			double higherTaxableAmount = 0.0;

			// Caps the higher band at the gap between the two thresholds.
			if (taxableAmount - basicTaxableAmount < Page.ITAddBand - Page.ITHighBand)
			{
				higherTaxableAmount = taxableAmount - basicTaxableAmount;
			}
			else
			{
				higherTaxableAmount = Page.ITAddBand - Page.ITHighBand;
			}

			double higherTaxAmount = (float)Math.Round(Page.ITHigher * higherTaxableAmount, round);


			double addTaxableAmount = 0.0;

			// The comparison is strict, so an amount exactly at ITAddBand adds nothing here.
			if (taxableAmount > Page.ITAddBand)
			{
				addTaxableAmount = taxableAmount - Page.ITAddBand;
			}
			else
			{
				addTaxableAmount = 0.0;
			}

			double addTaxAmount = (float)Math.Round(Page.ITAdd * addTaxableAmount, round);


			taxableIncome = basicTaxableAmount + higherTaxableAmount + addTaxableAmount;

			netTotal = basicTaxAmount + higherTaxAmount + addTaxAmount;

			// Only the extra tax above what taxBeforeInterest already covers is counted
			// against this interest.
			double E54 = netTotal - taxBeforeInterest;

			personalTaxOnInterest = E54;

			// The net amount is the share less only the extra tax; no third-party fee applies
			// here. For example, 20,000 less 6,000 is 14,000.
			netAmountTheyReceive = availableDistribution - E54;


			ReplacementField[] moreFields = new ReplacementField[]{
				new ReplacementField ("<SectionTitle>", false, new ParaReplacementFieldSection ("", sectionTitle)),

				new ReplacementField ("<Formulas15E41>", false, new ParaReplacementFieldSection ("", Format (availableDistribution))),

				new ReplacementField ("<Formulas15E44>", false, new ParaReplacementFieldSection ("", Format (lessAmount))),
				new ReplacementField ("<Formulas15E45>", false, new ParaReplacementFieldSection ("", Format (taxableAmount))),


				new ReplacementField ("<Formulas15D47>", false, new ParaReplacementFieldSection ("", Format (basicTaxableAmount))),
				new ReplacementField ("<Formulas15D48>", false, new ParaReplacementFieldSection ("", Format (higherTaxableAmount))),
				new ReplacementField ("<Formulas15D49>", false, new ParaReplacementFieldSection ("", Format (addTaxableAmount))),

				new ReplacementField ("<Formulas15E47>", false, new ParaReplacementFieldSection ("", Format (basicTaxAmount))),
				new ReplacementField ("<Formulas15E48>", false, new ParaReplacementFieldSection ("", Format (higherTaxAmount))),
				new ReplacementField ("<Formulas15E49>", false, new ParaReplacementFieldSection ("", Format (addTaxAmount))),


				new ReplacementField ("<Formulas15E51>", false, new ParaReplacementFieldSection ("", Format (netTotal))),

				new ReplacementField ("<Formulas15E54>", false, new ParaReplacementFieldSection ("", Format (E54))),
				new ReplacementField ("<Formulas15E57>", false, new ParaReplacementFieldSection ("", Format (netAmountTheyReceive))),
			};

			fields.AddRange(moreFields);

			return fields.ToArray();
		}


		private ReplacementField[] CreateSummaryFields(double[][] summaries)
		{
			// Three columns (name, extra tax, net amount) and Page.Directors + 2 rows for the
			// header, one row per director and the totals.
			TableReplacementFieldSection table = new TableReplacementFieldSection(Page.Directors + 2, 3);

			table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Center);

			table[0, 2] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Center);


			double totalpersonalTaxOnInterest = 0.0;

			double totalnetAmountTheyReceive = 0.0;
			


			for (int i = 0; i < Page.DataEntry.Directors.Length; i++)
			{
				if (summaries.Length > i)
				{
					// Rows with fewer than two figures are skipped, leaving that table row unset
					// and the totals unchanged.
					if (summaries[i].Length > 1)
					{
						Director director = Page.DataEntry.Directors[i];

						double personalTaxOnInterest = summaries[i][0];

						double netAmountTheyReceive = summaries[i][1];

						table[i + 1, 0] = new TableReplacementFieldSectionCell(director.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);

						table[i + 1, 1] = new TableReplacementFieldSectionCell(Format(personalTaxOnInterest), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);

						table[i + 1, 2] = new TableReplacementFieldSectionCell(Format(netAmountTheyReceive), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);


						totalpersonalTaxOnInterest += personalTaxOnInterest;

						totalnetAmountTheyReceive += netAmountTheyReceive;
					}
				}
			}

			// Totals sit in the last row, however many director rows were written.
			table[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell("Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, TintColor);

			table[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(Format(totalpersonalTaxOnInterest), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);

			table[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(Format(totalnetAmountTheyReceive), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);


			ReplacementField[] fields = new ReplacementField[]{
				new ReplacementField ("<BusinessName>", false, new ParaReplacementFieldSection ("", ClientPage.Name)),

				new ReplacementField("<currency>", false, new ParaReplacementFieldSection ("", CurrencySymbol)),

				new ReplacementField ("<TableSummary>", false, table),
			};

			return fields;
		}
	}
}
