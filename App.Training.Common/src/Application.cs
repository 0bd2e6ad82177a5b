/*
 * Connects a training module to the host framework: a fixed id, one edition gated by feature code
 * 0, and a fixed web page opened on Show. UI must be set before GetEditions or Show, as both call
 * it.
 */
using System.Linq;

namespace App.Training.Common
{
    public class Application : AF.Common.IApplication
    {
        private ITrainingUserInterface _uI;
        private AF.Common.IApplicationInterface _aI;

        public Application()
        {
            _aI = null;
            _uI = null;
        }

        public System.Guid AppId
        {
            get { return new System.Guid("{89539382-F9DB-4452-856D-089430E38A35}"); }
        }

        public AF.Common.IUserInterface UI
        {
            get { return _uI; }
            // Only implementations of ITrainingUserInterface are accepted; any other type throws
            // InvalidCastException here.
            set { _uI = (ITrainingUserInterface)value; }
        }

        public AF.Common.Edition[] GetEditions(int[] featureCodes)
        {
            // Codes {0, 5} give an enabled edition with the normal icon; without 0, a disabled
            // edition with the disabled icon.
            return new[]
                {
                    new AF.Common.Edition("Training for you", "Access all your training tools and resources",
                                          featureCodes.Contains(0),
                                          _uI.GetApplicationIcon(!featureCodes.Contains(0)))
                };
        }

        public void Start(AF.Common.IApplicationInterface aI)
        {
            _aI = aI;
        }

        public void Stop()
        {
            _aI = null;
        }

        public void Show()
        {
            _uI.LaunchBrowser("http://www.members-portal.example/member-training");
        }

        public void Hide()
        {
        }
    }
}
