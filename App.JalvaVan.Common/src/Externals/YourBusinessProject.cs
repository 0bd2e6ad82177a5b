/*
 * Holds the state of one business quote, with setters of mixed access: some are settable only at
 * construction, some only from inside the library, and some by any caller. The full constructor
 * copies each argument straight into its property, with no checks or defaults, so nulls and zeros
 * are kept as given. Two static methods convert OfficeUseStates to Lib.Common.FlowTool.PriceMode
 * and back by matching names, and anything unmatched falls back to None.
 */
using Lib.Common;

namespace App.JalvaVan.Common.Externals
{
    /// <summary>
    /// State for one business quote: client details, service levels, sets, summary and office-use
    /// pricing.
    /// </summary>
    public class YourBusinessProject
    {
        /// <summary>
        /// Mirrors FlowTool.PriceMode one to one, so the two conversions below round-trip.
        /// </summary>
        public enum OfficeUseStates { None, FixedDiscount, Discount, FinalFigure, DiscountPercentage = Discount }


        public string Title { get; private set; }
        public string NoCachedDocumentMessage { get; private set; }
        /// <summary>
        /// Unlike Title and the other details with private setters, Description can be replaced
        /// after construction.
        /// </summary>
        public TextSetItem Description { get; set; }
        public string TradingEntity { get; private set; }
        public DateSetItem YearEnd { get; private set; }
        public string SIC2007 { get; private set; }
        public OptionSetItem BusinessType { get; private set; }
        public OptionSetItem AuditRiskType { get; private set; }
        public OptionSetItem AccountingSystem { get; private set; }
        public OptionSetItem TurnoverRange { get; private set; }
        /// <summary>
        /// The array can be swapped wholesale here, while Sets below cannot be swapped after
        /// construction.
        /// </summary>
        public BooleanSetItem[] ServiceLevels { get; set; }
        public string SetsArrayTitle { get; private set; }
        /// <summary>
        /// The private setter stops the array being replaced, but its elements can still be
        /// overwritten through the array itself.
        /// </summary>
        public Set[] Sets { get; private set; }
        public SummaryItem[] SummaryItems { get; set; } // mutable
        /// <summary>
        /// Set from inside the library only. Screens read it.
        /// </summary>
        public double Price { get; internal set; }
        public string InvestmentLine { get; internal set; }
        public string TagLine { get; internal set; }
        public bool MonthlyNotUpfrontPaymentMethod { get; set; }
        /// <summary>
        /// Picks how OfficeUseValue is applied. Converted to and from FlowTool.PriceMode below.
        /// </summary>
        public OfficeUseStates OfficeUseState { get; set; }
        public bool OfficeUseRunningSum { get; set; }
        public double OfficeUseValue { get; set; }
        /// <summary>
        /// Set from inside the library only, unlike OfficeUseValue, which screens may change.
        /// </summary>
        public double OfficeUseTotal { get; internal set; }
        public bool OfficeUseDiscountShownProposal { get; set; }
        public bool DisplayCalculateButton { get; private set; }
        public bool DisplayPayMethodOptions { get; private set; }
        public bool AllowRightSwipe { get; private set; }


        /// <summary>
        /// Leaves every member null, false or zero.
        /// </summary>
        public YourBusinessProject()
        {
        }
        /// <summary>
        /// Both arrays are stored by reference, not copied, so later changes the caller makes to
        /// serviceLevels, sets or summaryItems show through this object.
        /// </summary>
        public YourBusinessProject(string title, string noCachedDocumentMessage, TextSetItem description, string tradingEntity, DateSetItem yearEnd, string sic2007, OptionSetItem businessType, OptionSetItem auditRiskType, OptionSetItem accountingSystem, OptionSetItem turnoverRange, BooleanSetItem[] serviceLevels, string setsArrayTitle, Set[] sets, SummaryItem[] summaryItems, double price, string investmentLine, string tagLine, bool monthlyNotUpfrontPaymentMethod, OfficeUseStates officeUseState, bool officeUseRunningSum, double officeUseValue, double officeUseTotal, bool officeUseDiscountShownProposal, bool displayCalculateButton, bool displayPayMethodOptions, bool allowRightSwipe)
        {
            Title = title;
            NoCachedDocumentMessage = noCachedDocumentMessage;
            Description = description;
            TradingEntity = tradingEntity;
            YearEnd = yearEnd;
            SIC2007 = sic2007;
            BusinessType = businessType;
            AuditRiskType = auditRiskType;
            AccountingSystem = accountingSystem;
            TurnoverRange = turnoverRange;
            ServiceLevels = serviceLevels;
            SetsArrayTitle = setsArrayTitle;
            Sets = sets;
            SummaryItems = summaryItems;
            // Price and OfficeUseTotal are stored as passed; nothing here derives them from Sets,
            // SummaryItems or the office-use settings.
            Price = price;
            InvestmentLine = investmentLine;
            TagLine = tagLine;
            MonthlyNotUpfrontPaymentMethod = monthlyNotUpfrontPaymentMethod;
            // Stored unchanged; any conversion to PriceMode happens only through the static
            // methods below.
            OfficeUseState = officeUseState;
            OfficeUseRunningSum = officeUseRunningSum;
            OfficeUseValue = officeUseValue;
            OfficeUseTotal = officeUseTotal;
            OfficeUseDiscountShownProposal = officeUseDiscountShownProposal;
            DisplayCalculateButton = displayCalculateButton;
            DisplayPayMethodOptions = displayPayMethodOptions;
            AllowRightSwipe = allowRightSwipe;
        }


        /// <summary>
        /// Maps by name. None, and any value not listed, becomes PriceMode.None.
        /// </summary>
        public static Lib.Common.FlowTool.PriceMode OfficeUseStateToPriceMode(OfficeUseStates state)
        {
            // DiscountPercentage has the same underlying value as Discount, so it takes the
            // Discount case. For example, OfficeUseStateToPriceMode(DiscountPercentage) returns
            // PriceMode.Discount.
            switch (state)
            {
                case OfficeUseStates.Discount:
                    return Lib.Common.FlowTool.PriceMode.Discount;
                case OfficeUseStates.FinalFigure:
                    return Lib.Common.FlowTool.PriceMode.FinalFigure;
                case OfficeUseStates.FixedDiscount:
                    return Lib.Common.FlowTool.PriceMode.FixedDiscount;
            }
            // Reached by None and by any out-of-range value cast to OfficeUseStates.
            return Lib.Common.FlowTool.PriceMode.None;
        }
        /// <summary>
        /// Reverse of the mapping above. Unlisted modes become None.
        /// </summary>
        public static OfficeUseStates PriceModeToOfficeUseState(Lib.Common.FlowTool.PriceMode mode)
        {
            // PriceMode.Discount comes back as OfficeUseStates.Discount, which compares equal to
            // DiscountPercentage. A DiscountPercentage state therefore survives the round trip
            // even though it changes name.
            switch (mode)
            {
                case Lib.Common.FlowTool.PriceMode.FixedDiscount:
                    return OfficeUseStates.FixedDiscount;
                case Lib.Common.FlowTool.PriceMode.FinalFigure:
                    return OfficeUseStates.FinalFigure;
                case Lib.Common.FlowTool.PriceMode.Discount:
                    return OfficeUseStates.Discount;
            }
            // Reached by PriceMode.None and by any mode not listed above.
            return OfficeUseStates.None;
        }
    }
}
