/*
 * Presents one year's tax figures, held in an HMRCYear, as label rows grouped into lists for an
 * options screen, and stores edited figures back into the Years array. The public constructor
 * builds the rows through the internal one, marks money rows with the currency symbol, fills the
 * tax-year picker from Years, and copies the chosen year in with LoadYear, which turns stored
 * fractions into percentages. Edits return through Update, which reads enabled rows from menu
 * groups and can switch year, or through the list setters, which validate percentages in
 * CheckAndSaveValues before copying. Both then store GetHMRCYear, which rebuilds a year from the
 * rows only when editing was enabled at construction.
 */
using Lib.Common.Externals;
using System;
using System.Linq;

namespace Lib.Common.OptionsTool
{
    public class HMRCOptions
    {
        /// <summary>
        /// Sentinel that the internal constructor puts into amount and rate rows before LoadYear
        /// overwrites them; as a percentage, -1 would fail CheckPercentage.
        /// </summary>
        private const double DoubleDefaultValue = -1.0d;
        /// <summary>
        /// Sentinel for the three payment-date rows, the same instant as DateTime.MinValue; it is
        /// static readonly because a DateTime cannot be a const.
        /// </summary>
        private static readonly DateTime DateTimeDefaultValue = new DateTime(1, 1, 1);
        /// <summary>
        /// Fixed at construction. When false, GetHMRCYear returns the stored Years entry instead of
        /// rebuilding one from the rows, so row edits never reach Years.
        /// </summary>
        private bool _enabled;

        /// <summary>
        /// hmrcYear must be non-null and becomes the current year. availableYears may be null,
        /// which leaves the picker without options and makes Update throw when it stores its
        /// result. enabled decides whether the figures are editable and whether GetHMRCYear
        /// rebuilds from the rows.
        /// </summary>
        public HMRCOptions(HMRCYear hmrcYear, HMRCYear[] availableYears, string currencySymbol, bool enabled)
            : this()
        {
            this._enabled = enabled;

            this.Years = availableYears;
            // Year must be set before the options below are built, because each option is marked
            // selected by comparing against it; if hmrcYear is not among availableYears, no option
            // is selected.
            this.Year = hmrcYear.Year;

            // Money rows show the currency symbol as their unit; percentage rows keep "%" and
            // MileLim keeps "mile" from the internal constructor. CheckPercentage keys on Value2,
            // so a currency symbol of "%" would put these rows under the 0–100 check too.
            this.ITPA.Value2 = currencySymbol;
            this.ITHighBand.Value2 = currencySymbol;
            this.ITAddBand.Value2 = currencySymbol;
            this.AllAdd.Value2 = currencySymbol;
            this.DivAll.Value2 = currencySymbol;
            this.ITCumHR.Value2 = currencySymbol;
            this.CTProfitSmall.Value2 = currencySymbol;
            this.CTProfitBig.Value2 = currencySymbol;
            this.EESprimary.Value2 = currencySymbol;
            this.EESupper.Value2 = currencySymbol;
            this.ERSlower.Value2 = currencySymbol;
            this.CWeekly.Value2 = currencySymbol;
            this.CException.Value2 = currencySymbol;
            this.CFLower.Value2 = currencySymbol;
            this.CFUpper.Value2 = currencySymbol;
            this.Aexempt.Value2 = currencySymbol;
            this.First10K.Value2 = currencySymbol;
            this.After10K.Value2 = currencySymbol;
            this.TaxDiff.Value2 = currencySymbol;

            if (this.Years != null)
            {
                // Creates one option per available year, with the year string as its value, and
                // flags the current year as selected; Update later reads the choice back through
                // SelectRowOption.FindSelected.
                this.TaxYear.Options = this.Years.Select((year) =>
                    new SelectRowOption(year.Year, year.Year == this.Year)
                ).ToArray();
            }

            // As constructed, the year picker is active only when editing is off and every value
            // row only when it is on, so a user either switches years or edits figures. Update
            // reads only enabled rows, so with editing on it never sees a year change.
            this.TaxYear.Enabled = !enabled;
            this.ITPA.Enabled = enabled;
            this.ITHighBand.Enabled = enabled;
            this.ITAddBand.Enabled = enabled;
            this.AllAdd.Enabled = enabled;
            this.ITBasic.Enabled = enabled;
            this.ITHigher.Enabled = enabled;
            this.ITAdd.Enabled = enabled;
            this.DivAll.Enabled = enabled;
            this.BRDivs.Enabled = enabled;
            this.CTDivs.Enabled = enabled;
            this.ARDivs.Enabled = enabled;
            this.ITCumHR.Enabled = enabled;
            this.ITLoan.Enabled = enabled;
            this.CTSmall.Enabled = enabled;
            this.CTFull.Enabled = enabled;
            this.CTProfitSmall.Enabled = enabled;
            this.CTProfitBig.Enabled = enabled;
            this.CTMargFrac.Enabled = enabled;
            this.CTCredit.Enabled = enabled;
            // This overrides the constructor's disabling of MRTaxRate. When editing is on,
            // MRTaxRate becomes editable and CheckAndSaveValues copies an incoming value into it,
            // but Update never reads it and GetHMRCYear never writes it.
            this.MRTaxRate.Enabled = enabled;
            this.EESprimary.Enabled = enabled;
            this.EESupper.Enabled = enabled;
            this.EEShigher.Enabled = enabled;
            this.EESrate.Enabled = enabled;
            this.ERSlower.Enabled = enabled;
            this.ERSrate.Enabled = enabled;
            this.CWeekly.Enabled = enabled;
            this.CException.Enabled = enabled;
            this.CFLower.Enabled = enabled;
            this.CFUpper.Enabled = enabled;
            this.CHigher.Enabled = enabled;
            this.CRate.Enabled = enabled;
            this.Aexempt.Enabled = enabled;
            this.CGTRate.Enabled = enabled;
            this.HighCGT.Enabled = enabled;
            this.EntRate.Enabled = enabled;
            this.First10K.Enabled = enabled;
            this.After10K.Enabled = enabled;
            this.MileLim.Enabled = enabled;
            this.TaxDiff.Enabled = enabled;
            this.VAT.Enabled = enabled;
            this.FirstPOA.Enabled = enabled;
            this.SecondPOA.Enabled = enabled;
            this.FinalPay.Enabled = enabled;

            // Passing the same year as both arguments fills every value row from it, replacing the
            // sentinels left by the internal constructor.
            this.LoadYear(hmrcYear, hmrcYear);
        }

