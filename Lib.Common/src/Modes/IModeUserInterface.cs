namespace Lib.Common.Modes
{
    /// <summary>
    /// Marks a mode's user interface, the one IModalUserInterface.EnterMode returns.
    /// </summary>
    public interface IModeUserInterface
    {
    }
}
