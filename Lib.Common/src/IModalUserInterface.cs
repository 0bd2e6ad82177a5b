namespace Lib.Common
{
    /// <summary>
    /// Represents a User Interface that is capable of entering and leaving modes, known as the modal user interface
    /// </summary>
    public interface IModalUserInterface
    {
        /// <summary>
        /// Called when the user interface is entering the supplied mode and asked to switch to the mode's user interface
        /// </summary>
        /// <returns>Mode's user interface</returns>
        Modes.IModeUserInterface EnterMode(Modes.IModeController controller);


        /// <summary>
        /// Called when the user interface is leaving the supplied mode
        /// </summary>
        void LeaveMode(Modes.IModeUserInterface userInterface);

    }
}
