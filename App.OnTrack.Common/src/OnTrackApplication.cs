/*
 * Adapts a single browser-launched edition to the host's IApplication contract. The host sets UI,
 * then Start supplies the application interface that Show reads the session token from. Stop
 * clears it, so Show works only between Start and Stop.
 */
using System;
using System.Linq;
using AF.Common;

namespace App.OnTrack.Common
{
    public class Application : IApplication
    {
        // --------------------------------------
        #region Interfaces
        // --------------------------------------
        private IOnTrackUserInterface _uI;
        private IApplicationInterface _aI;
        #endregion

        // --------------------------------------
        #region Constructors
        // --------------------------------------
        public Application()
        {
            _aI = null;
            _uI = null;
        }
        #endregion

        // --------------------------------------
        #region IApplication Implementation
        // --------------------------------------
        public Guid AppId
        {
            get { return new Guid("{D39A37D3-47D7-4B9A-9045-D27B8FD232B9}"); }
        }

        public IUserInterface UI
        {
            // The cast throws for a user interface that is not an IOnTrackUserInterface; UI must
            // be set before GetEditions or Show.
            set { _uI = (IOnTrackUserInterface) value; }
            get { return _uI; }
        }

        public Edition[] GetEditions(int[] featureCodes)
        {
            // Feature code 0 both enables the edition and selects the normal icon: codes {3, 0}
            // give enabled with disabled=false.
            return new[]
            {
                new Edition
                (
                    "OnTrack",
                    "Access the GARMETRO OnTrack system",
                    featureCodes.Contains(0),
                    _uI.GetApplicationIcon(!featureCodes.Contains(0))
                )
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
            // Escaping keeps characters such as & or = in the token from splitting the query
            // string.
            _uI.LaunchBrowser("https://ontrack.example/account/login?session=" + 
                Uri.EscapeDataString(_aI.UserSessionToken));
        }

        public void Hide()
        {
        }
        #endregion

    }


    public interface IOnTrackUserInterface : IUserInterface
    {
        IImage GetApplicationIcon(bool disabled);
        void LaunchBrowser(string url);
    }
}