        /// <summary>
        /// Pulls values from the rows of the given menu groups into this instance, applies a change
        /// of tax year, then stores the resulting figures in Years. groups and Years must be
        /// non-null, and Years must hold an entry for the current Year, or the LINQ calls throw.
        /// </summary>
        public void Update(LHSMenuGroup[] groups)
        {
            // Flattens every group's rows into one sequence and drops disabled rows, so read-only
            // rows are never copied back; each element is cast to LabelRow by the foreach.
            foreach (LabelRow row in groups.Select((group) => group.Rows).SelectMany((rows) => rows).Where((row) => row.Enabled))
            {
                // Rows are handled by runtime type: amount and rate rows, then date rows, then the
                // year picker. A row of any other type is ignored.
                if (row is GenericLabelRow<double, string>)
                {
                    var temp = (GenericLabelRow<double, string>) row;
                    // Each branch compares the incoming row with == against one of this instance's
                    // row properties and, on a match, copies its Value into that row. A row equal
                    // to none of them is passed over.
                    if (temp == this.ITPA)
                    {
                        this.ITPA.Value = temp.Value;
                    }
                    else if (temp == this.ITHighBand)
                    {
                        this.ITHighBand.Value = temp.Value;
                    }
                    else if (temp == this.ITAddBand)
                    {
                        this.ITAddBand.Value = temp.Value;
                    }
                    else if (temp == this.AllAdd)
                    {
                        this.AllAdd.Value = temp.Value;
                    }
                    else if (temp == this.ITBasic)
                    {
                        this.ITBasic.Value = temp.Value;
                    }
                    else if (temp == this.ITHigher)
                    {
                        this.ITHigher.Value = temp.Value;
                    }
                    else if (temp == this.ITAdd)
                    {
                        this.ITAdd.Value = temp.Value;
                    }
                    else if (temp == this.DivAll)
                    {
                        this.DivAll.Value = temp.Value;
                    }
                    else if (temp == this.BRDivs)
                    {
                        this.BRDivs.Value = temp.Value;
                    }
                    else if (temp == this.CTDivs)
                    {
                        this.CTDivs.Value = temp.Value;
                    }
                    else if (temp == this.ARDivs)
                    {
                        this.ARDivs.Value = temp.Value;
                    }
                    else if (temp == this.ITCumHR)
                    {
                        this.ITCumHR.Value = temp.Value;
                    }
                    else if (temp == this.ITLoan)
                    {
                        this.ITLoan.Value = temp.Value;
                    }
                    else if (temp == this.CTSmall)
                    {
                        this.CTSmall.Value = temp.Value;
                    }
                    else if (temp == this.CTFull)
                    {
                        this.CTFull.Value = temp.Value;
                    }
                    else if (temp == this.CTProfitSmall)
                    {
                        this.CTProfitSmall.Value = temp.Value;
                    }
                    else if (temp == this.CTProfitBig)
                    {
                        this.CTProfitBig.Value = temp.Value;
                    }
                    else if (temp == this.CTMargFrac)
                    {
                        this.CTMargFrac.Value = temp.Value;
                    }
                    else if (temp == this.CTCredit)
                    {
                        this.CTCredit.Value = temp.Value;
                    }
                    else if (temp == this.EESprimary)
                    {
                        this.EESprimary.Value = temp.Value;
                    }
                    else if (temp == this.EESupper)
                    {
                        this.EESupper.Value = temp.Value;
                    }
                    else if (temp == this.EEShigher)
                    {
                        this.EEShigher.Value = temp.Value;
                    }
                    else if (temp == this.EESrate)
                    {
                        this.EESrate.Value = temp.Value;
                    }
                    else if (temp == this.ERSlower)
                    {
                        this.ERSlower.Value = temp.Value;
                    }
                    else if (temp == this.ERSrate)
                    {
                        this.ERSrate.Value = temp.Value;
                    }
                    else if (temp == this.CWeekly)
                    {
                        this.CWeekly.Value = temp.Value;
                    }
                    else if (temp == this.CException)
                    {
                        this.CException.Value = temp.Value;
                    }
                    else if (temp == this.CFLower)
                    {
                        this.CFLower.Value = temp.Value;
                    }
                    else if (temp == this.CFUpper)
                    {
                        this.CFUpper.Value = temp.Value;
                    }
                    else if (temp == this.CHigher)
                    {
                        this.CHigher.Value = temp.Value;
                    }
                    else if (temp == this.CRate)
                    {
                        this.CRate.Value = temp.Value;
                    }
                    else if (temp == this.Aexempt)
                    {
                        this.Aexempt.Value = temp.Value;
                    }
                    else if (temp == this.CGTRate)
                    {
                        this.CGTRate.Value = temp.Value;
                    }
                    else if (temp == this.HighCGT)
                    {
                        this.HighCGT.Value = temp.Value;
                    }
                    else if (temp == this.EntRate)
                    {
                        this.EntRate.Value = temp.Value;
                    }
                    else if (temp == this.First10K)
                    {
                        this.First10K.Value = temp.Value;
                    }
                    else if (temp == this.After10K)
                    {
                        this.After10K.Value = temp.Value;
                    }
                    else if (temp == this.MileLim)
                    {
                        this.MileLim.Value = temp.Value;
                    }
                    else if (temp == this.TaxDiff)
                    {
                        this.TaxDiff.Value = temp.Value;
                    }
                    else if (temp == this.VAT)
                    {
                        this.VAT.Value = temp.Value;
                    }
                }
                else if (row is GenericLabelRow<DateTime>)
                {
                    // The three payment-date rows are matched and copied the same way.
                    var temp = (GenericLabelRow<DateTime>) row;
                    if (temp == this.FirstPOA)
                    {
                        this.FirstPOA.Value = temp.Value;
                    }
                    else if (temp == this.SecondPOA)
                    {
                        this.SecondPOA.Value = temp.Value;
                    }
                    else if (temp == this.FinalPay)
                    {
                        this.FinalPay.Value = temp.Value;
                    }
                }
                else if (row is SelectRow)
                {
                    // Only this instance's own TaxYear row can trigger a year switch.
                    if (row == this.TaxYear)
                    {
                        // A switch happens only when the selected option's value differs from the
                        // current Year; reselecting the current year changes nothing.
                        if (SelectRowOption.FindSelected(this.TaxYear.Options).Value != this.Year)
                        {
                            // Both arguments are evaluated before LoadYear changes Year, so the
                            // second one still finds the outgoing year. First throws
                            // InvalidOperationException if either year is missing from Years.
                            LoadYear(
                                this.Years.First((year) => year.Year == SelectRowOption.FindSelected(this.TaxYear.Options).Value),
                                this.Years.First((year) => year.Year == this.Year)
                            );
                        }
                    }
                }
            }

            // Replaces the Years slot of the first entry whose Year matches the current Year;
            // after a switch this is the newly selected year. When editing is disabled, the slot
            // receives the entry it already held.
            this.Years[this.Years.ToList().IndexOf(this.Years.First((year) => year.Year == this.Year))] = this.GetHMRCYear;
        }

