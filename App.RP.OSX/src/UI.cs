/*
 * Connects the application core to one AppKit window. It lazily creates a main window controller,
 * swaps that controller's root view controller for each mode that is entered, and shows alerts,
 * overlays and option popups over the window. Most entry points move to the main thread before
 * they touch AppKit objects. Start, Show or ShowAlert must run before EnterMode, Hide, the overlay
 * calls or AskUser, because only ShowMain creates _mainWindowController.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.Diagnostics;
using Lib.Common;
using Lib.Common.Modes;
using App.RP.Common;
using AF.Common;
using Lib.OSX;
using Lib.OSX.AppCore;
using App.RP.Common.ShowIllustrationMode;
using App.RP.Common.ModifyOptionsMode;
using App.RP.Common.ModifyEntryDataMode;
using App.RP.Common.ShowYourSolutionMode;
using App.RP.Common.ShowCustomSolutionMode;
using App.RP.Common.ShowPricesMode;
using App.RP.Common.ShowProposalMode;

namespace App.RP.OSX
{
	public class UI : IRPUserInterface, IOSXUserInterface, IUserInterface, IModalUserInterface
	{
		private MainWindowController _mainWindowController;
		private AlertViewController _alertViewController;

		#region IRPUserInterface implementation

		public IRPApplication Application {
			get;
			private set;
		}

		public IImage GetApplicationIcon(bool disabled)
		{
			// Chooses one of two embedded resource names by the flag, loads it from this assembly,
			// and wraps the native image so it can be returned as IImage.
			var image = Lib.OSX.ImageLoaderManger.ResourceImageLoader.Load(disabled ? Resources.Images.DARHBOARD_RP_ICON_DISABLE : Resources.Images.DARHBOARD_RP_ICON, typeof(UI).Assembly);
			return new OSXImage(image);
		}

		#endregion

		#region IUserInterface implementation

		public void Start(IRPApplication application)
		{
			// Registration runs first, outside the main-thread hop, so this assembly's registered
			// types are known to the Objective-C runtime before any window is created.
			RegisterType.Register();
			ThreadHelper.EnsureOnMainThread(() =>
			{
				this.Application = application;
				ShowMain();
			});
		}

		public void Stop()
		{
			ThreadHelper.EnsureOnMainThread(() =>
			{
				this.Application = null;
			});
		}

		public void Show()
		{
			ThreadHelper.EnsureOnMainThread(() =>
			{
				ShowMain();
				_mainWindowController.Window.WillClose += HandleWindowWillClose;
			});
		}

		public void Hide()
		{
			_mainWindowController.Window.WillClose -= HandleWindowWillClose;
		}

		#endregion

		#region IModeUserInterface implementation

		private IModeUserInterface EnterModeImpl(IModeController controller)
		{
			// Interfaces are tested in this order, so a controller that implements several of them
			// gets the view controller for the first match. If none match, execution first breaks
			// into an attached debugger; result then stays null, RootViewController is set to null
			// and null is returned.
			CANibViewController result = null;
			if (controller is IClientSelectionModeController)
			{
				result = new ClientSelectionModeViewController((IClientSelectionModeController)controller);
			}
			else if (controller is IQuoteSelectionModeController)
			{
				result = new QuoteSelectionModeViewController((IQuoteSelectionModeController)controller);
			}
			else if (controller is IShowIllustrationModeController)
			{
				result = new ShowIllustrationModeViewController((IShowIllustrationModeController)controller);
			}
			else if (controller is IModifyOptionsModeController)
			{
				result = new RPModifyOptionsMode((IModifyOptionsModeController)controller);
			}
			else if (controller is IModifyEntryDataModeController)
			{
				result = new ModifyEntryDataModeViewController((IModifyEntryDataModeController)controller);
			}
            else if (controller is IShowCustomSolutionModeController){
				result = new ShowCustomSolutionModeViewController((IShowCustomSolutionModeController)controller);
			}
            else if (controller is IShowYourSolutionModeController){
				result = new ShowYourSolutionModeViewController((IShowYourSolutionModeController)controller);
			}
            else if (controller is IShowPricesModeController){
				result = new ShowPricesModeViewController((IShowPricesModeController)controller);
			}
            else if (controller is IShowProposalModeController){
				result = new ShowProposalModeViewController((IShowProposalModeController)controller);
			}
			else {
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
			}


 
			_mainWindowController.RootViewController = result;

			// The cast succeeds only if the concrete view controller implements IModeUserInterface
			// and otherwise throws InvalidCastException; a null result passes through as null.
			return (IModeUserInterface)(object)result;
		}

		public IModeUserInterface EnterMode(IModeController controller)
		{
			return ThreadHelper.EnsureResultOnMainThread(() =>
			{
				return EnterModeImpl(controller);
			});
		}

		public void LeaveMode(IModeUserInterface userInterface)
		{
		}

		#endregion

		#region IOSXUserInterface implementation

		public void ShowAlert(string message)
		{
			ThreadHelper.EnsureOnMainThread(() =>
			{
				ShowMain();
				// The alert controller is built once and then reused, and ShowMain above makes
				// sure the window it attaches to exists.
				if (_alertViewController == null)
				{
					_alertViewController = new AlertViewController();
				}
				_alertViewController.Show(_mainWindowController.Window, message);
			});
		}

		public void HideAlert()
		{
			ThreadHelper.EnsureOnMainThread(() =>
			{
				if (_alertViewController != null)
				{
					_alertViewController.Hide();
				}
			});
		}

		#endregion

		private void ShowMain()
		{
			// The first call creates the controller and every later call reuses it, so modes,
			// alerts and overlays all share one window.
			if (_mainWindowController == null)
			{
				_mainWindowController = new MainWindowController();
			}
			_mainWindowController.ShowWindow(_mainWindowController);
		}

		public void ShowAsOverlay(NSView view)
		{
			ThreadHelper.EnsureInvokeOnMainThread(() =>
			{	
				var window = _mainWindowController.Window;
				var parentView = window.ContentView;
				// Detaching the view first lets the same view be shown again without adding it
				// twice. It is then sized to the content view's bounds and added above the
				// existing subviews.
				view.RemoveFromSuperview();
				view.Frame = parentView.Bounds;
				view.AutoresizingMask = ViewHelper.FillResizeMask();
				parentView.AddSubview(view);
			});
		}

		public void HideOverlay(NSView view)
		{
			ThreadHelper.EnsureInvokeOnMainThread(view.RemoveFromSuperview);
		}

		private void HandleWindowWillClose(object sender, EventArgs e)
		{
			DebugUtils.WriteLine("HandleWindowWillClose: " + this.GetType());
			// Application is null after Stop, so a close after that reports nothing.
			if (this.Application != null)
			{
				this.Application.Deactivated();
			}
		}

		#region IModalUserInterface implementation

		public async void AskUser(string title, string[] options, Action<int> completeAction)
		{
			// Each option is wrapped with its array index. The awaited result's Value is passed to
			// completeAction as an int, so callers map it back to options by index.
			var customOptions = new PopupListItem[options.Length];
			for (var i = 0; i < options.Length; i++){
				var item = new PopupListItem(options[i], i, null);
				customOptions[i] = item;
			}

			var teamplateSelectionPopup = new PopupListSelectorViewController();
			teamplateSelectionPopup.Title = title;
			teamplateSelectionPopup.Items = customOptions;
			teamplateSelectionPopup.SetHeaderColor(Resources.Colors.APP_TINT);

			// The popup is anchored to the window of the current root view controller's view, so a
			// mode must already have been entered.
			var result = await teamplateSelectionPopup.ShowAsync(_mainWindowController.RootViewController.View.Window);

			if (result != null && completeAction != null)
			{
				completeAction((int)result.Value);
			}
		}

		#endregion
	}
}
