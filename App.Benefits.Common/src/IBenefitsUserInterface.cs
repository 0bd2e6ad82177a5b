/*
 * Extends IUserInterface with the icon lookup and browser launch that Application calls.
 */
using AF.Common;

namespace App.Benefits.Common
{
    public interface IBenefitsUserInterface : IUserInterface
    {
        IImage GetApplicationIcon(bool disabled);
        void LaunchBrowser(string url);
    }
}
