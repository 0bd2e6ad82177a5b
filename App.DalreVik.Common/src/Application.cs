/*
 * Connects a single-edition application to a host: the host sets UI and passes its application
 * interface to Start, and Show uses both to open a browser page carrying a rating and the user's
 * division id. Start must come before Show, and Stop clears the host reference.
 */
using System;
using System.Linq;
using AF.Common;

namespace App.DalreVik.Common {
  public class Application : IApplication {

    #region private members

    private IDalreVikUserInterface _uI;
    private IApplicationInterface _aI;

    #endregion

    public Application() {
      _aI = null;
      _uI = null;
    }

    public Guid AppId {
      get { return new Guid("{99F13ECB-0410-400D-803E-85560224894B}");  }
    }

    public IUserInterface UI {
      get { return _uI; }
      set { _uI = (IDalreVikUserInterface)value; }
    }

    /// <summary>
    /// Returns one edition, which is enabled and gets a normal icon only when feature code 0 is
    /// present; UI must be set first.
    /// </summary>
    public Edition[] GetEditions(int[] featureCodes) {     
      Edition edition = new Edition("UK's Best", 
        "Update your practice's entry details for the GARMETRO UK's Best Practice award", 
        featureCodes.Contains(0), _uI.GetApplicationIcon(!featureCodes.Contains(0)));
      return new Edition[] { edition }; 
    }
 
    public void Start(IApplicationInterface aI) {
      _aI = aI;
    }
  
    public void Stop() {
      _aI = null;
    }

    /// <summary>
    /// The rating is the highest of feature codes 6, 5 and 4 that is present, else 0; for example,
    /// features {4, 6} give 6.
    /// </summary>
    public void Show() {
      int[] features = _aI.GetFeatures(this);
      int rating = 0;
      if (features.Contains(6)) {
        rating = 6;
      }
      else if (features.Contains(5)) {
        rating = 5;

      }
      else if (features.Contains(4)) {
        rating = 4;
      }
      _uI.LaunchBrowser("http://guide.example/GARMETROHome.aspx?strRating="+rating.ToString()+"&customerId=" + _aI.UserDivisionId.ToString());
    }

    public void Hide() {
    }

  }
}
