/*
 * Lets a host run this application through IApplication. The host sets UI, calls Start to pass its
 * interface, and Show then reads the domain from the global info page and opens a logon URL
 * carrying the session token. Show needs Start to have been called first, and Stop clears that
 * interface.
 */
using AF.Common;
using Lib.Common.Pages;
using System;
using System.Linq;

namespace App.PelbeVel.Common
{
    public class Application : IApplication
    {
        private IPelbeVelUserInterface _uI;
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
                return new Guid("218959c5-b757-498f-8bf0-2dc9b59c2892");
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
                // The cast throws InvalidCastException if the host assigns a user interface that
                // does not implement IPelbeVelUserInterface.
                _uI = (IPelbeVelUserInterface)value;
            }
        }

        /// <summary>
        /// The edition is enabled only when feature code 0 is present, and otherwise the icon is
        /// requested disabled. For example, {0, 5} gives enabled with a normal icon, while {5}
        /// gives disabled. UI must be set first.
        /// </summary>
        public Edition[] GetEditions(int[] featureCodes)
        {
            return new Edition[] { 
                new Edition("PelbeVel", "Launch PelbeVel from your device and login automatically with this convenient tool",
                    featureCodes.Contains(0), _uI.GetApplicationIcon(!featureCodes.Contains(0))) };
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
            var globalInfo = _aI.PageRead<AppGlobalInfoPage>(this, AppGlobalInfoPage.GetPagePath());
            // The token is escaped so characters such as + or / survive as a query value.
            string url = globalInfo.PelbeVelDomain + "/account/logon?token=" + Uri.EscapeDataString(_aI.UserSessionToken);
            _uI.LaunchBrowser(url);
        }

        public void Hide()
        {
        }
    }
}
