/*
 * Implements the app's user-interface object on macOS around a single main window controller.
 * ShowMain creates that controller lazily, and EnterMode swaps its root view controller as the
 * application changes mode. Most public calls move onto the main thread through ThreadHelper
 * before touching AppKit. Start registers the assembly's types and stores the application. Show
 * attaches a window-close handler that reports deactivation to the application, and Hide detaches
 * it. Alerts reuse one alert controller, and overlays are added to or removed from the main
 * window's content view.
 */
using System;
using System.Diagnostics;
using AF.Common;
using App.JalvaVan.Common;
using Lib.Common;
using Lib.Common.Modes;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.CoreFoundation;
using MonoMac.Foundation;


namespace App.JalvaVan.OSX
{
	public class UI : IJalvaVanUserInterface, IOSXUserInterface, IUserInterface, IModalUserInterface
	{
		private MainWindowController _mainWindowController;
		private AlertViewController _alertViewController;

		public UI()
		{
		}

		public IJalvaVanApplication Application
		{
			get;
			private set;
		}

		/// <summary>
		/// The disabled flag chooses between two embedded resource images loaded from this
		/// assembly.
		/// </summary>
		public IImage GetApplicationIcon(bool disabled)
		{
			var bitmap = ImageLoaderManger.ResourceImageLoader.Load(disabled ? "App.JalvaVan.OSX.Resources.timeup_disable_64x64@2x.png" : "App.JalvaVan.OSX.Resources.timeup_64x64@2x.png", typeof(UI).Assembly);
			return new OSXImage(bitmap);
		}

		public void Start(IJalvaVanApplication application)
		{
			RegisterType.Register();
			// The application is stored before the window is shown, so handlers raised by the
			// window can reach it.
			ThreadHelper.EnsureOnMainThread(() => {
				Application = application;
				ShowMain();
			});
		}

		public void Stop()
		{
			ThreadHelper.EnsureOnMainThread(() => {
				Application = null;
			});
		}

		public void Show()
		{
			ThreadHelper.EnsureOnMainThread(() => {
				ShowMain();
				// Each Show adds the close handler again and each Hide removes one copy, so the
				// two calls must be paired to avoid duplicate deactivation calls.
				_mainWindowController.Window.WillClose += HandleWindowWillClose;
			});
		}

		public void Hide()
		{
			// This runs on the calling thread and needs the main window controller to exist
			// already; Start, Show or ShowAlert creates it.
			_mainWindowController.Window.WillClose -= HandleWindowWillClose;
		}

		/// <summary>
		/// The controller's interface is matched in order to a view controller. An unknown
		/// controller breaks into an attached debugger, then sets the root to null and returns
		/// null, since casting null succeeds. The main window controller must already exist, and
		/// each view controller must implement IModeUserInterface or the final cast throws.
		/// </summary>
		private IModeUserInterface EnterModeImpl(IModeController controller)
		{
			CANibViewController viewController = null;
			if (controller is IClientSelectionModeController)
			{
				viewController = new ClientSelectionModeViewController((IClientSelectionModeController)controller);
			}
			else if (controller is IQuoteSelectionModeController)
			{
				viewController = new QuoteSelectionModeViewController((IQuoteSelectionModeController)controller);
			}
			else if (controller is App.JalvaVan.Common.QuoteMenuMode.IQuoteMenuModeController)
			{
				viewController = new QuoteMenuModeViewController((App.JalvaVan.Common.QuoteMenuMode.IQuoteMenuModeController)controller);
			}
			else if (controller is App.JalvaVan.Common.ModifyYourBusinessProjectMode.IModifyYourBusinessProjectModeController)
			{
				viewController = new ModifyBusinessProjectViewController((App.JalvaVan.Common.ModifyYourBusinessProjectMode.IModifyYourBusinessProjectModeController)controller);
			}
			else if (controller is App.JalvaVan.Common.ModifyOptionsMode.IModifyOptionsModeController)
			{
				viewController = new App.JalvaVan.OSX.Area.Options.OptionsViewController((App.JalvaVan.Common.ModifyOptionsMode.IModifyOptionsModeController)controller);
			}
			else if (controller is App.JalvaVan.Common.ShowExtrasMode.IShowExtrasModeController)
			{
				viewController = new ExtraCategoryBusinessViewController((App.JalvaVan.Common.ShowExtrasMode.IShowExtrasModeController)controller);
			}
			else if (controller is App.JalvaVan.Common.ModifySpecialProjectMode.IModifySpecialProjectModeController)
			{
				viewController = new ModifySpecialProjectModeViewController((App.JalvaVan.Common.ModifySpecialProjectMode.IModifySpecialProjectModeController)controller);
			}
			else if (controller is App.JalvaVan.Common.ModifyMortgageReferenceMode.IModifyMortgageReferenceModeController)
			{
				viewController = new ModifyMortgageReferenceModeViewController((App.JalvaVan.Common.ModifyMortgageReferenceMode.IModifyMortgageReferenceModeController)controller);
			}
			else if (controller is App.JalvaVan.Common.ProposalMode.IProposalModeController)
			{
				viewController = new ProposalViewController((App.JalvaVan.Common.ProposalMode.IProposalModeController)controller);
			}
			else if (controller is App.JalvaVan.Common.ModifyYourTaxMode.IModifyYourTaxModeController)
			{
				viewController = new YourTaxModeViewController((App.JalvaVan.Common.ModifyYourTaxMode.IModifyYourTaxModeController)controller);
			}
			else
			{
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
			}
			_mainWindowController.RootViewController = viewController;
			return (IModeUserInterface)viewController;
		}

