/*
 * UI services this app needs beyond the base interface: edition icon and browser launch.
 */
using AF.Common;

namespace App.SSTW.Common
{
    public interface ISSTWUserInterface : IUserInterface
    {
        IImage GetApplicationIcon(bool disabled);
        void LaunchBrowser(string url);
    }
}
