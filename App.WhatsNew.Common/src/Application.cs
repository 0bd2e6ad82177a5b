/*
 * Exposes one edition to the host through IApplication and opens a fixed web page when shown. The
 * host must assign UI, which must be an IWhatsNewUserInterface, before calling GetEditions or
 * Show. Start and Stop only store or clear the host interface.
 */
using System;

using AF.Common;

using System.Linq;

namespace App.WhatsNew.Common
{
    public class Application : IApplication
    {
        private IWhatsNewUserInterface _uI;
        private IApplicationInterface _aI;
        public Application()
        {
            _aI = null;
            _uI = null;
        }
        #region IApplication Members
        public Guid AppId{ get { return new Guid("{FF6BDA04-1C5A-4A89-BA70-DE3C475232B5}"); } }
        public IUserInterface UI { get { return _uI; } set { _uI = (IWhatsNewUserInterface)value; } }
        public Edition[] GetEditions(Int32[] featureCodes)
        {
            // Feature code 0 marks the edition available and selects the enabled icon: {3, 0}
            // gives an enabled icon, {3} a disabled one.
            return new Edition[] { new Edition("What's New", "Everything that's new from GARMETRO", featureCodes.Contains(0), _uI.GetApplicationIcon(!featureCodes.Contains(0))) };
        }
        public void Start(IApplicationInterface aI) { _aI = aI; }
        public void Stop() { _aI = null; }
        public void Show()
        {
            _uI.LaunchBrowser(@"http://garmetro.example/whats-new-from-garmetro");
        }
        public void Hide() { }
        #endregion
    }
}
