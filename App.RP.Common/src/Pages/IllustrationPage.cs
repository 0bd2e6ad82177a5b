/*
 * Models one stored illustration page. It keeps the client's data entry, quote options and
 * tax-year figures as stored objects, and keeps route amounts, dates and flags as stored fields,
 * each read and written by key through the inherited GetObject/SetObject and GetField/SetField
 * helpers. DataEntry, QuoteOptions and HMRCYear are only marked dirty when assigned and are
 * written out in BeforeSerialise, while routes, dates and flags are written as soon as they are
 * set. The long run of internal read-only members forwards values from those three objects, plus a
 * few derived amounts, to callers in the same assembly.
 */
using AF.Common;
using App.RP.Common.Externals;
using App.RP.Common.Internal;
using Lib.Common.Externals;
using Lib.Common.Pages;
using System;


namespace App.RP.Common.Pages
{
    public class IllustrationPage : QuotePage
    {
        DataEntry _dataEntry;
        QuoteOptions _quoteOptions;
        HMRCYear _hmrcYear;
        NumberBooleanItem _dividendRoute;
        NumberBooleanItem _interestRoute;
        NumberBooleanItem _hedgeFundRoute;
        int _selectedPriceOption;
        bool _isFromYourSolutions;

        const string _quoteOptionsFieldKeyPrefix = "qo";
        const string _dataEntryFieldKeyPrefix = "de";
        const string _hmrcYearFieldKeyPrefix = "hy";
        const string _proposalCompletedDateFieldKey = "proposalcompleteddate";
        const string _quoteaccepteddateFieldKey = "quoteaccepteddate";
        const string _dividendRouteFieldKey = "dividendroute";
        const string _interestRouteFieldKey = "interestroute";
        const string _hedgeFundRouteFieldKey = "hedgeFundroute";
        const string _selectedPriceOptionFieldKey = "selectedPriceOption";
        const string _isFromYourSolutionsFieldKey = "isFromYourSolutions";

        const string _illustrationPagesPath = "@/@/@/@/";
        const string _illustrationPagesPrefix = "illustration";

        /// <summary>
        /// Set by the DataEntry, QuoteOptions and HMRCYear setters and cleared by BeforeSerialise
        /// once the matching object has been written with SetObject.
        /// </summary>
        bool _dataEntryDirty = false;
        bool _quoteOptionsDirty = false;
        bool _hmrcYearDirty = false;

        public IllustrationPage() { }
        /// <summary>
        /// Builds a copy from original, with its own instances of each object and route, but takes
        /// the tax-year figures from the hmrcYear argument rather than from original.
        /// </summary>
        public IllustrationPage(IllustrationPage original, HMRCYear hmrcYear) : base(original) {
			ClientId = original.ClientId;
			DataEntry = new DataEntry(original.DataEntry);
			QuoteOptions = new QuoteOptions(original.QuoteOptions);
			ProposalCompletedDate = original.ProposalCompletedDate;
			// Resetting the accepted date makes QuoteNotAccepted true on the copy, so it can be
			// quoted again even if original was accepted.
			QuoteAcceptedDate = DateTime.MinValue;
			HMRCYear = new HMRCYear(hmrcYear);
			DividendRoute = new NumberBooleanItem(original.DividendRoute);
			InterestRoute = new NumberBooleanItem(original.InterestRoute);
			HedgeFundRoute = new NumberBooleanItem(original.HedgeFundRoute);
			SelectedPriceOption = original.SelectedPriceOption;
			IsFromYourSolutions = original.IsFromYourSolutions;
        }

        /// <summary>
        /// Starts a fresh illustration with a single director holding 100 percent of the shares,
        /// named "Sole Trader" or, when isSoleTrader is false, "Partner 1".
        /// </summary>
        internal IllustrationPage(string clientId, QuoteOptions quoteOptions, HMRCYear hmrcYear, bool isSoleTrader) {
            ClientId = clientId;
            QuoteOptions = new QuoteOptions(quoteOptions);
            HMRCYear = new HMRCYear(hmrcYear);
            string directorName = "Sole Trader";
            if (!isSoleTrader)
                directorName = "Partner 1";
            DataEntry = new DataEntry {
                // create the first director
                Directors = new[] {
                    new Director(){
                        PercentageOfShares = 100,
                        Name = directorName,
                    }
                }
            };
            DividendRoute = new NumberBooleanItem();
            InterestRoute = new NumberBooleanItem();
            HedgeFundRoute = new NumberBooleanItem();
		    // -1 matches the default the SelectedPriceOption getter returns when no field is
		    // stored.
		    SelectedPriceOption = -1;
			IsFromYourSolutions = true;
        }

