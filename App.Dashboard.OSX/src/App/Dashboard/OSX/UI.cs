/*
 * Adapts MainWindowController to the dashboard's user-interface interfaces. Start, Stop, Show and
 * the Notifications setter run their work through ThreadHelper.EnsureOnMainThread. Start creates
 * the controller on first use and reuses it afterwards. Show attaches a window-close handler that
 * reports Deactivated to the dashboard, and Hide detaches it.
 */
using System;
using Lib.OSX;
using Lib.OSX.AppCore;
using App.Dashboard.Common;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.WebKit;

using DORNEVAN.Dashboard;
using AF.Common;

namespace App.Dashboard.OSX
{
	public class UI : IDashboardUserInterface, IUserInterface
	{
		private MainWindowController _mainWindowController;

		public IDashboardApplication Application { get; private set; }

		public UI()
		{
		}

		public void Start (IDashboardApplication dashboard, ApplicationInfo[] appInfo)
		{
			// On a later Start, the existing window is kept and its icons are rebuilt from the new
			// appInfo.
			ThreadHelper.EnsureOnMainThread (() =>  {
				Application = dashboard;

				if (_mainWindowController == null) {
					_mainWindowController = new MainWindowController ();
				}
				_mainWindowController.Start (dashboard, appInfo);
				_mainWindowController.ShowWindow (_mainWindowController);
			});

		}

		public void Stop ()
		{
			ThreadHelper.EnsureOnMainThread (() => {
				// Clearing Application first stops the close below from calling Deactivated.
				Application = null;
				if (_mainWindowController != null) {
					_mainWindowController.Close ();
				}
			});
		}

		public void Show ()
		{
			ThreadHelper.EnsureOnMainThread (() => {
				// Show does nothing until Start has created the controller.
				if (_mainWindowController == null) {
					return;
				}

				_mainWindowController.ShowWindow (_mainWindowController);

				// Set events to deactivate the app when window closes
				_mainWindowController.Window.WillClose += HandleWindowWillClose;
			});
		}

		public void Hide ()
		{
			// This leaves the window as it is and only removes the close handler, so a later close
			// no longer reports deactivation.
			if (_mainWindowController != null) {
				_mainWindowController.Window.WillClose -= HandleWindowWillClose;
			}
		}

		public string Notifications {
			set {
				// Notifications set before Start are dropped, not stored for later.
				if (_mainWindowController != null) {
					ThreadHelper.EnsureOnMainThread (() => {
						_mainWindowController.Notifications = value;
					});
				}
			}
		}

		void HandleWindowWillClose (object sender, EventArgs e)
		{
			DebugUtils.WriteLine ("HandleWindowWillClose: " + this.GetType().ToString());
			if (Application != null) {
				Application.Deactivated ();
			}
		}
	}
}
