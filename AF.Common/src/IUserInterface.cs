namespace AF.Common
{
    /// <summary>
    /// Marker for a module's user interface; each platform casts it to its own interface.
    /// </summary>
    public interface IUserInterface
    {
    }
}