		internal bool QuoteNotAccepted {
			get {
				// Both null and DateTime.MinValue count as not accepted, because the getter falls
				// back to MinValue when no date field is stored.
				return QuoteAcceptedDate == null || QuoteAcceptedDate == DateTime.MinValue;
			}
		}

		internal bool DataEntryIsValid {
			get {
				return DataEntry != null && DataEntry.IsValid ();
			}
		}

		internal bool QuoteIsValid {
			get {
				return QuoteNotAccepted && DataEntryIsValid;
			}
		}

		public DataEntry DataEntry {
			get {
				// The getter goes through GetObject with the backing field passed by reference.
				// The setter only stores the value and marks it dirty, and SetObject is deferred
				// to BeforeSerialise.
				return GetObject (_dataEntryFieldKeyPrefix, ref _dataEntry);
			}
			set {
				_dataEntry = value;
				_dataEntryDirty = true;
			}
		}

		internal QuoteOptions QuoteOptions {
			get {
				return GetObject (_quoteOptionsFieldKeyPrefix, ref _quoteOptions);
			}
			set {
				_quoteOptions = value;
				_quoteOptionsDirty = true;
			}
		}

		internal HMRCYear HMRCYear {
			get {
				return GetObject (_hmrcYearFieldKeyPrefix, ref _hmrcYear);
			}
			set {
				_hmrcYear = value;
				_hmrcYearDirty = true;
			}
		}

		public NumberBooleanItem DividendRoute {
			get {
				return GetObject (_dividendRouteFieldKey, ref _dividendRoute);
			}
			set {
				_dividendRoute = value;
				// Unlike the three dirty-tracked objects, each route is written with SetObject as
				// soon as it is assigned.
				SetObject (_dividendRouteFieldKey, _dividendRoute);
			}
		}

		public NumberBooleanItem InterestRoute {
			get {
				return GetObject(_interestRouteFieldKey, ref _interestRoute);
			}
			set {
				_interestRoute = value;
				SetObject(_interestRouteFieldKey, _interestRoute);
			}
		}

        public NumberBooleanItem HedgeFundRoute {
            get
            {
                return GetObject(_hedgeFundRouteFieldKey, ref _hedgeFundRoute);
            }
            set
            {
                _hedgeFundRoute = value;
                SetObject(_hedgeFundRouteFieldKey, _hedgeFundRoute);
            }
        }

		public int SelectedPriceOption {
			get {
				// Reads the stored IntField and returns -1 when none is present.
				return DefaultValue (GetField<IntField> (_selectedPriceOptionFieldKey), f => f.Value, -1);
			}
			set {
				_selectedPriceOption = value;
				SetField (new IntField { Key = _selectedPriceOptionFieldKey, Value = _selectedPriceOption });
			}
		}

		public bool IsFromYourSolutions {
			get {
				return DefaultValue (GetField<BoolField> (_isFromYourSolutionsFieldKey), f => f.Value, false);
			}
			set {
				_isFromYourSolutions = value;
				SetField (new BoolField { Key = _isFromYourSolutionsFieldKey, Value = _isFromYourSolutions });
			}
		}

        public string IllustrationTitle {
			get {
				string businessDesc = "";
				if (DataEntry != null) {
					// A title with a business description gives, for example, "Illustration
					// (Bakery)". A null, empty or whitespace description gives just
					// "Illustration".
					if (!string.IsNullOrWhiteSpace(DataEntry.BusinessDesc)) {
						businessDesc = " (" + DataEntry.BusinessDesc + ")";
					}
				}
				return "Illustration" + businessDesc;
			}
		}

        public string SelectionGroup {
			get {
				string selectionGroup;
				// Groups by the calendar year of LocalDateTime against the current year Y. Y gives
				// THIS CALENDAR YEAR and Y-1 gives LAST CALENDAR YEAR. Y-2 or earlier, and any
				// year after Y, fall into OLDER.
				if (LocalDateTime.Year == DateTime.Now.Year) {
					selectionGroup = "THIS CALENDAR YEAR";
				} else {
					if (LocalDateTime.Year == DateTime.Now.Year - 1) {
						selectionGroup = "LAST CALENDAR YEAR";
					} else {
						selectionGroup = "OLDER";
					}
				}
				return selectionGroup;
			}
        }

        public DateTime? ProposalCompletedDate {	

            get { return DefaultValue (GetField<DateField> (_proposalCompletedDateFieldKey), f => f.Value, DateTime.MinValue); }
            // The cast to DateTime means assigning null throws InvalidOperationException. Reading
            // returns DateTime.MinValue when no field is stored.
            set { SetField(new DateField { Key = _proposalCompletedDateFieldKey, Value = (DateTime)value }); }
        }

