/*
 * Holds a Year label, a set of numeric figures and five dates as plain settable properties, with a
 * copy constructor that carries each of them across. Only MRTaxRate is derived rather than stored:
 * it is computed on every read from the four CT small/full figures, and its setter discards
 * whatever is assigned.
 */
using System;

namespace Lib.Common.Externals
{
    public class HMRCYear
    {
        public HMRCYear() { }
        /// <summary>
        /// original must not be null. Every member is a double, DateTime or string, so the copy
        /// shares no mutable state with the original.
        /// </summary>
        public HMRCYear(HMRCYear original)
        {
            Year = original.Year;
            ITPA = original.ITPA;
            ITHighBand = original.ITHighBand;
            ITAddBand = original.ITAddBand;
            AllAdd = original.AllAdd;
            ITBasic = original.ITBasic;
            ITHigher = original.ITHigher;
            ITAdd = original.ITAdd;
            DivAll = original.DivAll;
            BRDivs = original.BRDivs;
            CTDivs = original.CTDivs;
            ARDivs = original.ARDivs;
            ITCumHR = original.ITCumHR;
            ITLoan = original.ITLoan;
            CTSmall = original.CTSmall;
            CTFull = original.CTFull;
            CTProfitSmall = original.CTProfitSmall;
            CTProfitBig = original.CTProfitBig;
            CTMargFrac = original.CTMargFrac;
            CTCredit = original.CTCredit;
            // This assignment has no effect; the copy's MRTaxRate comes out equal anyway because
            // it is recomputed from the CT figures copied around it.
            MRTaxRate = original.MRTaxRate;
            EESprimary = original.EESprimary;
            EESupper = original.EESupper;
            EEShigher = original.EEShigher;
            EESrate = original.EESrate;
            ERSlower = original.ERSlower;
            ERSrate = original.ERSrate;
            Cweekly = original.Cweekly;
            Cexception = original.Cexception;
            CFLower = original.CFLower;
            CFUpper = original.CFUpper;
            Chigher = original.Chigher;
            Crate = original.Crate;
            Aexempt = original.Aexempt;
            CGTRate = original.CGTRate;
            HighCGT = original.HighCGT;
            EntRate = original.EntRate;
            First10K = original.First10K;
            After10K = original.After10K;
            MileLim = original.MileLim;
            TaxDiff = original.TaxDiff;
            VAT = original.VAT;
            StartTaxYr = original.StartTaxYr;
            EndTaxYr = original.EndTaxYr;
            FirstPOA = original.FirstPOA;
            SecondPOA = original.SecondPOA;
            FinalPay = original.FinalPay;
        }
		public string Year { get; set; }
		public double ITPA { get; set; }
		public double ITHighBand { get; set; }
		public double ITAddBand { get; set; }
		public double AllAdd { get; set; }
		public double ITBasic { get; set; }
		public double ITHigher { get; set; }
		public double ITAdd { get; set; }
		public double DivAll { get; set; }
		public double BRDivs { get; set; }
		public double CTDivs { get; set; }
		public double ARDivs { get; set; }
		public double ITCumHR { get; set; }
		public double ITLoan { get; set; }
		public double CTSmall { get; set; }
		public double CTFull { get; set; }
		public double CTProfitSmall { get; set; }
		public double CTProfitBig { get; set; }
		public double CTMargFrac { get; set; }
		public double CTCredit { get; set; }
		public double MRTaxRate
		{
			// Straight-line weighted rate between the two profit points, rounded to four decimal
			// places. Example: CTProfitSmall 50000 at CTSmall 0.19 and CTProfitBig 250000 at
			// CTFull 0.25 give (62500 - 9500) / 200000 = 0.265. When the two profit figures are
			// equal the double division yields NaN or infinity instead of throwing.
			get { return Math.Round((CTProfitBig * CTFull - CTProfitSmall * CTSmall) / (CTProfitBig - CTProfitSmall), 4);}
			// The empty setter accepts and discards any value, so MRTaxRate always reflects the
			// current CT figures.
			set{}
		}
		public double EESprimary { get; set; }
		public double EESupper { get; set; }
		public double EEShigher { get; set; }
		public double EESrate { get; set; }
		public double ERSlower { get; set; }
		public double ERSrate { get; set; }
		public double Cweekly { get; set; }
		public double Cexception { get; set; }
		public double CFLower { get; set; }
		public double CFUpper { get; set; }
		public double Chigher { get; set; }
		public double Crate { get; set; }
		public double Aexempt { get; set; }
		public double CGTRate { get; set; }
		public double HighCGT { get; set; }
		public double EntRate { get; set; }
		public double First10K { get; set; }
		public double After10K { get; set; }
		public double MileLim { get; set; }
		public double TaxDiff { get; set; }
		public double VAT { get; set; }
		public DateTime StartTaxYr { get; set; }
        public DateTime EndTaxYr { get; set; }
        public DateTime FirstPOA { get; set; }
        public DateTime SecondPOA { get; set; }
        public DateTime FinalPay { get; set; }
    }
}
