namespace AF.Common
{
    /// <summary>
    /// The user's answer to a sync conflict. For ConflictType.Deleted, KeepLocal means "delete"
    /// and KeepServer means "keep the page", whichever side deleted it.
    /// </summary>
    public enum ResolutionAction
    {
        KeepLocal,
        KeepServer,
        Skip,
        KeepBoth,
        Cancel
    }
}