        /// <summary>
        /// With editing disabled at construction, returns the Years entry for the current Year
        /// unchanged, or null when Years is null. Otherwise builds a new HMRCYear from the row
        /// values. Update and CheckAndSaveValues store this result in Years, so its conversions
        /// decide what gets saved.
        /// </summary>
        public HMRCYear GetHMRCYear
        {
            get
            {
                HMRCYear oldHMRCYear = null;

                if (this.Years != null)
                {
                    // First throws InvalidOperationException when Years exists but has no entry
                    // for Year.
                    oldHMRCYear = this.Years.First((year) => year.Year == this.Year);
                }

                if (!this._enabled)
                {
                    return oldHMRCYear;
                }

                // Money amounts are cast to int, which truncates toward zero (12570.9 becomes
                // 12570). Percentage rows are divided by 100 to undo LoadYear's scaling (25
                // becomes 0.25). Cweekly, First10K and After10K keep their fraction, and the dates
                // are copied as they are. A row still at the -1 sentinel yields -1, or -0.01 for a
                // rate.
                HMRCYear hmrcYear = new HMRCYear
                {
                    Year = this.Year,
                    ITPA = (int)this.ITPA.Value,
                    ITHighBand = (int)this.ITHighBand.Value,
                    ITAddBand = (int)this.ITAddBand.Value,
                    AllAdd = (int)this.AllAdd.Value,
                    ITBasic = this.ITBasic.Value / 100,
                    ITHigher = this.ITHigher.Value / 100,
                    ITAdd = this.ITAdd.Value / 100,
                    DivAll = (int)this.DivAll.Value,
                    BRDivs = this.BRDivs.Value / 100,
                    CTDivs = this.CTDivs.Value / 100,
                    ARDivs = this.ARDivs.Value / 100,
                    ITCumHR = (int)this.ITCumHR.Value,
                    ITLoan = this.ITLoan.Value / 100,
                    CTSmall = this.CTSmall.Value / 100,
                    CTFull = this.CTFull.Value / 100,
                    CTProfitSmall = (int)this.CTProfitSmall.Value,
                    CTProfitBig = (int)this.CTProfitBig.Value,
                    CTMargFrac = this.CTMargFrac.Value / 100,
                    CTCredit = this.CTCredit.Value / 100,
                    EESprimary = (int)this.EESprimary.Value,
                    EESupper = (int)this.EESupper.Value,
                    EEShigher = this.EEShigher.Value / 100,
                    EESrate = this.EESrate.Value / 100,
                    ERSlower = (int)this.ERSlower.Value,
                    ERSrate = this.ERSrate.Value / 100,
                    Cweekly = this.CWeekly.Value,
                    Cexception = (int)this.CException.Value,
                    CFLower = (int)this.CFLower.Value,
                    CFUpper = (int)this.CFUpper.Value,
                    Chigher = this.CHigher.Value / 100,
                    Crate = this.CRate.Value / 100,
                    Aexempt = (int)this.Aexempt.Value,
                    CGTRate = this.CGTRate.Value / 100,
                    HighCGT = this.HighCGT.Value / 100,
                    EntRate = this.EntRate.Value / 100,
                    First10K = this.First10K.Value,
                    After10K = this.After10K.Value,
                    MileLim = (int)this.MileLim.Value,
                    TaxDiff = (int)this.TaxDiff.Value,
                    VAT = this.VAT.Value / 100,
                    FirstPOA = this.FirstPOA.Value,
                    SecondPOA = this.SecondPOA.Value,
                    FinalPay = this.FinalPay.Value
                };
                // No row holds the tax-year start and end, so they are carried over from the
                // stored entry; when Years is null they are left unset.
                if (oldHMRCYear != null)
                {
                    hmrcYear.StartTaxYr = oldHMRCYear.StartTaxYr;
                    hmrcYear.EndTaxYr = oldHMRCYear.EndTaxYr;
                }
                return hmrcYear;
            }
        }

