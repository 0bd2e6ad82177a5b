/*
 * Shows at most one popover at a time from this shared controller, anchored to an AppView and
 * holding a PopupView. Show dismisses any open popover before building a new controller and
 * popover, and CheckShown compares against the view remembered from the last Show.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.Drawing;
using App.Dashboard.OSX;

namespace DORNEVAN.Dashboard
{
	public class PopoverController
	{
		// Singleton.
		private static PopoverController _instance;
		/// <summary>
		/// Created on first read; setting null makes the next read create a new instance.
		/// </summary>
		public static PopoverController Instance {
			get {
				if (_instance == null) {
					_instance = new PopoverController ();
				}
				return _instance;
			}
			set {
				_instance = value;
			}
		}

		NSViewController popupViewController;
		NSPopover popoverWindow;
		AppView _appView;
		
		public PopoverController ()
		{
		}
		
		public bool CheckShown(AppView appView) {
			// A popover that AppKit closed by itself is reported as not shown even for the same
			// view.
			if (_appView == appView && popoverWindow != null && popoverWindow.Shown) {
				return true;
			}
			return false;
		}
		
		public void Show(AppView appView, PopupView popupView) {
			Dismiss ();

			_appView = appView;
			popupViewController = new NSViewController ();
			popupViewController.View = new NSView (RectangleF.Empty);
			// The wrapper takes the popup's bounds, so the ContentSize set below matches it.
			popupViewController.View.Frame = popupView.Bounds;
			popupViewController.View.AddSubview (popupView);

			popoverWindow = new NSPopover ();
			popoverWindow.ContentSize = popupViewController.View.Frame.Size;
			popoverWindow.ContentViewController = popupViewController;
			popoverWindow.Behavior = NSPopoverBehavior.Semitransient;
			popoverWindow.Animates = true;
			popoverWindow.Show (appView.Bounds, appView, NSRectEdge.MinYEdge);
			// The popover's window exists only after Show, so its opacity is set afterward.
			popoverWindow.ContentViewController.View.Window.AlphaValue = 0.95f;
		}
		
		public void Dismiss() {
			if (popoverWindow != null && popoverWindow.Shown) {
				popoverWindow.Close ();
			}
			// Cleared even when already closed, so CheckShown returns false until the next Show.
			popoverWindow = null;
			_appView = null;
		}
	}
}
