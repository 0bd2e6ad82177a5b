/*
 * Builds the placeholder-tagged paragraph and table values that fill the detailed workings for the
 * hedge fund illustration. GenerateFields returns one company set, then one set per director in
 * Page.DataEntry.Directors order, then a summary table. The company set subtracts the salary,
 * employer NI, AFD6 and EOFFTP6 amounts from profit and splits the rest into three corporation tax
 * bands. Each director set adds that director's share of AFD6, scaled by Page.PerContractVal, to
 * their other income. It then applies the tapered personal allowance and three income tax bands.
 * The tax above the base class's before-tax figure, the third-party fee and the net amount are
 * passed to the summary table.
 */
using System;
using System.Collections.Generic;
using Lib.Common.PDF;
using App.RP.Common.Externals;
using App.RP.Common.RemunerationCalculations.RPEngine3.YourSolutions;

namespace App.RP.Common.RemunerationCalculations.RPEngine3.DetailedWorkings
{
	internal class DetailedHedgeFund: BaseDetailed
	{
		/// <summary>
		/// Built from Page in the constructor; both the company set and every director set call
		/// AFD6 on it, for the company deduction and for each director's share.
		/// </summary>
		private SolutionHedgeFundFomulas _formulas;

		public DetailedHedgeFund(Lib.Common.Pages.ClientPage clientPage, Common.Pages.IllustrationPage page, string currencySymbol)
			: base(clientPage, page, currencySymbol)
		{
			this._formulas = new SolutionHedgeFundFomulas(Page);
		}

