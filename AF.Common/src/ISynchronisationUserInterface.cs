namespace AF.Common
{
    /// <summary>
    /// The overlay shown over a module while it synchronises.
    /// </summary>
    public interface ISynchronisationUserInterface
    {
        void ShowOverlay(IUserInterface ui);

        void HideOverlay(IUserInterface ui);

        /// <summary>
        /// Blocks until the user answers, so it must not be called on the main thread.
        /// </summary>
        ResolutionAction ResolveConflict(ConflictType type, IImage pageIcon, string localSummary, string serverSummary);

        void DisplayError(string message, int duration);
    }
}