        /// <summary>
        /// Each list getter builds a new array over the current row objects on every call.
        /// Replacing an element of the returned array does not affect this instance, but changing a
        /// row's Value does.
        /// </summary>
        public LabelRow[] GeneralOptionsList
        {
            get
            {
                LabelRow[] options = new LabelRow[]
                {
                    this.TaxYear,
                    this.TaxDiff,
                    this.VAT,
                    this.FirstPOA,
                    this.SecondPOA,
                    this.FinalPay
                };

                return options;
            }
            // Validates rows that match by ID and throws InvalidPercentageException if any
            // percentage row falls outside 0–100; otherwise copies their values into the rows the
            // properties hold, which are not themselves reassigned.
            set
            {
                CheckAndSaveValues(this.GeneralOptionsList, value);
            }
        }
        /// <summary>
        /// The only row here is the SelectRow TaxYear, which the copy step of CheckAndSaveValues
        /// never writes. This setter therefore changes no row and at most refreshes the Years entry
        /// for the current year.
        /// </summary>
        public LabelRow[] GeneralOptionsListFirstPart
        {
            get
            {
                LabelRow[] options = new LabelRow[]
                {
                    this.TaxYear
                };
                return options;
            }
            set
            {
                CheckAndSaveValues(GeneralOptionsListFirstPart, value);
            }
        }
        /// <summary>
        /// Holds the same rows as GeneralOptionsList without TaxYear. The three date rows go
        /// through the DateTime branch of CheckAndSaveValues and are never range-checked.
        /// </summary>
        public LabelRow[] GeneralOptionsListSecondPart
        {
            get
            {
                LabelRow[] options = new LabelRow[]
                {
                    this.TaxDiff,
                    this.VAT,
                    this.FirstPOA,
                    this.SecondPOA,
                    this.FinalPay
                };

                return options;
            }
            set
            {
                CheckAndSaveValues(this.GeneralOptionsListSecondPart, value);
            }
        }
        /// <summary>
        /// The order here is only the order in which the getter presents rows. The setter matches
        /// incoming rows by ID, so their order in the assigned array does not matter.
        /// </summary>
        public LabelRow[] IncomeTaxList
        {
            get
            {
                LabelRow[] options = new LabelRow[]
                {
                    this.ITPA,
                    this.ITHighBand,
                    this.ITAddBand,
                    this.AllAdd,
                    this.ITBasic,
                    this.ITHigher,
                    this.ITAdd,
                    this.DivAll,
                    this.BRDivs,
                    this.CTDivs,
                    this.ARDivs,
                    this.ITCumHR,
                    this.ITLoan
                };

                return options;
            }
            set
            {
                CheckAndSaveValues(this.IncomeTaxList, value);
            }
        }
        public LabelRow[] CorporationTaxList
        {
            get
            {
                LabelRow[] options = new LabelRow[]
                {
                    this.CTSmall,
                    this.CTFull,
                    this.CTProfitSmall,
                    this.CTProfitBig,
                    this.CTMargFrac,
                    this.CTCredit,
                    this.MRTaxRate
                };

                return options;
            }
            set
            {
                CheckAndSaveValues(this.CorporationTaxList, value);
            }
        }
        /// <summary>
        /// Aexempt is a money row; the other three carry "%" and must lie within 0–100 for the
        /// setter to accept them.
        /// </summary>
        public LabelRow[] CapitalGainsTaxList
        {
            get
            {
                LabelRow[] options = new LabelRow[]
                {
                    this.Aexempt,
                    this.CGTRate,
                    this.HighCGT,
                    this.EntRate
                };

                return options;
            }
            set
            {
                CheckAndSaveValues(this.CapitalGainsTaxList, value);
            }
        }
        /// <summary>
        /// MileLim's unit is "mile", so it is never range-checked; First10K and After10K carry the
        /// currency symbol and keep their fraction in GetHMRCYear.
        /// </summary>
        public LabelRow[] CarAndVanList
        {
            get
            {
                LabelRow[] options = new LabelRow[]
                {
                    this.First10K,
                    this.After10K,
                    this.MileLim
                };

                return options;
            }
            set
            {
                CheckAndSaveValues(this.CarAndVanList, value);
            }
        }
        /// <summary>
        /// Of the amounts here, CWeekly keeps its fraction when GetHMRCYear rebuilds a year; the
        /// others are truncated to int.
        /// </summary>
        public LabelRow[] NICList
        {
            get
            {
                LabelRow[] options = new LabelRow[]
                {
                    this.EESprimary,
                    this.EESupper,
                    this.EEShigher,
                    this.EESrate,
                    this.ERSlower,
                    this.ERSrate,
                    this.CWeekly,
                    this.CException,
                    this.CFLower,
                    this.CFUpper,
                    this.CHigher,
                    this.CRate
                };

                return options;
            }
            set
            {
                CheckAndSaveValues(this.NICList, value);
            }
        }
        /// <summary>
        /// Each row object is created once by the internal constructor, and the lists, Update and
        /// LoadYear all work on these same objects. Replacing one through its setter changes what
        /// they reach from then on.
        /// </summary>
        public GenericLabelRow<double, string> ITPA { get; set; }
        public GenericLabelRow<double, string> ITHighBand { get; set; }
        public GenericLabelRow<double, string> ITAddBand { get; set; }
        public GenericLabelRow<double, string> AllAdd { get; set; }
        public GenericLabelRow<double, string> ITBasic { get; set; }
        public GenericLabelRow<double, string> ITHigher { get; set; }
        public GenericLabelRow<double, string> ITAdd { get; set; }
        public GenericLabelRow<double, string> DivAll { get; set; }
        public GenericLabelRow<double, string> BRDivs { get; set; }
        public GenericLabelRow<double, string> ITCumHR { get; set; }
        public GenericLabelRow<double, string> ITLoan { get; set; }
        public GenericLabelRow<double, string> CTSmall { get; set; }
        public GenericLabelRow<double, string> CTFull { get; set; }
        public GenericLabelRow<double, string> CTProfitSmall { get; set; }
        public GenericLabelRow<double, string> CTProfitBig { get; set; }
        public GenericLabelRow<double, string> CTMargFrac { get; set; }
        public GenericLabelRow<double, string> CTCredit { get; set; }
        public GenericLabelRow<double, string> MRTaxRate { get; set; }
        public GenericLabelRow<double, string> CTDivs { get; set; }
        public GenericLabelRow<double, string> ARDivs { get; set; }
        public GenericLabelRow<double, string> Aexempt { get; set; }
        public GenericLabelRow<double, string> CGTRate { get; set; }
        public GenericLabelRow<double, string> HighCGT { get; set; }
        public GenericLabelRow<double, string> EntRate { get; set; }
        public GenericLabelRow<double, string> First10K { get; set; }
        public GenericLabelRow<double, string> After10K { get; set; }
        public GenericLabelRow<double, string> MileLim { get; set; }
        public GenericLabelRow<double, string> TaxDiff { get; set; }
        public GenericLabelRow<double, string> VAT { get; set; }
        /// <summary>
        /// Its options carry year strings as values, which Update compares with Year.
        /// </summary>
        public SelectRow TaxYear { get; set; }
        public GenericLabelRow<DateTime> FirstPOA { get; set; }
        public GenericLabelRow<DateTime> SecondPOA { get; set; }
        public GenericLabelRow<DateTime> FinalPay { get; set; }
        public GenericLabelRow<double, string> EESprimary { get; set; }
        public GenericLabelRow<double, string> EESupper { get; set; }
        public GenericLabelRow<double, string> EEShigher { get; set; }
        public GenericLabelRow<double, string> EESrate { get; set; }
        public GenericLabelRow<double, string> ERSlower { get; set; }
        public GenericLabelRow<double, string> ERSrate { get; set; }
        public GenericLabelRow<double, string> CWeekly { get; set; }
        public GenericLabelRow<double, string> CException { get; set; }
        public GenericLabelRow<double, string> CFLower { get; set; }
        public GenericLabelRow<double, string> CFUpper { get; set; }
        public GenericLabelRow<double, string> CHigher { get; set; }
        public GenericLabelRow<double, string> CRate { get; set; }
        /// <summary>
        /// This is the array passed to the constructor, and Update and CheckAndSaveValues replace
        /// its entries in place, so a caller holding it sees the refreshed figures.
        /// </summary>
        public HMRCYear[] Years { get; set; }
        /// <summary>
        /// The key compared with HMRCYear.Year to find the current entry in Years and the selected
        /// picker option.
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// Creates every row with its label and unit. The rows given "%" are exactly those that
        /// LoadYear multiplies by 100, so keep the unit and the scaling in step when adding a row.
        /// </summary>
        internal HMRCOptions()
        {
            this.ITPA = new GenericLabelRow<double, string>("Personal allowance");
            this.ITHighBand = new GenericLabelRow<double, string>("Higher rate tax band");
            this.ITAddBand = new GenericLabelRow<double, string>("Additional rate tax band");
            this.AllAdd = new GenericLabelRow<double, string>("Allowance adjustment limit");
            this.ITBasic = new GenericLabelRow<double, string>("Basic rate of tax", "%");
            this.ITHigher = new GenericLabelRow<double, string>("Higher rate of tax", "%");
            this.ITAdd = new GenericLabelRow<double, string>("Additional rate of tax", "%");
            this.DivAll = new GenericLabelRow<double, string>("Dividend Allowance");
            this.BRDivs = new GenericLabelRow<double, string>("Basic rate tax on dividends", "%");
            this.ITCumHR = new GenericLabelRow<double, string>("Cumulative tax to higher rate");
            this.ITLoan = new GenericLabelRow<double, string>("Charge on interest free loan accounts", "%");
            this.CTSmall = new GenericLabelRow<double, string>("Small companies rate", "%");
            this.CTFull = new GenericLabelRow<double, string>("Full corporation tax rate", "%");
            this.CTProfitSmall = new GenericLabelRow<double, string>("Marginal relief lower");
            this.CTProfitBig = new GenericLabelRow<double, string>("Marginal relief upper");
            this.CTMargFrac = new GenericLabelRow<double, string>("Small companies fraction", "%");
            this.CTCredit = new GenericLabelRow<double, string>("Tax credit on dividends", "%");
            this.CTDivs = new GenericLabelRow<double, string>("Higher rate on tax dividends", "%");
            this.ARDivs = new GenericLabelRow<double, string>("Additional rate tax on dividends", "%");
            this.MRTaxRate = new GenericLabelRow<double, string>("Tax rate for marginal band", "%");
            this.MRTaxRate.Enabled = false;

            this.EESprimary = new GenericLabelRow<double, string>("Class 1 EES primary thres.");
            this.EESupper = new GenericLabelRow<double, string>("Class 1 EES upper earnings");
            this.EEShigher = new GenericLabelRow<double, string>("Class 1 EES higher rate", "%");
            this.EESrate = new GenericLabelRow<double, string>("Class 1 EES rate", "%");
            this.ERSlower = new GenericLabelRow<double, string>("Class 1 ERS lower earnings");
            this.ERSrate = new GenericLabelRow<double, string>("Class 1 ERS rate", "%");
            this.CWeekly = new GenericLabelRow<double, string>("Class 2 weekly amount");
            this.CException = new GenericLabelRow<double, string>("Class 2 small earning excep.");
            this.CFLower = new GenericLabelRow<double, string>("Class 4 lower profit limit");
            this.CFUpper = new GenericLabelRow<double, string>("Class 4 higher profit limit");
            this.CHigher = new GenericLabelRow<double, string>("Class 4 higher rate", "%");
            this.CRate = new GenericLabelRow<double, string>("Class 4 rate", "%");
            this.Aexempt = new GenericLabelRow<double, string>("CGT annual exemption");
            this.CGTRate = new GenericLabelRow<double, string>("Capital gains tax", "%");
            this.HighCGT = new GenericLabelRow<double, string>("Higher CGT rate", "%");
            this.EntRate = new GenericLabelRow<double, string>("Entrepeneur's rate", "%");
            this.First10K = new GenericLabelRow<double, string>("First 10,000 miles");
            this.After10K = new GenericLabelRow<double, string>("After that");
            this.MileLim = new GenericLabelRow<double, string>("Lower mileage limit", "mile");
            this.TaxDiff = new GenericLabelRow<double, string>("Tax difference");
            // TaxDiff is the only row given a Hint.
            this.TaxDiff.Hint = new Hint("Tax Difference", "In the long report it provides a recommendation whether or not to incorporate.  It recommends incorporation only where the tax savings are greater than the amount shown in this box on the basis that there are other costs associated with incorporation (e.g. additional accountancy fees).  You should use your own judgement as to the size of the tax saving before incorporation is recommended.");
            this.VAT = new GenericLabelRow<double, string>("VAT", "%");
            this.TaxYear = new SelectRow("Tax year date");
            this.FirstPOA = new GenericLabelRow<DateTime>("First payment on account");
            this.SecondPOA = new GenericLabelRow<DateTime>("Second payment on account");
            this.FinalPay = new GenericLabelRow<DateTime>("Final payment");

            // These sentinels remain until LoadYear runs, so a row read before then reports -1 or
            // the year-1 date.
            this.ITPA.Value = DoubleDefaultValue;
            this.ITHighBand.Value = DoubleDefaultValue;
            this.ITAddBand.Value = DoubleDefaultValue;
            this.AllAdd.Value = DoubleDefaultValue;
            this.ITBasic.Value = DoubleDefaultValue;
            this.ITHigher.Value = DoubleDefaultValue;
            this.ITAdd.Value = DoubleDefaultValue;
            this.CTDivs.Value = DoubleDefaultValue;
            this.ARDivs.Value = DoubleDefaultValue;
            this.ITCumHR.Value = DoubleDefaultValue;
            this.ITLoan.Value = DoubleDefaultValue;
            this.CTSmall.Value = DoubleDefaultValue;
            this.CTFull.Value = DoubleDefaultValue;
            this.CTProfitSmall.Value = DoubleDefaultValue;
            this.CTProfitBig.Value = DoubleDefaultValue;
            this.CTMargFrac.Value = DoubleDefaultValue;
            this.CTCredit.Value = DoubleDefaultValue;
            this.MRTaxRate.Value = DoubleDefaultValue;
            this.EESprimary.Value = DoubleDefaultValue;
            this.EESupper.Value = DoubleDefaultValue;
            this.EEShigher.Value = DoubleDefaultValue;
            this.EESrate.Value = DoubleDefaultValue;
            this.ERSlower.Value = DoubleDefaultValue;
            this.ERSrate.Value = DoubleDefaultValue;
            this.CWeekly.Value = DoubleDefaultValue;
            this.CException.Value = DoubleDefaultValue;
            this.CFLower.Value = DoubleDefaultValue;
            this.CFUpper.Value = DoubleDefaultValue;
            this.CHigher.Value = DoubleDefaultValue;
            this.CRate.Value = DoubleDefaultValue;
            this.Aexempt.Value = DoubleDefaultValue;
            this.CGTRate.Value = DoubleDefaultValue;
            this.HighCGT.Value = DoubleDefaultValue;
            this.EntRate.Value = DoubleDefaultValue;
            this.First10K.Value = DoubleDefaultValue;
            this.After10K.Value = DoubleDefaultValue;
            this.MileLim.Value = DoubleDefaultValue;
            this.TaxDiff.Value = DoubleDefaultValue;
            this.VAT.Value = DoubleDefaultValue;
            this.FirstPOA.Value = DateTimeDefaultValue;
            this.SecondPOA.Value = DateTimeDefaultValue;
            this.FinalPay.Value = DateTimeDefaultValue;
        }

