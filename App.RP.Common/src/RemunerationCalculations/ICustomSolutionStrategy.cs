/*
 * Computes a custom Solution from an illustration page and exposes the net amounts it has cached.
 */
using App.RP.Common.Externals;
using App.RP.Common.Pages;

namespace App.RP.Common.RemunerationCalculations
{
    internal interface ICustomSolutionStrategy
    {
        Solution SolutionFormulas(IllustrationPage page);
        double[] CachedNetAmounts { get; }
    }
}
