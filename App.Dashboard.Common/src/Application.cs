/*
 * Runs the dashboard application. Start either hands the UI every application but the first in the
 * list, each with its editions, and shows notifications, or, when auto-launch feature code 1 is
 * granted, activates the application with `_tuGuid` if any of its editions is available. A
 * one-shot timer synchronises and refreshes notifications, first at Start and then every ten
 * minutes while `_aI` is set. Stop clears `_aI`, which ends the rescheduling. `UI` must be
 * assigned before Start.
 */
using System;
using System.Linq;
using System.Threading;
using AF.Common;

namespace App.Dashboard.Common
{
   public class Application : IApplication, IDashboardApplication
   {
      /// <summary>
      /// Milliseconds between synchronisations: 600000 ms is ten minutes.
      /// </summary>
      private const int _syncInterval = 600000;
      private const string _notificationPage = "@/@/@/dashboardnotes";
      private const int _dashboardAutoLaunchTUFeatureCode = 1;

      private IDashboardUserInterface _uI;
      private IApplicationInterface _aI;
      private System.Threading.Timer _syncTimer;

      private Guid _tuGuid = new Guid("1E7F6FF2-555D-4060-B101-416C705E057D");

      public Application()
      {
         _aI = null;
         _uI = null;
         // Created without a due time, so the timer stays idle until Start arms it.
         _syncTimer = new System.Threading.Timer(SyncTimerCallback);
      }

      public Guid AppId
      {
         get { return new Guid("{917792E7-423D-4D20-B814-052C19461704}"); }
      }

      public IUserInterface UI
      {
         get { return _uI; }
         // Throws InvalidCastException if the assigned UI is not an `IDashboardUserInterface`.
         set { _uI = (IDashboardUserInterface)value; }
      }

      public Edition[] GetEditions(int[] featureCodes)
      {
         return null;
      }

      public void Start(IApplicationInterface aI)
      {
         _aI = aI;
         if (!AutoLaunchTu)
         {
            // Skip(1) leaves out the first entry of `Applications`.
            _uI.Start(this, _aI.Applications.Skip(1).Select(a => new ApplicationInfo(a, a.GetEditions(aI.GetFeatures(a)))).ToArray());
            ShowNotifications();
         }
         else
         {
            IApplication tuApplication = _aI.Applications.FirstOrDefault(application => application.AppId == _tuGuid);
            if (tuApplication != null && tuApplication.GetEditions(_aI.GetFeatures(tuApplication)).Any(edition => edition.Available))
               _aI.ActivateApplication(tuApplication);
         }
         // Due time 0 with an infinite period fires once at once; the callback re-arms it each
         // time.
         _syncTimer.Change(0, Timeout.Infinite);
      }

      public void Stop()
      {
         _syncTimer.Change(Timeout.Infinite, Timeout.Infinite);
         _uI.Stop();
         _aI = null;
      }

      public void Show()
      {
         if (!AutoLaunchTu)
            _uI.Show();
      }

      public void Hide()
      {
         _uI.Hide();
      }

      public void Deactivated()
      {
         _aI.DeactivateApplication(this);
      }

      public void Logout()
      {
         _aI.Logout();
      }

      public IconLocation GetIconLocation(IApplication application)
      {
         IconLocation location = null;

         float x;
         float y;

         if (_aI.UserPreferences.GetDashboardIconLocation(application.AppId, out x, out y))
            location = new IconLocation { X = x, Y = y };

         return location;
      }

      public void SetIconLocation(IApplication application, IconLocation location)
      {
         UserPreferencesPage page = _aI.UserPreferences;
         page.SetDashboardIconLocation(application.AppId, location.X, location.Y);
         // The changed page is assigned back through the `UserPreferences` setter.
         _aI.UserPreferences = page;
      }

      public void ApplicationSelected(IApplication application)
      {
         _aI.ActivateApplication(application);
      }

      private bool AutoLaunchTu
      {
         get
         {
            // Checked again on each access, so it needs `_aI` to be set, that is, Start has run
            // and Stop has not.
            return _aI.GetFeatures(this).Contains(_dashboardAutoLaunchTUFeatureCode);
         }
      }

      private void ShowNotifications()
      {
         NotificationsPage notificationsPage = _aI.PageRead<NotificationsPage>(this, _notificationPage);

         // A missing page leaves the previously shown notifications in place.
         if (notificationsPage != null)
            _uI.Notifications = notificationsPage.HTML;
      }

      private void SyncTimerCallback(object state)
      {
         // A local copy, so a Stop that clears `_aI` during the callback cannot cause a null
         // dereference partway through.
         IApplicationInterface aI = _aI;
         if (aI == null)
            return;
         // Failures are swallowed, so the next attempt is still scheduled below.
         try
         {
            aI.Synchronise(this, true, new string[0], new Guid[0]);
            ShowNotifications();
         }
         catch (Exception)
         {
         }
         // Re-arms after each attempt while the application is still started.
         if (_aI != null)
            _syncTimer.Change(_syncInterval, Timeout.Infinite);
      }
   }
}
