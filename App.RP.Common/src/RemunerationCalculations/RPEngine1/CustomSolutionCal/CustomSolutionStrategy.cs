namespace App.RP.Common.RemunerationCalculations.RPEngine1.CustomSolutionCal
{
    using RP.Common.Externals;
    using RP.Common.Pages;
    using RP.Common.RemunerationCalculations.RPEngine1.YourSolutions;

    /// <summary>
    /// The custom solution of engine 1. The mix of routes is worked out by the route formulas of
    /// RPEngine3 (with this year's rates, so a year with no dividend allowance has none), and the
    /// saving is measured against this engine's own bonus-only solution, as the Your Solutions
    /// screen shows it.
    /// </summary>
    internal class CustomSolutionStrategy : RPEngine3.CustomSolutionCal.CustomSolutionStrategy
    {
        internal CustomSolutionStrategy()
        {
        }

        protected override Solution BonusSolution(IllustrationPage page)
        {
            return new SolutionBonusFomulas(page).CalculateSolution();
        }
    }
}
