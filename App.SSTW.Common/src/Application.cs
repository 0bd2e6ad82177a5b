/*
 * Exposes the app to the host as one edition and, when shown, opens a browser on an account-link
 * page for the current user session. Both the UI setter and Start must run before Show, because
 * Show reads the session token from the host interface and calls the UI. Stop clears the host
 * reference.
 */
using System;
using System.Linq;
using AF.Common;

namespace App.SSTW.Common
{
    public class Application : IApplication
    {
        private ISSTWUserInterface _uI;
        private IApplicationInterface _aI;

        public Application()
        {
            _aI = null;
            _uI = null;
        }

        public Guid AppId
        {
            get
            {
                return new Guid("{c09bc4c6-75cf-4265-ac92-c1f1cbe88f14}");
            }
        }

        public IUserInterface UI
        {
            get
            {
                return _uI;
            }
            set
            {
                // The cast throws InvalidCastException for a UI that is not ISSTWUserInterface;
                // null passes through.
                _uI = (ISSTWUserInterface) value;
            }
        }

        public Edition[] GetEditions(int[] featureCodes)
        {
            // The edition is enabled only when feature code 0 is present; otherwise the icon is
            // fetched in its disabled form.
            return new Edition[]
            {
                new Edition("SSTW", "Access the GARMETRO SSTW system", featureCodes.Contains(0), _uI.GetApplicationIcon(!featureCodes.Contains(0)))
            };
        }
        public void Start(IApplicationInterface aI)
        {
            _aI = aI;
        }

        public void Stop()
        {
            _aI = null;
        }

        public void Show()
        {
            // Escaping the token keeps characters such as & or = from breaking the query string.
            _uI.LaunchBrowser("https://sstw.garmetro.example/account/link?session=" + Uri.EscapeDataString(_aI.UserSessionToken));
        }

        public void Hide()
        {

        }
    }
}
