using AF.Common;

namespace App.DalreVik.Common {
  /// <summary>
  /// Host-specific UI services needed by the DalreVik application.
  /// </summary>
  public interface IDalreVikUserInterface : IUserInterface {
    IImage GetApplicationIcon(bool disabled);
    void LaunchBrowser(string url);
  }
}
