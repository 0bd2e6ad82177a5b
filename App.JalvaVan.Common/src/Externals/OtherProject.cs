/*
 * Base class for priced side projects such as mortgage references. It holds the shared id, type,
 * selection and payment flags, and each subclass computes its own Price from QuoteOptions.
 */
using App.JalvaVan.Common.Internals;

namespace App.JalvaVan.Common.Externals
{
    public abstract class OtherProject
    {
        internal abstract double Price(QuoteOptions quoteOptions);
        public string Id { get; internal set; }
        public int Type { get; internal set; }
        public string Description { get; set; }

        public bool MonthlyNotUpFront { get; set; }

        public bool Started { get; internal set; }
        public bool Selected { get; internal set; }
        public int Order { get; set; }

        protected OtherProject()
        {
        }

        /// <summary>
        /// Type holds these values as an int, so a MortgageReference stores 2.
        /// </summary>
        internal enum ProjectType
        {
            SpecialProject = 1,
            MortgageReference = 2,
            YourTaxInternal = 3
        }
    }
}
