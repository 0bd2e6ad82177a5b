namespace Lib.Common.FlowTool
{
    /// <summary>
    /// Represents a decimal value in a flow tool
    /// </summary>
    public interface IDecimalFlowToolRow : IFlowToolRow
    {
        /// <summary>
        /// Value
        /// </summary>
        double Value { get; set; }

    }
}
