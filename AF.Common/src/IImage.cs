namespace AF.Common
{
    /// <summary>
    /// Marker for a platform image; each platform casts it back to its own image type.
    /// </summary>
    public interface IImage
    {
    }
}
