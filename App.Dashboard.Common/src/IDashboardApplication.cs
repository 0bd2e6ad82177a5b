/*
 * Callbacks from the dashboard UI to the application that drives it.
 */
using AF.Common;

namespace App.Dashboard.Common
{
   public interface IDashboardApplication
   {
      void Deactivated();
      void Logout();
      IconLocation GetIconLocation(IApplication application);
      void SetIconLocation(IApplication application, IconLocation location);
      void ApplicationSelected(IApplication application);
   }
}
