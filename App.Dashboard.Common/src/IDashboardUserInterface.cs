/*
 * UI contract the dashboard application starts, stops and sends notifications to.
 */
using AF.Common;

namespace App.Dashboard.Common
{
   public interface IDashboardUserInterface : IUserInterface
   {
      void Start(IDashboardApplication dashboard, ApplicationInfo[] appInfo);
      void Stop();
      void Show();
      void Hide();
      string Notifications { set; }
   }
}