		   public DateTime? QuoteAcceptedDate {
            get { return DefaultValue (GetField<DateField> (_quoteaccepteddateFieldKey), f => f.Value, DateTime.MinValue); }
            set { SetField(new DateField { Key = _quoteaccepteddateFieldKey, Value = (DateTime)value }); }
        }

		public string UIQuoteDate {
			get {
				DateTime lDTC = LocalDateTime;
				// ToLocalTime treats a DateTime whose Kind is Unspecified as UTC. The format gives
				// the day without a leading zero and the full month name.
				lDTC = lDTC.ToLocalTime();
				return lDTC.ToString("d MMMM yyyy");
			}
		}

		protected override void BeforeSerialise()
		{
			// Each of the three deferred objects is written only if it was assigned since the last
			// call, and its flag is then cleared, so an unchanged object is not written again.
			if (_dataEntryDirty) {
				SetObject (_dataEntryFieldKeyPrefix, _dataEntry);
				_dataEntryDirty = false;
			}
			if (_quoteOptionsDirty) {
				SetObject (_quoteOptionsFieldKeyPrefix, _quoteOptions);
				_quoteOptionsDirty = false;
			}
			if (_hmrcYearDirty) {
				SetObject (_hmrcYearFieldKeyPrefix, _hmrcYear);
				_hmrcYearDirty = false;
			}
		}

        public static string[] GetPagePaths(IApplicationInterface aI, IApplication application) {
            // Lists every page whose path starts with the shared illustration prefix. These are
            // the same paths that NewPagePath creates.
            return aI.PageEnumerate (application, _illustrationPagesPath + _illustrationPagesPrefix);
        }

        public static string NewPagePath(IApplicationInterface aI, IApplication application) {
            // Appends a new Guid in its default hyphenated form, so each call gives a distinct
            // path under the prefix that GetPagePaths enumerates.
            return _illustrationPagesPath + _illustrationPagesPrefix + Guid.NewGuid();
        }

		// Additionals
		internal double BonusRouteValue {
			// Treats the amount to distribute, left after the three routes, as the bonus, and
			// skips any route that is null. For example, Distribute 50000 less Dividend 20000 and
			// Interest 5000, with HedgeFundRoute null, gives 25000. The result goes negative if
			// the routes exceed Distribute. It needs DataEntry to be non-null.
			get {
				double val = Distribute;
                if (DividendRoute != null)
                {
                    val -= DividendRoute.Value;
                }
                if (InterestRoute != null)
                {
                    val -= InterestRoute.Value;
                }
                if (HedgeFundRoute != null)
                {
                    val -= HedgeFundRoute.Value;
                }
				return val;
			}
		}
        public double Bonus
        {
            get
            {
                return BonusRouteValue;
            }
        }

        public double Dividend
        {
            get
            {
                // Returns 0 when no dividend route is stored. Interest and ADirect below follow
                // the same rule for their own routes.
                if (DividendRoute != null)
                {
                    return DividendRoute.Value;
                }
                return 0;
            }
        }
        public double Interest
        {
            get
            {
                if (InterestRoute != null)
                {
                    return InterestRoute.Value;
                }
                return 0;
            }
        }
        public double ADirect
        {
            get
            {
                if (HedgeFundRoute != null)
                {
                    return HedgeFundRoute.Value;
                }
                return 0;
            }
        }



		// Quote Options

		internal double BigCoMin {
			// This member and every one down to BigCoMax return the QuoteOptions property of the
			// same name, so QuoteOptions must be set or stored before any of them is read.
			get {
				return QuoteOptions.BigCoMin;
			}
		}

		internal double SmallCoPrem {
			get {
				return QuoteOptions.SmallCoPrem;
			}
		}

		internal double SmallCoStd {
			get {
				return QuoteOptions.SmallCoStd;
			}
		}


		internal double SmallCoValue {
			get {
				return QuoteOptions.SmallCoValue;
			}
		}

		internal double SmallCoMax {
			get {
				return QuoteOptions.SmallCoMax;
			}
		}

		internal double PerContractVal {
			get {
				return QuoteOptions.PerContractVal;
			}
		}

		internal double MinAlchemyCon {
			get {
				return QuoteOptions.MinAlchemyCon;
			}
		}

		internal double AlchemyInd {
			get {
				return QuoteOptions.AlchemyInd;
			}
		}

		internal double AlchemyCoFin {
			get {
				return QuoteOptions.AlchemyCoFin;
			}
		}

		internal double SmallCoMin {
			get {
				return QuoteOptions.SmallCoMin;
			}
		}

