namespace AF.Common
{
    /// <summary>
    /// Deleted: the page was deleted on one side and changed on the other. DataChanged: it changed
    /// on both sides.
    /// </summary>
    public enum ConflictType
    {
        Deleted,
        DataChanged
    }
}
