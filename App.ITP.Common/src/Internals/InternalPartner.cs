/*
 * Holds one partner's figures for a project as plain settable values; the constructor turns
 * Spshares and Inco on, and everything else starts at zero, false or null.
 */
namespace App.ITP.Common.Internals
{
    public class InternalPartner
    {
        #region Properties

        public string Name { get; set; }

        public bool IsModified { get; set; }

        /// <summary>
        /// Read as a percentage: RaisePartnersRequiredIncome divides it by 100 to get this
        /// partner's share of a change in total required income.
        /// </summary>
        public int ProfitPer { get; set; }

        public int FProfit { get; set; }

        public int RIncome { get; set; }

        public int OIncome { get; set; }

        public bool Spshares { get; set; }

        public int SpIncome { get; set; }

        public int SpDiv { get; set; }

        public int CarBik { get; set; }

        public int RunCost { get; set; }

        public int BMile { get; set; }

        public bool Inco { get; set; }

        #endregion

        #region API

        public InternalPartner()
        {
            Spshares = true;
            Inco = true;
        }

        
        #endregion
    }
}
