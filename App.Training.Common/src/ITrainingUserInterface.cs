/*
 * Adds the icon lookup and browser launch the training application relies on.
 */
namespace App.Training.Common
{
    public interface ITrainingUserInterface : AF.Common.IUserInterface
    {
        AF.Common.IImage GetApplicationIcon(bool disabled);
        void LaunchBrowser(string url);
    }
}
