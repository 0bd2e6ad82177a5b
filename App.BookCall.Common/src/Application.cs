/*
 * Connects a call-booking feature to a host that drives it through IApplication. The host assigns
 * UI, which must be an IBookCallUserInterface because the setter casts it. Start and Stop hold or
 * drop the host interface, and Show passes a fixed scheduling address to the UI's browser
 * launcher.
 */
using System;
using System.Linq;
using AF.Common;

namespace App.BookCall.Common
{
    public class Application : IApplication
    {
        IBookCallUserInterface _uI;
        IApplicationInterface _aI = null;

        public Application()
        { 
            _aI = null;
            _uI = null;
        }

        #region IApplication Members

        public Guid AppId
        {
            // A new Guid is built on each read, but its value never changes, so the id stays
            // stable.
            get { return new Guid("{5942282D-754C-4468-AED9-7B9327AE7945}"); }
        }

        public IUserInterface UI
        {
            get { return _uI; }
            // The cast throws InvalidCastException for any other IUserInterface type, while null
            // passes through.
            set { _uI = (IBookCallUserInterface)value; }
        }

        /// <summary>
        /// Returns one edition, enabled only when featureCodes contains 0, with its icon requested
        /// as disabled otherwise; for example [3] yields a disabled edition and a disabled icon. UI
        /// must be set first.
        /// </summary>
        public Edition[] GetEditions(int[] featureCodes)
        {
            return new Edition[]{
                new Edition("Book a Call", "Book a call from the Northwind team", featureCodes.Contains(0), _uI.GetApplicationIcon(!featureCodes.Contains(0)))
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
            _uI.LaunchBrowser("https://scheduling.example/schedule.php");
        }

        /// <summary>
        /// Has no effect, so nothing opened by Show is closed.
        /// </summary>
        public void Hide()
        {
        }

        #endregion
    }

    public interface IBookCallUserInterface : IUserInterface
    {
        IImage GetApplicationIcon(bool disabled);

        void LaunchBrowser(string url);
    }

}
