/*
 * Adds the icon lookup and browser launch that the application calls on its UI.
 */
using System;

using AF.Common;

namespace App.WhatsNew.Common
{
    public interface IWhatsNewUserInterface : IUserInterface
    {
        IImage GetApplicationIcon(Boolean disabled);
        void LaunchBrowser(String url);
    }
}
