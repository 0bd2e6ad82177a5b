namespace Lib.Common.Modes
{
    /// <summary>
    /// Marks a mode's controller, the side that IModalUserInterface.EnterMode is handed.
    /// </summary>
    public interface IModeController
    {
    }
}
