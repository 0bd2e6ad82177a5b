/*
 * Describes one incorporation project through its trading figures, dates, flags and partners. A
 * new project gets a fresh GUID string as ID, the current local time as IncorpDate, and one
 * partner holding a 100% profit share. The two totals add up partner fields for the illustration
 * page's income spreading.
 */
using System;
using System.Linq;

namespace App.ITP.Common.Internals
{
    public class InternalProject
    {
        #region Fields

        #region Properties

        public string ID { get; set; }

        public string Description { get; set; }

        public int Turn { get; set; }

        public int COS { get; set; }

        public int Ohds { get; set; }

        public int NetProfit { get; set; }

        public int GWill { get; set; }

        public int UELife { get; set; }

        public DateTime IncorpDate { get; set; }

        public bool ERelief { get; set; }

        public bool GWDate { get; set; }

        public InternalPartner[] Partners { get; set; }

        #endregion

        #endregion

        #region API


        public InternalProject()
        {
            ID = System.Guid.NewGuid().ToString();
            ERelief = false;
            GWDate = false;
            IncorpDate = DateTime.Now;
            // The single default partner takes the whole share, so the partners' ProfitPer values
            // add up to 100 from the start.
            Partners = new[] { new InternalPartner() };
            Partners[0].ProfitPer = 100;
        }


        #region Business Logic Functions

        #region Partner Calculations

        /// <summary>
        /// Enumerable.Sum over ints is checked, so a total beyond int range throws
        /// OverflowException; an empty Partners array gives 0.
        /// </summary>
        internal int PartnersTotalRequiredIncome => Partners.Sum(partner => partner.RIncome);
        internal int PartnersTotalMinimumIncome => Partners.Sum(partner => partner.FProfit);

        #endregion

        #endregion

        #endregion
    }
}
