/*
 * Plugs a member benefits portal into a host through IApplication. The host assigns the UI, and
 * Start and Stop store and clear the host interface. GetEditions and Show call into the UI, so it
 * must be set before either is used.
 */
using System;
using System.Linq;
using AF.Common;

namespace App.Benefits.Common
{
    public class Application : IApplication
    {
        IBenefitsUserInterface _uI;
        IApplicationInterface _aI;

        public Application()
        {
            _aI = null;
            _uI = null;
        }

        public Guid AppId
        {
            get
            {
                return new Guid("{D64D21DD-19DE-4073-B64C-C3FBF73250D7}");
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
                // Any IUserInterface that is not an IBenefitsUserInterface throws
                // InvalidCastException here.
                _uI = (IBenefitsUserInterface)value;
            }
        }

        public Edition[] GetEditions(int[] featureCodes)
        {            
            // Feature code 0 sets the edition's flag and the icon's state together: codes [0] give
            // true and an enabled icon, and [] give false and a disabled icon.
            return new Edition[] { new Edition(
                    "Member Benefits",
                    "Access the Contoso member benefits portal",                    
                    featureCodes.Contains(0), 
                    _uI.GetApplicationIcon(!featureCodes.Contains(0))) };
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
            _uI.LaunchBrowser("https://contoso.example");
        }

        public void Hide()
        {            
        }
    }
}
