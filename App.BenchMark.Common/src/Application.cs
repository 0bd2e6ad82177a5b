/*
 * Connects the BenchMark application to a host through IApplication. The host assigns UI, then
 * calls Start with an application interface whose session token Show passes to the browser. UI
 * must be set before GetEditions or Show, and Show works only between Start and Stop, since Stop
 * clears that interface.
 */
using AF.Common;
using System;
using System.Linq;

namespace App.BenchMark.Common
{
    public class Application : IApplication
    {
        public Application()
        {
            _aI = null;
            _uI = null;
        }

        public Guid AppId
        {
            // A new Guid is built on each call, but it always holds the same fixed value.
            get { return new Guid("{93312129-15F9-4CE5-A837-E864E4A76A74}"); }
        }

        public IUserInterface UI
        {
            get
            {
                return _uI;
            }

            set
            {
                // A UI that does not implement IBenchMarkUserInterface throws InvalidCastException
                // here.
                _uI = (IBenchMarkUserInterface)value;
            }
        }

        public Edition[] GetEditions( int[] featureCodes )
        {
            // With feature codes [0, 5] the edition is a trial with an enabled icon; with [5] it
            // is not a trial and its icon is disabled.
            return new[]
            {
                new Edition
                (
                    name: "BenchMark",
                    description: "Access your GARMETRO BenchMark software",
                    trial: featureCodes.Contains( 0 ),
                    icon: _uI.GetApplicationIcon( disabled: !featureCodes.Contains( 0 ) )
                )
            };
        }

        public void Start( IApplicationInterface aI )
        {
            _aI = aI;
        }

        public void Stop()
        {
            _aI = null;
        }

        public void Show()
        {
            // The token is escaped so that characters such as & or = cannot end the query
            // parameter early.
            _uI.LaunchBrowser( "https://benchmark.garmetro.example/login?session=" + Uri.EscapeDataString( _aI.UserSessionToken ) );
        }

        public void Hide()
        {
        }

        // Private members
        IBenchMarkUserInterface _uI;
        IApplicationInterface _aI;
    }
}
