/*
 * Holds an array of per-tax-year HMRC rate records and supplies a built-in default set of them.
 * The array is kept in the _hmrcYears cache. The getter passes that cache by ref to GetObject, the
 * setter only replaces it, and BeforeSerialise writes it back under the hmrcYears key. The copy
 * constructor gives the copy its own HMRCYear instances, and the static members return three fixed
 * paths and build the default master page.
 */
using System;
using AF.Common;
using Lib.Common.Externals;

namespace Lib.Common.Pages
{
    public class HMRCPage : Page
    {
        /// <summary>
        /// Shared by the getter, the setter and BeforeSerialise. It stays null until GetObject
        /// fills it or a value is assigned.
        /// </summary>
        private HMRCYear[] _hmrcYears;

        private const string _hmrcYearsFieldKey = "hmrcYears";

        /// <summary>
        /// The three paths differ only in the number of "@" segments before hmrc: one for the
        /// master page, four for the company page and five for the page path.
        /// </summary>
        private const string _hmrcMasterPagePath = "@/hmrc";
        private const string _hmrcCompanyPagePath = "@/@/@/@/hmrc";
        private const string _hmrcPagePath = "@/@/@/@/@/hmrc";

        public HMRCPage()
        {
            
        }

        public HMRCPage(HMRCPage original)
            : base(original)
        {
            // If the original's array is null, the copy keeps whatever the base copy carried.
            // Otherwise the array is rebuilt, so each element of the copy is a new HMRCYear object
            // rather than one shared with the original.
            if (original.HMRCYears != null)
            {
                // The new array has the same length and order as the original's.
                HMRCYears = new HMRCYear[original.HMRCYears.Length];
                for (int i = 0; i < original.HMRCYears.Length; ++i )
                {
                    HMRCYears[i] = new HMRCYear(original.HMRCYears[i]);
                }
            }
        }

        public HMRCYear[] HMRCYears
        {
            get { return GetObject(_hmrcYearsFieldKey, ref _hmrcYears); }
            // The setter does not call SetObject, so a new array is written to the page's stored
            // data only when BeforeSerialise runs.
            set { _hmrcYears = value; }
        }

        protected override void BeforeSerialise()
        {
            // Writes whatever the cache holds at serialisation time, so in-place edits to elements
            // of an array returned by the getter are included as well.
            SetObject(_hmrcYearsFieldKey, _hmrcYears);
        }

        #region Static functions

        public static string GetMasterPagePath()
        {
            return _hmrcMasterPagePath;
        }

        public static string GetCompanyPagePath()
        {
            return _hmrcCompanyPagePath;
        }

        public static string GetPagePath()
        {
            return _hmrcPagePath;
        }

