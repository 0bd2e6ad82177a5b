/*
 * Carries the summary screen's inputs and derived values: taxable profit, required income, a 0 to
 * 100 slider and the resulting salary and dividend values. Equality and hashing compare every
 * public value, so two inputs holding the same numbers count as equal; NeedToRecalculateYourRoute
 * is left out of both. An instance is created from a project with the slider unset at -1, or as a
 * field-by-field copy of another input.
 */
using App.ITP.Common.Internals;

namespace App.ITP.Common.Externals
{
    /// <summary>
    /// External Reference 'Summary Input' - Class for passing scope values between modules of calculations and results
    /// </summary>
    public class SummaryInput
    {
        /// <summary>
        /// Bounds fixed at 0 and 100 by the constructors; nothing here clamps SliderValue to them.
        /// </summary>
        public readonly int SliderMinValue;
        public readonly int SliderMaxValue;
        public bool     UseModifiedData { get; set; }
        public int      TaxableProfit   { get; set; }
        public int      RequiredIncome  { get; set; }
        public int      SliderValue     { get; set; }
        public int      DividendValue   { get; internal set; }
        public int      SalaryValue     { get; internal set; }
        public bool     Enabled         { get; internal set; }

        public SummaryInput()
        {
            SliderMinValue  = 0;
            SliderMaxValue  = 100;
        }

        /// <summary>
        /// Folds all nine values Equals compares by multiplying by 397 and XOR-ing. The properties
        /// are mutable, so an instance's hash changes whenever they do.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = SliderMinValue;
            hashCode = (hashCode * 397) ^ SliderMaxValue;
            hashCode = (hashCode * 397) ^ Enabled.GetHashCode();
            hashCode = (hashCode * 397) ^ TaxableProfit;
            hashCode = (hashCode * 397) ^ RequiredIncome;
            hashCode = (hashCode * 397) ^ UseModifiedData.GetHashCode();
            hashCode = (hashCode * 397) ^ SliderValue;
            hashCode = (hashCode * 397) ^ DividendValue;
            hashCode = (hashCode * 397) ^ SalaryValue;
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            var v = obj as SummaryInput;
            // Anything that isn't a SummaryInput, null included, falls back to reference equality,
            // which gives false.
            if(null == v)
                return base.Equals(obj);
            return  SliderMinValue  == v.SliderMinValue &&
                    SliderMaxValue  == v.SliderMaxValue &&
                    Enabled         == v.Enabled        &&
                    TaxableProfit   == v.TaxableProfit  &&
                    RequiredIncome  == v.RequiredIncome &&
                    UseModifiedData == v.UseModifiedData&&
                    SliderValue     == v.SliderValue    &&
                    DividendValue   == v.DividendValue  &&
                    SalaryValue     == v.SalaryValue;
        }

        internal int SalaryPer
        {
            // Salary share is what the slider leaves of 100: a slider of 30 gives 70, and the
            // unset slider of -1 gives 101.
            get { return 100 - SliderValue; }
        }

        internal bool NeedToRecalculateYourRoute { get; set; }

        /// <summary>
        /// Sentinel that the project constructor puts in SliderValue, lying outside the 0 to 100
        /// slider range.
        /// </summary>
        internal static int SliderDefaultValue = -1;

        /// <summary>
        /// Starts unmodified from the project's net profit and the partners' total required income;
        /// DividendValue and SalaryValue stay 0.
        /// </summary>
        internal SummaryInput(InternalProject project, bool enabled)
            :this()
        {
            UseModifiedData = false;
            SliderValue     = SliderDefaultValue;
            TaxableProfit   = project.NetProfit;
            RequiredIncome  = project.PartnersTotalRequiredIncome;
            Enabled = enabled;
        }

        /// <summary>
        /// Copies every field including NeedToRecalculateYourRoute; it doesn't chain to the
        /// parameterless constructor, so the slider bounds come from the original.
        /// </summary>
        internal SummaryInput(SummaryInput original)
        {
            SliderMinValue              = original.SliderMinValue;
            SliderMaxValue              = original.SliderMaxValue;
            Enabled                     = original.Enabled;
            UseModifiedData             = original.UseModifiedData;
            TaxableProfit               = original.TaxableProfit;
            RequiredIncome              = original.RequiredIncome;
            SliderValue                 = original.SliderValue;
            DividendValue               = original.DividendValue;
            SalaryValue                 = original.SalaryValue;
            NeedToRecalculateYourRoute  = original.NeedToRecalculateYourRoute;
        }

    }
}
