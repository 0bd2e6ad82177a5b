namespace Lib.Common.FlowTool
{
    /// <summary>
    /// Identifies a tile shown in a flow-tool tile stack.
    /// </summary>
    public interface IFlowToolTile
    {
    }
}
