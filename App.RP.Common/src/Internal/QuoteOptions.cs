/*
 * Holds the pricing settings for one quote: bounds and rates for the small-company, big-company
 * and Alchemy tiers, a per-contract value, the IDs of the template documents that reports are
 * built from, extra option categories and payment settings. The copy constructor builds a copy
 * that can be edited without touching the source, including new objects for each extra category.
 * DefaultTaxYearIndex picks the calculation engine in both controllers, and the document IDs are
 * turned into cached files by ModifyOptionsModeController when it builds reports.
 */
namespace App.RP.Common.Internal
{
	internal class QuoteOptions
	{
		/// <summary>
		/// Leaves every number at zero and OptionsExtraCategories null.
		/// </summary>
		public QuoteOptions()
		{
			
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="original"></param>
		public QuoteOptions(QuoteOptions original)
		{
			// Every property apart from OptionsExtraCategories is an int or a double, so plain
			// assignment gives the copy its own values; a null original throws
			// NullReferenceException on this first read.
			DefaultTaxYearIndex = original.DefaultTaxYearIndex;

			// Small Co
			SmallCoMin = original.SmallCoMin;
			SmallCoMax = original.SmallCoMax;
			SmallCoValue = original.SmallCoValue;
			SmallCoStd = original.SmallCoStd;
			SmallCoPrem = original.SmallCoPrem;

			// Big Co
			BigCoMin = original.BigCoMin;
			BigCoMax = original.BigCoMax;
			Preplusmax = original.Preplusmax;
			BigCoPrem = original.BigCoPrem;
			BigCoPremPlus = original.BigCoPremPlus;
			BigCoAdd = original.BigCoAdd;

			// Alchemy
			AlchemyCo = original.AlchemyCo;
			AlchemyCoFin = original.AlchemyCoFin;
			AlchemyInd = original.AlchemyInd;

			MinAlchemyCon = original.MinAlchemyCon;

			// Per contract
			PerContractVal = original.PerContractVal;

			// Documents
			FPALargeDocumentID = original.FPALargeDocumentID;
			FPASmallDocumentID = original.FPASmallDocumentID;
			RPAdvancedDocumentID = original.RPAdvancedDocumentID;
			RPPremiumPlusDocumentID = original.RPPremiumPlusDocumentID;
			RPPremiumDocumentID = original.RPPremiumDocumentID;
			RPPremiumSmallDocumentID = original.RPPremiumSmallDocumentID;
			RPStandardDocumentID = original.RPStandardDocumentID;
			RPValueDocumentID = original.RPValueDocumentID;
			RPShowWorkingsDocumentID = original.RPShowWorkingsDocumentID;
			RPYourResultsDocumentID = original.RPYourResultsDocumentID;

			AlphaIndexFirstDocumentID = original.AlphaIndexFirstDocumentID;
			AlphaIndexSecondDocumentID = original.AlphaIndexSecondDocumentID;
			AlphaIndexThirdDocumentID = original.AlphaIndexThirdDocumentID;

			BonusFirstDocumentID = original.BonusFirstDocumentID;
			BonusSecondDocumentID = original.BonusSecondDocumentID;
			BonusThirdDocumentID = original.BonusThirdDocumentID;
			
			DividendFirstDocumentID = original.DividendFirstDocumentID;
			DividendSecondDocumentID = original.DividendSecondDocumentID;
			DividendThirdDocumentID = original.DividendThirdDocumentID;

			InterestFirstDocumentID = original.InterestFirstDocumentID;
			InterestSecondDocumentID = original.InterestSecondDocumentID;
			InterestThirdDocumentID = original.InterestThirdDocumentID;

			// Extras
			if (original.OptionsExtraCategories != null)
			{
				// The array is rebuilt and each element passed to its own copy constructor, so the
				// copy shares no category objects with the original; a null array on the original
				// leaves this one null.
				OptionsExtraCategories = new App.RP.Common.Internals.OptionsExtraCategory[original.OptionsExtraCategories.Length];
				for (var oi = 0; oi < original.OptionsExtraCategories.Length; oi++)
				{
					OptionsExtraCategories[oi] = new App.RP.Common.Internals.OptionsExtraCategory(original.OptionsExtraCategories[oi]);
				}
			}

			// Payment
			DirectDebitDocumentID = original.DirectDebitDocumentID;
			StandingOrderDocumentID = original.StandingOrderDocumentID;
			PaymentType = original.PaymentType;
		}

		/// <summary>
		/// Used as an index into the global engine names; an index past the end falls back to the
		/// first engine, so with two engines an index of 3 selects engine 0.
		/// </summary>
		public int DefaultTaxYearIndex { get; set; }

		// Small Co
		public double SmallCoMin { get; set; }
		public double SmallCoMax { get; set; }
		public double SmallCoValue { get; set; }
		public double SmallCoStd { get; set; }
		public double SmallCoPrem { get; set; }


		// Big Co
		public double BigCoMin { get; set; }
		public double BigCoMax { get; set; }
		public double Preplusmax { get; set; }
		public double BigCoPrem { get; set; }
		public double BigCoPremPlus { get; set; }
		public double BigCoAdd { get; set; }

		// Alchemy
		public double AlchemyCo { get; set; }
		public double AlchemyCoFin { get; set; }
		public double AlchemyInd { get; set; }

		public double MinAlchemyCon { get; set; }

		// Per contract
		public double PerContractVal { get; set; }

		// Documents
		public int FPALargeDocumentID { get; set; }
		public int FPASmallDocumentID { get; set; }
		public int RPAdvancedDocumentID { get; set; }
		public int RPPremiumPlusDocumentID { get; set; }
		public int RPPremiumDocumentID { get; set; }
		public int RPPremiumSmallDocumentID { get; set; }
		public int RPStandardDocumentID { get; set; }
		public int RPValueDocumentID { get; set; }
		/// <summary>
		/// YourSolutionsReport builds its PDF from RPShowWorkingsDocumentID, and
		/// CustomSolutionReport builds its PDF from RPYourResultsDocumentID.
		/// </summary>
		public int RPShowWorkingsDocumentID { get; set; }
		public int RPYourResultsDocumentID { get; set; }
		
		/// <summary>
		/// Each First, Second and Third triple feeds DetailedWorking: the First template opens the
		/// document, the Second is repeated once per director and the Third closes it, and if any
		/// of the three has no cached file then no document is produced.
		/// </summary>
		public int AlphaIndexFirstDocumentID { get; set; }
		public int AlphaIndexSecondDocumentID { get; set; }
		public int AlphaIndexThirdDocumentID { get; set; }
		
		public int BonusFirstDocumentID { get; set; }
		public int BonusSecondDocumentID { get; set; }
		public int BonusThirdDocumentID { get; set; }
		
		public int DividendFirstDocumentID { get; set; }
		public int DividendSecondDocumentID { get; set; }
		public int DividendThirdDocumentID { get; set; }
		
		public int InterestFirstDocumentID { get; set; }
		public int InterestSecondDocumentID { get; set; }
		public int InterestThirdDocumentID { get; set; }
		
		// Extras
		public App.RP.Common.Internals.OptionsExtraCategory[] OptionsExtraCategories { get; set; }

		// Payment
		public int DirectDebitDocumentID { get; set; }
		public int StandingOrderDocumentID { get; set; }
		public int PaymentType { get; set; }
	}
	
	
}