		public override ReplacementField[][] GenerateFields()
		{
			// Slot 0 holds the company set, slots 1 to Page.Directors hold the director sets, and
			// the last slot holds the summary.
			ReplacementField[][] datas = new ReplacementField[Page.Directors + 2][];

			ReplacementField[] master = CreateMasterFields();



			int count = 0;

			// One row of three figures per director. The loop fills one entry per item of
			// Page.DataEntry.Directors, so that list must not be longer than Page.Directors or the
			// indexing throws.
			double[][] summaries = new double[Page.Directors][];

			foreach (Director director in Page.DataEntry.Directors)
			{
				double personalTaxOnAlphaIndexTrades, thirdPartyFees, netAmountTheyReceive;

				ReplacementField[] fields = CreateDirectorFields(director, count
					, out personalTaxOnAlphaIndexTrades, out thirdPartyFees, out netAmountTheyReceive);

				datas[1 + count] = fields;

				// CreateSummaryFields reads the tax at index 0, the fee at 1 and the net amount at
				// 2, so this order must be kept.
				summaries[count] = new double[] { personalTaxOnAlphaIndexTrades, thirdPartyFees, netAmountTheyReceive };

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

			// The deductions were negated when read, so adding them subtracts; for example,
			// 500,000 profit less 40,000 salary and 5,000 NI gives 455,000.
			double profitBeforeDistribution = profitBeforeDirectorRemuneration + lessDirectorSalary + directorsEmployersNI;

			double lessAdvisoryFeeDirect = -_formulas.AFD6();

			double lessEmployerContributionOrFundTransfer = -_formulas.EOFFTP6();

			double taxableProfitBeforeReinvestmentRelief = profitBeforeDistribution + lessAdvisoryFeeDirect + lessEmployerContributionOrFundTransfer;



			// Splits taxable profit into bands bounded by CTProfitSmall and CTProfitBig, assuming
			// the big bound is not below the small one. With bounds of 50,000 and 250,000, a
			// profit of 300,000 gives 50,000 small, min(250,000, 200,000) = 200,000 marginal and
			// 50,000 large. A loss stays whole in the small band, because Math.Min keeps the
			// negative value while the other bands clamp to zero.
			double taxableSmall = Math.Min(taxableProfitBeforeReinvestmentRelief, Page.CTProfitSmall);

			double taxableMarginal = Math.Min(Math.Max(taxableProfitBeforeReinvestmentRelief - Page.CTProfitSmall, 0), Page.CTProfitBig - Page.CTProfitSmall);

			double taxableLarge = Math.Max(taxableProfitBeforeReinvestmentRelief - Page.CTProfitBig, 0);

			// Equals taxableProfitBeforeReinvestmentRelief whenever the bounds are ordered, since
			// the three bands partition it.
			double finalCalculation = taxableSmall + taxableMarginal + taxableLarge;

			double smallRate = Page.CTSmall;

			double marginalRate = Page.MRTaxRate;

			double largeRate = Page.CTFull;


			// Each rate applies only to the slice in its own band, not to the whole profit.
			double taxOnSmall = taxableSmall * smallRate;

			double taxOnMarginal = taxableMarginal * marginalRate;

			double taxOnLarge = taxableLarge * largeRate;

			double totalTax = taxOnSmall + taxOnMarginal + taxOnLarge;

			// Negated so the tax shows as a deduction, and adding it gives the after-tax profit.
			double underR26 = -totalTax;

			double afterTaxProfitPreRetainedProfit = taxableProfitBeforeReinvestmentRelief + underR26;
			
			ReplacementField[] fields = new ReplacementField[]{
				new ReplacementField ("<BusinessName>", false, new ParaReplacementFieldSection ("", ClientPage.Name)),
				new ReplacementField ("<Formulas16E6>", false, new ParaReplacementFieldSection ("", Format (profitBeforeDirectorRemuneration))),
				new ReplacementField ("<Formulas16E7>", false, new ParaReplacementFieldSection ("", Format (lessDirectorSalary))),
				new ReplacementField ("<Formulas16E8>", false, new ParaReplacementFieldSection ("", Format (directorsEmployersNI))),
				new ReplacementField ("<Formulas16E9>", false, new ParaReplacementFieldSection ("", Format (profitBeforeDistribution))),
				new ReplacementField ("<Formulas16E11>", false, new ParaReplacementFieldSection ("", Format (lessAdvisoryFeeDirect))),
				new ReplacementField ("<Formulas16E12>", false, new ParaReplacementFieldSection ("", Format (lessEmployerContributionOrFundTransfer))),
				new ReplacementField ("<Formulas16E13>", false, new ParaReplacementFieldSection ("", Format (taxableProfitBeforeReinvestmentRelief))),
				new ReplacementField ("<Formulas16E15>", false, new ParaReplacementFieldSection ("", Format (underR26))),
				new ReplacementField ("<Formulas16E16>", false, new ParaReplacementFieldSection ("", Format (afterTaxProfitPreRetainedProfit))),
				
				new ReplacementField("<currency>", false, new ParaReplacementFieldSection ("", CurrencySymbol)),

				new ReplacementField ("<Formulas16I6>", false, new ParaReplacementFieldSection ("", Format (taxableSmall))),
				new ReplacementField ("<Formulas16I7>", false, new ParaReplacementFieldSection ("", Format (taxableMarginal))),
				new ReplacementField ("<Formulas16I8>", false, new ParaReplacementFieldSection ("", Format (taxableLarge))),
				new ReplacementField ("<Formulas16I10>", false, new ParaReplacementFieldSection ("", Format (finalCalculation))),

				new ReplacementField ("<Formulas16K6>", false, new ParaReplacementFieldSection ("", FormatPercent (smallRate))),
				new ReplacementField ("<Formulas16K7>", false, new ParaReplacementFieldSection ("", FormatPercent (marginalRate))),
				new ReplacementField ("<Formulas16K8>", false, new ParaReplacementFieldSection ("", FormatPercent (largeRate))),

				new ReplacementField ("<Formulas16L6>", false, new ParaReplacementFieldSection ("", Format (taxOnSmall))),
				new ReplacementField ("<Formulas16L7>", false, new ParaReplacementFieldSection ("", Format (taxOnMarginal))),
				new ReplacementField ("<Formulas16L8>", false, new ParaReplacementFieldSection ("", Format (taxOnLarge))),
				new ReplacementField ("<Formulas16L15>", false, new ParaReplacementFieldSection ("", Format (totalTax)))
			};

			return fields;
		}


		/// <summary>
		/// Starts from the base before-tax fields for the director, recomputes income tax with this
		/// distribution added, and reports only the increase. The out values feed the director's
		/// summary row; index only decides whether the heading is printed.
		/// </summary>
		private ReplacementField[] CreateDirectorFields(Director director, int index
			, out double personalTaxOnAlphaIndexTrades, out double thirdPartyFees, out double netAmountTheyReceive)
		{
			double taxBeforeHedgeFund = 0.0;

			// The returned list already holds the base fields, and this method's fields are
			// appended to it, so they follow in the same set.
			List<ReplacementField> fields = GenerateBeforeTaxFields(director, out taxBeforeHedgeFund);


			// Only the first director's set carries the heading, so it appears once across all
			// sets.
			string sectionTitle = (index == 0) ? "Personal tax liabilities on Alpha Index trades" : "";

			// For example, an AFD6 of 200,000 with a share factor of 0.5 gives 100,000.
			double availableDistribution = _formulas.AFD6() * director.GetPercentageOfShares();

			// grossAmount is what enters taxable income; the fee and the net amount below start
			// from availableDistribution instead.
			double grossAmount = availableDistribution * Page.PerContractVal;

			double taxableIncome = 0.0;

			double netTotal = 0.0;

			int round = 2;

			double taxableIncomeTotal = director.SalaryAlreadyPaid + director.OtherTaxableIncome + grossAmount;



			double lessAmount = 0.0;

			// The allowance tapers. Below AllAdd it is the full ITPA; above, it falls by half the
			// excess until it reaches zero. With ITPA at 10,000 and AllAdd at 100,000, an income
			// of 110,000 leaves 10,000 − 5,000 = 5,000, and an income of 130,000 leaves 0.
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

			// Forces the allowance negative, whatever sign the branches produced, so that adding
			// it subtracts.
			lessAmount = 0.0 - Math.Abs(lessAmount);

			double taxableAmount = taxableIncomeTotal + lessAmount;

			// An allowance larger than the income would give a negative amount; clamping keeps
			// every band share at zero or above.
			if (taxableAmount < 0)
			{
				taxableAmount = 0.0;
			}



			// Bands are measured on the amount after the allowance. With ITHighBand at 40,000 and
			// ITAddBand at 150,000, an amount of 200,000 splits into 40,000 basic, 110,000 higher
			// and 50,000 additional.
			double basicTaxableAmount = 0.0;

			if (taxableAmount < Page.ITHighBand)
			{
				basicTaxableAmount = taxableAmount;
			}
			else
			{
				basicTaxableAmount = Page.ITHighBand;
			}

			// The product is rounded to two places and then passes through float, which holds
			// about seven significant digits, before widening back to double.
			double basicTaxAmount = (float)Math.Round(Page.ITBasic * basicTaxableAmount, round);


			double higherTaxableAmount = 0.0;

			// The higher band is capped at the width between the two thresholds.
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

			// The fee is based on availableDistribution, not on grossAmount.
			double thirdPartyPersonalfees = CalThirdPartyPersonalFee(director, availableDistribution);

			// Tax already charged in the earlier figures, through taxBeforeHedgeFund, is
			// subtracted here, so this shows only the extra tax this distribution causes.
			double E54 = netTotal - taxBeforeHedgeFund;

			personalTaxOnAlphaIndexTrades = E54;

			thirdPartyFees = thirdPartyPersonalfees;

			// For example, a share of 100,000 less 30,000 extra tax and a 2,000 fee leaves 68,000.
			netAmountTheyReceive = availableDistribution - E54 - thirdPartyPersonalfees;


			ReplacementField[] moreFields = new ReplacementField[]{
				new ReplacementField ("<SectionTitle>", false, new ParaReplacementFieldSection ("", sectionTitle)),

				new ReplacementField ("<Formulas16E41>", false, new ParaReplacementFieldSection ("", Format (grossAmount))),


				new ReplacementField ("<Formulas16E44>", false, new ParaReplacementFieldSection ("", Format (lessAmount))),
				new ReplacementField ("<Formulas16E45>", false, new ParaReplacementFieldSection ("", Format (taxableAmount))),


				new ReplacementField ("<Formulas16D47>", false, new ParaReplacementFieldSection ("", Format (basicTaxableAmount))),
				new ReplacementField ("<Formulas16D48>", false, new ParaReplacementFieldSection ("", Format (higherTaxableAmount))),
				new ReplacementField ("<Formulas16D49>", false, new ParaReplacementFieldSection ("", Format (addTaxableAmount))),

				new ReplacementField ("<Formulas16E47>", false, new ParaReplacementFieldSection ("", Format (basicTaxAmount))),
				new ReplacementField ("<Formulas16E48>", false, new ParaReplacementFieldSection ("", Format (higherTaxAmount))),
				new ReplacementField ("<Formulas16E49>", false, new ParaReplacementFieldSection ("", Format (addTaxAmount))),


				new ReplacementField ("<Formulas16E51>", false, new ParaReplacementFieldSection ("", Format (netTotal))),

				new ReplacementField ("<Formulas16E54>", false, new ParaReplacementFieldSection ("", Format (E54))),

				new ReplacementField ("<Formulas16E56>", false, new ParaReplacementFieldSection ("", Format (thirdPartyPersonalfees))),

				new ReplacementField ("<Formulas16E58>", false, new ParaReplacementFieldSection ("", Format (netAmountTheyReceive))),
			};

			fields.AddRange(moreFields);

			return fields.ToArray();
		}


		private ReplacementField[] CreateSummaryFields(double[][] summaries)
		{
			// Page.Directors + 2 rows by 4 columns: a header row, one row per director and a
			// totals row. Column 0 of the header row is left unset.
			TableReplacementFieldSection table = new TableReplacementFieldSection(Page.Directors + 2, 4);

			table[0, 1] = new TableReplacementFieldSectionCell("Extra income tax", true, TableReplacementFieldSectionCell.CellAlignment.Center);

			table[0, 2] = new TableReplacementFieldSectionCell("Third party personal fees", true, TableReplacementFieldSectionCell.CellAlignment.Center);

			table[0, 3] = new TableReplacementFieldSectionCell("Net amount personally receive", true, TableReplacementFieldSectionCell.CellAlignment.Center);


			double totalpersonalTaxOnAlphaIndexTrades = 0.0;
			double totalThirdPartyFees = 0.0;
			double totalnetAmountTheyReceive = 0.0;

			for (int i = 0; i < Page.DataEntry.Directors.Length; i++)
			{
				// Directors without a full three-figure row are skipped; their table row stays
				// unset and they add nothing to the totals.
				if (summaries.Length > i)
				{
					if (summaries[i].Length > 2)
					{
						Director director = Page.DataEntry.Directors[i];

						double personalTaxOnAlphaIndexTrades = summaries[i][0];

						double thirdPartyFees = summaries[i][1];

						double netAmountTheyReceive = summaries[i][2];

						// The name cell is the only director cell drawn without TintColor.
						table[i + 1, 0] = new TableReplacementFieldSectionCell(director.Name, true, TableReplacementFieldSectionCell.CellAlignment.Left);

						table[i + 1, 1] = new TableReplacementFieldSectionCell(Format(personalTaxOnAlphaIndexTrades), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);

						table[i + 1, 2] = new TableReplacementFieldSectionCell(Format(thirdPartyFees), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);

						table[i + 1, 3] = new TableReplacementFieldSectionCell(Format(netAmountTheyReceive), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);


						totalpersonalTaxOnAlphaIndexTrades += personalTaxOnAlphaIndexTrades;

						totalThirdPartyFees += thirdPartyFees;

						totalnetAmountTheyReceive += netAmountTheyReceive;
					}
				}
			}

			// Totals always go in the last row, however many director rows were filled.
			table[Page.Directors + 1, 0] = new TableReplacementFieldSectionCell("Totals for all business owners", true, TableReplacementFieldSectionCell.CellAlignment.Left, TintColor);

			table[Page.Directors + 1, 1] = new TableReplacementFieldSectionCell(Format(totalpersonalTaxOnAlphaIndexTrades), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);

			table[Page.Directors + 1, 2] = new TableReplacementFieldSectionCell(Format(totalThirdPartyFees), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);

			table[Page.Directors + 1, 3] = new TableReplacementFieldSectionCell(Format(totalnetAmountTheyReceive), true, TableReplacementFieldSectionCell.CellAlignment.Center, TintColor);


			ReplacementField[] fields = new ReplacementField[]{
				new ReplacementField ("<BusinessName>", false, new ParaReplacementFieldSection ("", ClientPage.Name)),

				new ReplacementField("<currency>", false, new ParaReplacementFieldSection ("", CurrencySymbol)),

				new ReplacementField ("<TableSummary>", false, table),
			};

			return fields;
		}

		/// <summary>
		/// Gives the same tapered allowance as the inline steps in CreateDirectorFields, already
		/// negated. Math.Min stops the reduction at ITPA, so for a positive ITPA the result lies
		/// between −ITPA and zero.
		/// </summary>
		private double LessPersonalAllowance(double taxableIncomeTotal)
		{
			if (taxableIncomeTotal < Page.AllAdd)
			{
				return -Page.ITPA;
			}
			return -(Page.ITPA - Math.Min((taxableIncomeTotal - Page.AllAdd) / 2.0, Page.ITPA));
		}

		/// <summary>
		/// The fee is Page.AlchemyInd times the distribution, with Page.MinAlchemyCon as the
		/// smallest base. With a rate of 0.02 and a minimum of 10,000, a distribution of 50,000
		/// gives 1,000 and one of 4,000 gives 200.
		/// </summary>
		private double CalThirdPartyPersonalFee(Director director, double availableDistribution)
		{
			if (availableDistribution > Page.MinAlchemyCon)
			{
				return Page.AlchemyInd * availableDistribution;
			}
			else
			{
				return Page.MinAlchemyCon * Page.AlchemyInd;
			}
		}
	}
}
