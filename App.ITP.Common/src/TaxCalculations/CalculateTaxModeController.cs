/*
 * Abstract base for mode controllers that need a tax calculator; it passes the application objects
 * to the base class and keeps the calculator for subclasses.
 */
using Lib.Common.Modes;
using AF.Common;

namespace App.ITP.Common.TaxCalculations
{
    internal abstract class CalculateTaxModeController<T> : ModeController<T> where T : IModeUserInterface
    {
        /// <summary>
        /// Read-only, so it is set only in the constructor and subclasses cannot replace it.
        /// </summary>
        protected readonly ITaxCalculator TaxCalculator;

        protected CalculateTaxModeController(IApplication application, IApplicationInterface aI, ITaxCalculator taxCalculator)
            : base(application, aI)
        {
            this.TaxCalculator = taxCalculator;
        }
    }
}