        /// <summary>
        /// Builds a fresh page on each call, so editing the result never alters another caller's
        /// page. The three records use the same set of properties but differ in several values. For
        /// example, DivAll goes 0, 0, 5000 and CTCredit goes 0.1, 0.1, 0 across the three.
        /// </summary>
        public static HMRCPage DefaultMasterPage()
        {
            HMRCPage hmrcPage = new HMRCPage();

            // In each record, FinalPay falls one year after FirstPOA and SecondPOA six months
            // after it. Each record's StartTaxYr is the day after the previous record's EndTaxYr.
            HMRCYear year2014 = new HMRCYear
            {
                Year = "2014-15",
                ITPA = 10000,
                ITHighBand = 31865,
                ITAddBand = 150000,
                AllAdd = 100000,
                ITBasic = 0.20,
                ITHigher = 0.40,
                ITAdd = 0.45,
                DivAll = 0,
                BRDivs = 0.00,
                CTDivs = 0.325,
                ARDivs = 0.375,
                ITCumHR = 6373,
                ITLoan = 0.0325,
                CTSmall = 0.20,
                CTFull = 0.21,
                CTProfitSmall = 300000,
                CTProfitBig = 1500000,
                CTMargFrac = 0.0025,
                CTCredit = 0.1,
                MRTaxRate = 0.2115,
                EESprimary = 7956,
                EESupper = 41865,
                EEShigher = 0.0200,
                EESrate = 0.12,
                ERSlower = 7956,
                ERSrate = 0.138,
                Cweekly = 2.75,
                Cexception = 5885,
                CFLower = 7956,
                CFUpper = 41865,
                Chigher = 0.02,
                Crate = 0.09,
                Aexempt = 11000,
                CGTRate = 0.18,
                HighCGT = 0.28,
                EntRate = 0.1,
                First10K = 0.45,
                After10K = 0.25,
                MileLim = 10000,
                TaxDiff = 4000,
                VAT = 0.20,
                StartTaxYr = new DateTime(2014, 4, 6),
                EndTaxYr = new DateTime(2015, 4, 5),
                FirstPOA = new DateTime(2015, 1, 31),
                SecondPOA = new DateTime(2015, 7, 31),
                FinalPay = new DateTime(2016, 1, 31),
            };
            
            // Compared with the 2014-15 record, ITPA rises from 10000 to 10600, CTFull drops from
            // 0.21 to 0.20 and CTMargFrac from 0.0025 to 0. The pattern of payment dates is the
            // same.
            HMRCYear year2015 = new HMRCYear
            {
                Year = "2015-16",
                ITPA = 10600,
                ITHighBand = 31785,
                ITAddBand = 150000,
                AllAdd = 100000,
                ITBasic = 0.20,
                ITHigher = 0.40,
                ITAdd = 0.45,
                DivAll = 0,
                BRDivs = 0.00,
                CTDivs = 0.325,
                ARDivs = 0.375,
                ITCumHR = 6357,
                ITLoan = 0.0300,
                CTSmall = 0.20,
                CTFull = 0.20,
                CTProfitSmall = 300000,
                CTProfitBig = 1500000,
                CTMargFrac = 0.000,
                CTCredit = 0.1,
                MRTaxRate = 0.20,
                EESprimary = 8060,
                EESupper = 42385,
                EEShigher = 0.0200,
                EESrate = 0.12,
                ERSlower = 8060,
                ERSrate = 0.138,
                Cweekly = 2.80,
                Cexception = 5965,
                CFLower = 8060,
                CFUpper = 42385,
                Chigher = 0.02,
                Crate = 0.09,
                Aexempt = 11100,
                CGTRate = 0.18,
                HighCGT = 0.28,
                EntRate = 0.10,
                First10K = 0.45,
                After10K = 0.25,
                MileLim = 10000,
                TaxDiff = 4000,
                VAT = 0.20,
                StartTaxYr = new DateTime(2015, 4, 6),
                EndTaxYr = new DateTime(2016, 4, 5),
                FirstPOA = new DateTime(2016, 1, 31),
                SecondPOA = new DateTime(2016, 7, 31),
                FinalPay = new DateTime(2017, 1, 31),
            };
            
            // Labelled "2016-17", with dates for the 2016-17 tax year.
            HMRCYear hmrc2016 = new HMRCYear
            {
                Year = "2016-17",
                ITPA = 11000,
                ITHighBand = 32000,
                ITAddBand = 150000,
                AllAdd = 100000,
                ITBasic = 0.20,
                ITHigher = 0.40,
                ITAdd = 0.45,
                DivAll = 5000,
                BRDivs = 0.075,
                CTDivs = 0.325,
                ARDivs = 0.381,
                ITCumHR = 6400,
                ITLoan = 0.0300,
                CTSmall = 0.20,
                CTFull = 0.20,
                CTProfitSmall = 300000,
                CTProfitBig = 1500000,
                CTMargFrac = 0.000,
                CTCredit = 0,
                MRTaxRate = 0.20,
                EESprimary = 8060,
                EESupper = 42385,
                EEShigher = 0.0200,
                EESrate = 0.12,
                ERSlower = 8060,
                ERSrate = 0.138,
                Cweekly = 2.80,
                Cexception = 5965,
                CFLower = 8060,
                CFUpper = 42385,
                Chigher = 0.02,
                Crate = 0.09,
                Aexempt = 11100,
                CGTRate = 0.18,
                HighCGT = 0.28,
                EntRate = 0.10,
                First10K = 0.45,
                After10K = 0.25,
                MileLim = 10000,
                TaxDiff = 4000,
                VAT = 0.20,
                StartTaxYr = new DateTime(2016, 4, 6),
                EndTaxYr = new DateTime(2017, 4, 5),
                FirstPOA = new DateTime(2017, 1, 31),
                SecondPOA = new DateTime(2017, 7, 31),
                FinalPay = new DateTime(2018, 1, 31),
            };
            
            // Stored oldest first. The array sits only in the cache until BeforeSerialise writes
            // it under the hmrcYears key.
            hmrcPage.HMRCYears = new HMRCYear[] { year2014, year2015, hmrc2016 };

            return hmrcPage;
        }


        #endregion
    }
}
