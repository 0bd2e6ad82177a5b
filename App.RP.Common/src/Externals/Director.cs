/*
 * Holds one director's name, shareholding and income figures, with a copy constructor that
 * DataEntry uses to duplicate directors. The share figure is stored as a percentage and converted
 * to a fraction on request.
 */
namespace App.RP.Common.Externals
{
    public class Director
    {
        public Director()
        {
            // A new director starts with an empty name rather than null.
            Name = "";
        }

        public Director(Director director)
        {
            Name = director.Name;
            PercentageOfShares = director.PercentageOfShares;
            SalaryAlreadyPaid = director.SalaryAlreadyPaid;
            OtherTaxableIncome = director.OtherTaxableIncome;
        }

        public string Name { get; set; }
        public double PercentageOfShares { get; set; }
        public double SalaryAlreadyPaid { get; set; }
        public double OtherTaxableIncome { get; set; }

        internal double GetPercentageOfShares()
        {
            // Divides by 100, so a stored 25 gives 0.25.
            return PercentageOfShares / 100;
        }
    }
}
