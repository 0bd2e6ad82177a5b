/*
 * Holds the figures entered for one company and its directors. The copy constructor builds an
 * independent copy, creating a new Director for each entry, so edits to the copy's directors do
 * not reach the original. IsValid needs positive profit, a positive amount to distribute and at
 * least one director.
 */
namespace App.RP.Common.Externals
{
    public class DataEntry
    {
        public DataEntry(DataEntry original)
        {
            // A null director array stays null in the copy rather than becoming empty.
            if (original.Directors != null)
            {
                Directors = new Director[original.Directors.Length];
                for (int i = 0; i < original.Directors.Length; ++i)
                {
                    Directors[i] = new Director(original.Directors[i]);
                }
            }

            BusinessDesc = original.BusinessDesc;
            ProfitChargeableToCorporateTax = original.ProfitChargeableToCorporateTax;
            AmountToDistribute = original.AmountToDistribute;
            GrossDistribution = original.GrossDistribution;
            BalanceOnDirectorsLoanAccount = original.BalanceOnDirectorsLoanAccount;
            NumberOfAssociatedCompanies = original.NumberOfAssociatedCompanies;
            AchemyDirectIncludeFinance = original.AchemyDirectIncludeFinance;
        }

        public DataEntry()
        {
        }

        public string BusinessDesc { get; set; }

        public double ProfitChargeableToCorporateTax { get; set; }

        public double AmountToDistribute { get; set; }

        public bool GrossDistribution { get; set; }

        public double BalanceOnDirectorsLoanAccount { get; set; }

        public int NumberOfAssociatedCompanies { get; set; }

        public bool AchemyDirectIncludeFinance { get; set; }

        public Director[] Directors { get; set; }

        public int GetNumberOfOwnerManagers()
        {
            return Directors != null ? Directors.Length : 0;
        }

        internal bool IsValid()
        {
            // Because GetNumberOfAssociatedCompanies adds one, this test passes for any stored
            // count of 0 or more and fails only for -1 or less; for example, 0 entered gives 1,
            // which is greater than 0.
            return ProfitChargeableToCorporateTax > 0 && AmountToDistribute > 0 && GetNumberOfAssociatedCompanies() > 0 && (Directors != null && Directors.Length != 0);
        }

        public int GetNumberOfAssociatedCompanies()
        {
            // Returns the stored count plus one; for example, 2 entered gives 3.
            return NumberOfAssociatedCompanies + 1;
        }
    }
}