        /// <summary>
        /// Matches each row in newRows to an existing row by ID, the GUID given to each LabelRow.
        /// If a row has no match, it is skipped by the type test, so it is never validated or
        /// copied.
        /// </summary>
        private void CheckAndSaveValues(LabelRow[] existingRows, LabelRow[] newRows)
        {
            // Holds, at the same index, the incoming match for each existing row, so the copy loop
            // can pair them without searching again. A slot stays null when nothing matches, and
            // with duplicate IDs the first incoming row wins. A null newRows makes FirstOrDefault
            // throw.
            LabelRow[] matchedRows = new LabelRow[existingRows.Length];
            for (int i = 0; i < existingRows.Length; i++)
            {
                // Finds the incoming row that carries the same ID as this instance's row.
                matchedRows[i] = newRows.FirstOrDefault((row) => row.ID == existingRows[i].ID);

                // Every match is validated before any value is copied, so an invalid percentage
                // throws while this instance is still unchanged. The check reads the incoming
                // row's Value2, so only rows that arrive with the "%" unit are range-checked.
                if (matchedRows[i] is GenericLabelRow<double, string>)
                {
                    if (!this.CheckPercentage((GenericLabelRow<double, string>)matchedRows[i]))
                    {
                        // The message is the row's label followed by " contains invalid
                        // percentage!".
                        throw new InvalidPercentageException(matchedRows[i].Label + " contains invalid percentage!");
                    }
                }
            }

            // Copies the incoming values into this instance's own row objects.
            for (int i = 0; i < existingRows.Length; i++)
            {
                // A value is copied only when both rows have the same generic row type, so the
                // SelectRow TaxYear falls through both branches and is never written.
                if (matchedRows[i] is GenericLabelRow<double, string> && existingRows[i] is GenericLabelRow<double, string>)
                {
                    ((GenericLabelRow<double, string>)existingRows[i]).Value = ((GenericLabelRow<double, string>)matchedRows[i]).Value;
                }
                else if (matchedRows[i] is GenericLabelRow<DateTime> && existingRows[i] is GenericLabelRow<DateTime>)
                {
                    ((GenericLabelRow<DateTime>)existingRows[i]).Value = ((GenericLabelRow<DateTime>)matchedRows[i]).Value;
                }
            }

            // Refreshes the Years entry for the current Year with GetHMRCYear. When editing was
            // disabled, that property returns the same entry, so the slot keeps its object.
            if (this.Years != null)
            {
                // FindIndex gives -1 when no entry matches, and the store is then skipped; Update
                // instead throws in that case.
                int index = Array.FindIndex(this.Years, (year) => year.Year == this.Year);
                if (index >= 0)
                {
                    this.Years[index] = this.GetHMRCYear;
                }
            }
        }
        /// <summary>
        /// Can surface from any list setter, since each one goes through CheckAndSaveValues.
        /// </summary>
        public class InvalidPercentageException : Exception
        {
            /// <summary>
            /// Holds the text and hides Exception.Message. The base constructor receives no
            /// message, so reading Message through an Exception-typed reference yields the base
            /// class's default text, not this one.
            /// </summary>
            public readonly string Message;

