namespace Lib.Common.FlowTool
{
    /// <summary>
    /// Represents a discounted price in a flow tool
    /// </summary>
    public interface IDiscountFlowToolTile : IFlowToolTile
    {
        /// <summary>
        /// Value
        /// </summary>
        string Price { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        int DiscountPercentage { get; set; }
    }
}
