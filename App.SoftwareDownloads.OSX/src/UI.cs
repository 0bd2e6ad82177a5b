/*
 * Gives the software-downloads interface its macOS behaviour: it loads the normal or unavailable
 * icon from resources in this assembly, wraps it for the shared image interface, and opens URLs.
 */
#region U S I N G S


using AF.Common;

using App.SoftwareDownloads.Common;

using Lib.OSX.AppCore;

using MonoMac.AppKit;
using MonoMac.Foundation;

#endregion

namespace App.SoftwareDownloads.OSX
{
    public class UI : ISoftwareDownloadsUserInterface
    {
        #region P U B L I C   M E T H O D S

        public UI()
        {
        }

        public IImage GetApplicationIcon(bool disabled)
        {
            // True selects the unavailable icon; the lookup searches the assembly that contains
            // UI.
            var result = Lib.OSX.ImageLoaderManger.ResourceImageLoader.Load(
                disabled ? Resources.Images.DARHBOARD_SB_ICON_DISABLE : Resources.Images.DARHBOARD_SB_ICON,
                typeof(UI).Assembly
            );
            return new Lib.OSX.OSXImage(result);
        }

        #endregion

        #region I S O F T W A R E   D O W N L O A D S   U S E R   I N T E R F A C E  

        public void LaunchBrowser(string url)
        {
            // The system workspace opens the URL in its default application.
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(url));
        }

        #endregion
    }
}
