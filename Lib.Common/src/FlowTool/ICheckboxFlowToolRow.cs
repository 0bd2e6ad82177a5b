namespace Lib.Common.FlowTool
{
    /// <summary>
    /// Represents a checkbox in the flow tool
    /// </summary>
    public interface ICheckboxFlowToolRow : IFlowToolRow
    {
        /// <summary>
        /// Label to display when the checkbox is off
        /// </summary>
        string OffLabel { get; set; }

        /// <summary>
        /// Label to display when the checkbox is on
        /// </summary>
        string OnLabel { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        bool Value { get; set; }

    }
}