		internal double AlchemyCo {
			get {
				return QuoteOptions.AlchemyCo;
			}
		}

		internal double BigCoAdd {
			get {
				return QuoteOptions.BigCoAdd;
			}
		}

		internal double BigCoPremPlus {
			get {
				return QuoteOptions.BigCoPremPlus;
			}
		}

		internal double BigCoPrem {
			get {
				return QuoteOptions.BigCoPrem;
			}
		}

		internal double Preplusmax {
			get {
				return QuoteOptions.Preplusmax;
			}
		}

		internal double BigCoMax {
			get {
				return QuoteOptions.BigCoMax;
			}
		}

		// Data Entry

		internal int Associates {
			// Associates and NoAssocCo both return the same count from DataEntry. These and the
			// members below up to BusName dereference DataEntry without a null check.
			get {
				return DataEntry.GetNumberOfAssociatedCompanies();
			}
		}
			
		internal int NoAssocCo {
			get {
				return DataEntry.GetNumberOfAssociatedCompanies ();
			}
		}

		internal double DirLoan {
			get {
				return DataEntry.BalanceOnDirectorsLoanAccount;
			}
		}

		internal int Directors {
			get {
				// A null Directors array counts as zero directors rather than throwing.
				if(DataEntry.Directors != null)
				{
                    return DataEntry.Directors.Length;
				}
				else
				{
                    return 0;
				}
			}
		}

		// HMRC Year

		internal double AllAdd {
			// This member and the members below read from HMRCYear, mostly from the property of
			// the same name. ITAllAdj returns HMRCYear.AllAdd, the same value as AllAdd.
			get {
				return HMRCYear.AllAdd;
			}
		}

		internal double ITAllAdj {
			get {
				return HMRCYear.AllAdd;
			}
		}

		internal double ITAddBand {
			get {
				return HMRCYear.ITAddBand;
			}
		}

		internal double ITHighBand {
			get {
				return HMRCYear.ITHighBand;
			}
		}

		internal double ITPA {
			get {
				return HMRCYear.ITPA;
			}
		}

		internal double VAT {
			get {
				return HMRCYear.VAT;
			}
		}

		internal double CTCredit {
			get {
				return HMRCYear.CTCredit;
			}
		}

		internal double CTMargFrac {
			get {
				return HMRCYear.CTMargFrac;
			}
		}

		internal double CTProfitBig {
			get {
				return HMRCYear.CTProfitBig;
			}
		}

		internal double CTProfitSmall {
			get {
				return HMRCYear.CTProfitSmall;
			}
		}

		internal double CTFull {
			get {
				return HMRCYear.CTFull;
			}
		}

		internal double CTSmall {
			get {
				return HMRCYear.CTSmall;
			}
		}

		internal double ITLoan {
			get { 
				return HMRCYear.ITLoan;
			}   
		}

		internal double ITCumHR {
			get {
				return HMRCYear.ITCumHR;
			}
		}

		internal double ARDivs {
			get {
				return HMRCYear.ARDivs;
			}
		}
		internal double CTDivs {
			get {
				return HMRCYear.CTDivs;
			}
		}

		internal double DivAll {
			get {
				return HMRCYear.DivAll;
			}
		}

		internal double BRDivs {
			get {
				return HMRCYear.BRDivs;
			}
		}

		internal double ITAdd {
			get {
				return HMRCYear.ITAdd;
			}
		}

		internal double ITHigher {
			get {
				return HMRCYear.ITHigher;
			}
		}

		internal double ITBasic {
			get {
				return HMRCYear.ITBasic;
			}
		}

        // distribute

		internal double Distribute {
			// Base amount that BonusRouteValue reduces by the route amounts.
			get {
				return DataEntry.AmountToDistribute;
			}
		}

		internal double PCTCT {
			get { 
				return DataEntry.ProfitChargeableToCorporateTax;
			}
		}

		internal string BusName {
			get {
				return DataEntry.BusinessDesc;
			}
		}
	
		internal double ERSrate {
			get {
				return HMRCYear.ERSrate;
			}
		}

		internal double ERSlower {
			get {
				return HMRCYear.ERSlower;
			}
		}

		internal double EESrate {
			get {
				return HMRCYear.EESrate;
			}
		}

		internal double EEShigher {
			get {
				return HMRCYear.EEShigher;
			}
		}

		internal double EESupper {
			get {
				return HMRCYear.EESupper;
			}
		}

		internal double EESprimary {
			get {
				return HMRCYear.EESprimary;
			}
		}

		internal double MRTaxRate {
			get {
				return HMRCYear.MRTaxRate;
			}
		}
    }
}
