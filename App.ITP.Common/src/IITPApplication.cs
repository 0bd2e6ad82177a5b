namespace App.ITP.Common
{
    /// <summary>
    /// Interface to application containing ITP so if data changes, the application can be updated.
    /// </summary>
    public interface IITPApplication
    {
        /// <summary>
        /// Called by custom ITP when the app is deactivated to prepare for a possible data save request
        /// </summary>
        void Deactivated();
    }
}
