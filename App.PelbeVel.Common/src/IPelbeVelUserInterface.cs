/*
 * UI services Application needs: an edition icon and browser launching.
 */
using AF.Common;

namespace App.PelbeVel.Common
{
    public interface IPelbeVelUserInterface : IUserInterface
    {
        IImage GetApplicationIcon(bool disabled);

        void LaunchBrowser(string url);
    }
}