            public InvalidPercentageException(string message)
            {
                this.Message = message;
            }
        }

        /// <summary>
        /// Returns false only for a row whose unit is "%" and whose value lies outside the closed
        /// range 0 to 100: 0 and 100 pass, while 100.5 and -1 fail. Rows with any other unit always
        /// pass, and NaN passes because both comparisons are false for it.
        /// </summary>
        private bool CheckPercentage(GenericLabelRow<double, string> row)
        {
            if (row.Value2 == "%")
            {
                if (row.Value < 0d || row.Value > 100d)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the new amount into the row as it is.
        /// </summary>
        private void CheckAndAssingValue(GenericLabelRow<double, string> row, double oldValue, double newValue)
        {
            row.Value = newValue;
        }
        /// <summary>
        /// Turns a stored fraction into the percentage shown in the row, for example 0.25 becomes
        /// 25; GetHMRCYear divides by 100 to go back.
        /// </summary>
        private void CheckAndAssingPercentageValue(GenericLabelRow<double, string> row, double oldValue, double newValue)
        {
            row.Value = newValue * 100;
        }
        /// <summary>
        /// Writes the new date into the row as it is.
        /// </summary>
        private void CheckAndAssingDateTimeValue(GenericLabelRow<DateTime> row, DateTime oldValue, DateTime newValue)
        {
            row.Value = newValue;
        }

        /// <summary>
        /// Makes newHMRCYear the current year and copies each of its figures that has a row: rates
        /// through the percentage helper, amounts and dates directly. Rows are written whether or
        /// not they are enabled, so any value held in a row is overwritten.
        /// </summary>
        private void LoadYear(HMRCYear newHMRCYear, HMRCYear oldHMRCYear)
        {
            // Year is set first because GetHMRCYear and the write-back at the end of Update look
            // up the Years entry by it; after a switch they therefore address the newly loaded
            // year.
            this.Year = newHMRCYear.Year;

            this.CheckAndAssingValue(this.ITPA, oldHMRCYear.ITPA, newHMRCYear.ITPA);
            this.CheckAndAssingValue(this.ITHighBand, oldHMRCYear.ITHighBand, newHMRCYear.ITHighBand);
            this.CheckAndAssingValue(this.ITAddBand, oldHMRCYear.ITAddBand, newHMRCYear.ITAddBand);
            this.CheckAndAssingValue(this.AllAdd, oldHMRCYear.AllAdd, newHMRCYear.AllAdd);
            this.CheckAndAssingPercentageValue(this.ITBasic, oldHMRCYear.ITBasic, newHMRCYear.ITBasic);
            this.CheckAndAssingPercentageValue(this.ITHigher, oldHMRCYear.ITHigher, newHMRCYear.ITHigher);
            this.CheckAndAssingPercentageValue(this.ITAdd, oldHMRCYear.ITAdd, newHMRCYear.ITAdd);
            this.CheckAndAssingValue(this.DivAll, oldHMRCYear.DivAll, newHMRCYear.DivAll);
            this.CheckAndAssingPercentageValue(this.BRDivs, oldHMRCYear.BRDivs, newHMRCYear.BRDivs);
            this.CheckAndAssingPercentageValue(this.CTDivs, oldHMRCYear.CTDivs, newHMRCYear.CTDivs);
            this.CheckAndAssingPercentageValue(this.ARDivs, oldHMRCYear.ARDivs, newHMRCYear.ARDivs);
            this.CheckAndAssingValue(this.ITCumHR, oldHMRCYear.ITCumHR, newHMRCYear.ITCumHR);
            this.CheckAndAssingPercentageValue(this.ITLoan, oldHMRCYear.ITLoan, newHMRCYear.ITLoan);
            this.CheckAndAssingPercentageValue(this.CTSmall, oldHMRCYear.CTSmall, newHMRCYear.CTSmall);
            this.CheckAndAssingPercentageValue(this.CTFull, oldHMRCYear.CTFull, newHMRCYear.CTFull);
            this.CheckAndAssingValue(this.CTProfitSmall, oldHMRCYear.CTProfitSmall, newHMRCYear.CTProfitSmall);
            this.CheckAndAssingValue(this.CTProfitBig, oldHMRCYear.CTProfitBig, newHMRCYear.CTProfitBig);
            this.CheckAndAssingPercentageValue(this.CTMargFrac, oldHMRCYear.CTMargFrac, newHMRCYear.CTMargFrac);
            this.CheckAndAssingPercentageValue(this.CTCredit, oldHMRCYear.CTCredit, newHMRCYear.CTCredit);
            this.CheckAndAssingPercentageValue(this.MRTaxRate, oldHMRCYear.MRTaxRate, newHMRCYear.MRTaxRate);
            this.CheckAndAssingValue(this.EESprimary, oldHMRCYear.EESprimary, newHMRCYear.EESprimary);
            this.CheckAndAssingValue(this.EESupper, oldHMRCYear.EESupper, newHMRCYear.EESupper);
            this.CheckAndAssingPercentageValue(this.EEShigher, oldHMRCYear.EEShigher, newHMRCYear.EEShigher);
            this.CheckAndAssingPercentageValue(this.EESrate, oldHMRCYear.EESrate, newHMRCYear.EESrate);
            this.CheckAndAssingValue(this.ERSlower, oldHMRCYear.ERSlower, newHMRCYear.ERSlower);
            this.CheckAndAssingPercentageValue(this.ERSrate, oldHMRCYear.ERSrate, newHMRCYear.ERSrate);
            this.CheckAndAssingValue(this.CWeekly, oldHMRCYear.Cweekly, newHMRCYear.Cweekly);
            this.CheckAndAssingValue(this.CException, oldHMRCYear.Cexception, newHMRCYear.Cexception);
            this.CheckAndAssingValue(this.CFLower, oldHMRCYear.CFLower, newHMRCYear.CFLower);
            this.CheckAndAssingValue(this.CFUpper, oldHMRCYear.CFUpper, newHMRCYear.CFUpper);
            this.CheckAndAssingPercentageValue(this.CHigher, oldHMRCYear.Chigher, newHMRCYear.Chigher);
            this.CheckAndAssingPercentageValue(this.CRate, oldHMRCYear.Crate, newHMRCYear.Crate);
            this.CheckAndAssingValue(this.Aexempt, oldHMRCYear.Aexempt, newHMRCYear.Aexempt);
            this.CheckAndAssingPercentageValue(this.CGTRate, oldHMRCYear.CGTRate, newHMRCYear.CGTRate);
            this.CheckAndAssingPercentageValue(this.HighCGT, oldHMRCYear.HighCGT, newHMRCYear.HighCGT);
            this.CheckAndAssingPercentageValue(this.EntRate, oldHMRCYear.EntRate, newHMRCYear.EntRate);
            this.CheckAndAssingValue(this.First10K, oldHMRCYear.First10K, newHMRCYear.First10K);
            this.CheckAndAssingValue(this.After10K, oldHMRCYear.After10K, newHMRCYear.After10K);
            this.CheckAndAssingValue(this.MileLim, oldHMRCYear.MileLim, newHMRCYear.MileLim);
            this.CheckAndAssingValue(this.TaxDiff, oldHMRCYear.TaxDiff, newHMRCYear.TaxDiff);
            this.CheckAndAssingPercentageValue(this.VAT, oldHMRCYear.VAT, newHMRCYear.VAT);
            this.CheckAndAssingDateTimeValue(this.FirstPOA, oldHMRCYear.FirstPOA, newHMRCYear.FirstPOA);
            this.CheckAndAssingDateTimeValue(this.SecondPOA, oldHMRCYear.SecondPOA, newHMRCYear.SecondPOA);
            this.CheckAndAssingDateTimeValue(this.FinalPay, oldHMRCYear.FinalPay, newHMRCYear.FinalPay);
        }
    }
}