		public IModeUserInterface EnterMode(IModeController controller)
		{
			return ThreadHelper.EnsureResultOnMainThread<IModeUserInterface>(() => EnterModeImpl(controller));
		}

		/// <summary>
		/// Nothing is torn down here; the previous view controller stays as root until the next
		/// EnterMode replaces it.
		/// </summary>
		public void LeaveMode(IModeUserInterface userInterface)
		{
		}

		public void ShowAlert(string message)
		{
			ThreadHelper.EnsureOnMainThread(() => {
				// The main window is shown first so the alert always has a window to attach to.
				ShowMain();

				// One alert controller is created on first use and reused afterwards.
				if (_alertViewController == null)
				{
					_alertViewController = new AlertViewController();
				}
				_alertViewController.Show(_mainWindowController.Window, message);
			});
		}

		public void HideAlert()
		{
			ThreadHelper.EnsureOnMainThread(() => {
				if (_alertViewController != null)
				{
					_alertViewController.Hide();
				}
			});
		}

		private void ShowMain()
		{
			if (_mainWindowController == null)
			{
				_mainWindowController = new MainWindowController();
			}
			_mainWindowController.ShowWindow(_mainWindowController);
		}

		public void DelayCallBack(int seconds, Action complete)
		{
			// The offset is in nanoseconds, so 3 seconds becomes 3,000,000,000. The callback runs
			// on the main queue.
			DispatchQueue.MainQueue.DispatchAfter(new DispatchTime(DispatchTime.Now, seconds * 1000000000L), () => {
				complete();
			});
		}

		#region Custom Views

		public void ShowAsOverlay(NSView view)
		{
			ThreadHelper.EnsureInvokeOnMainThread(() => {
				var contentView = _mainWindowController.Window.ContentView;
				// Detaching first keeps the view from being added twice. The frame then fills the
				// content view, and the resize mask keeps it filling when the window resizes.
				view.RemoveFromSuperview();
				view.Frame = contentView.Bounds;
				view.AutoresizingMask = ViewHelper.FillResizeMask();
				contentView.AddSubview(view);
			});
		}

		public void HideOverlay(NSView view)
		{
			ThreadHelper.EnsureInvokeOnMainThread(view.RemoveFromSuperview);
		}

		#endregion

		#region Events

		private void HandleWindowWillClose(object sender, EventArgs e)
		{
			DebugUtils.WriteLine("HandleWindowWillClose: " + GetType().ToString());
			// After Stop clears Application, a window close is only logged.
			if (Application != null)
			{
				Application.Deactivated();
			}
		}

		#endregion
	}
}
