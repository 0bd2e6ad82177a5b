using AF.Common;
using App.RP.Common.Pages;
using Lib.Common.Modes;

namespace App.RP.Common.RemunerationCalculations
{
    /// <summary>
    /// Base for the modes that calculate on a quote. The engine is the one RPGlobalInfoPage names
    /// for the quote's tax year; a year with no engine name uses the first name.
    /// </summary>
    internal abstract class CalculateTaxModeController<TModeUserInterface> : ModeController<TModeUserInterface> where TModeUserInterface : IModeUserInterface
    {
        private IRemunerationCalculations _calculator;

        /// <summary>
        /// rpQuotePage is null when the mode works on division options rather than a quote.
        /// </summary>
        protected CalculateTaxModeController(IApplication application, IApplicationInterface aI, RPGlobalInfoPage globalInfoPage, IllustrationPage rpQuotePage)
            : base(application, aI)
        {
            GlobalInfoPage = globalInfoPage;
            RPQuotePage = rpQuotePage;
        }

        public RPGlobalInfoPage GlobalInfoPage { get; private set; }

        public IllustrationPage RPQuotePage { get; private set; }

        /// <summary>
        /// Without a quote the division's tax year is not known here, so the first engine is used.
        /// </summary>
        internal IRemunerationCalculations Calculator
        {
            get
            {
                if (_calculator == null)
                {
                    _calculator = RemunerationFactory.SharedRemunerationCalculations(EngineName);
                }
                return _calculator;
            }
        }

        internal string EngineName
        {
            get
            {
                var engineNames = GlobalInfoPage.EngineNames;
                int idx = RPQuotePage != null ? RPQuotePage.QuoteOptions.DefaultTaxYearIndex : 0;
                return (engineNames.Length > idx) ? engineNames[idx] : engineNames[0];
            }
        }
    }
}
