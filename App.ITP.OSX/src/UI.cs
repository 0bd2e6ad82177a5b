/*
 * Implements the app's user interface around one lazily created main window controller. For each
 * mode controller it receives, it places a matching view controller into that window, and it also
 * shows popups, alerts and overlay views over the window. Start stores the application and opens
 * the window. Show and Hide attach and detach a close handler that reports deactivation, and Stop
 * clears the application. Most calls are routed to the main thread, and EnterMode hands back the
 * view controller created there.
 */
using System;
using System.Diagnostics;

using AF.Common;

using App.ITP.Common;
using App.ITP.Common.Externals;
using App.ITP.Common.PricingMode;
using App.ITP.Common.DataEntryMode;
using App.ITP.Common.ModifyOptionsMode;
using App.ITP.Common.ResultsMode;
using App.ITP.Common.SummaryMode;
using App.ITP.Common.ProposalMode;
using App.ITP.Common.IllustrationMenuMode;

using Lib.Common;
using Lib.Common.Modes;
using Lib.OSX;

using Lib.OSX.AppCore;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;

namespace App.ITP.OSX
{
	public class UI : IITPUserInterface, IOSXUserInterface, IUserInterface, IModalUserInterface
	{
		/// <summary>
		/// Created by ShowMain on first use and then reused. AskUser, Hide, EnterMode and
		/// ShowAsOverlay don't call ShowMain themselves, so they expect the controller to exist
		/// already.
		/// </summary>
		ITPMainWindowController _mainWindowController;
		/// <summary>
		/// Created on the first ShowAlert and reused afterwards, so HideAlert does nothing until an
		/// alert has been shown.
		/// </summary>
		AlertViewController	_alertViewController;

		public UI ()
		{

		}

		/// <summary>
		/// Builds one popup item per option, storing the option's index as the item's Value, then
		/// maps the chosen index back to the option. For example, options [A, B] give items (A,0)
		/// and (B,1); picking B yields 1, and completeAction receives options[1]. Because the
		/// method is async void, it returns to the caller at the await, before the user chooses.
		/// </summary>
		public async void AskUser(string title, DuplicateOption[] options, Action<DuplicateOption> completeAction)
		{
			PopupListItem[] items = new PopupListItem[options.Length];

			for (int i = 0; i < options.Length; i++)
			{
				PopupListItem item = new PopupListItem(options[i].Name, i);
		
				items[i] = item;
			}
				
			var controller = new PopupListSelectorViewController ();
			controller.Title = title;
			controller.Items = items;
			controller.SetHeaderColor(Resources.Colors.APP_TINT);
			PopupListItem item2 = await controller.ShowAsync (_mainWindowController.RootViewController.View.Window);

			// A null result or a null action skips the callback entirely.
			if (item2!= null && completeAction != null)
			{
				var idx = (int)item2.Value;
				var option = options[idx];
				completeAction(option);
			}
		}

		#region IUserInterface

		public IITPApplication Application
		{
			get;
			private set;
		}

		/// <summary>
		/// Loads the embedded image from this assembly and wraps it for the shared IImage
		/// interface.
		/// </summary>
		public IImage GetApplicationIcon(bool disabled)
		{

			var image = ImageLoaderManger.ResourceImageLoader.Load(disabled ? Resources.Images.DARHBOARD_ITP_ICON_DISABLE : Resources.Images.DARHBOARD_ITP_ICON, typeof (UI).Assembly);
			return new OSXImage(image);
		}

		/// <summary>
		/// Registration runs on the calling thread, while storing Application and showing the
		/// window are moved to the main thread.
		/// </summary>
		public void Start(IITPApplication itp)
		{
			RegisterType.Register ();
			ThreadHelper.EnsureOnMainThread(()=>{
				Application = itp;
				ShowMain ();	
			});
		}

		public void Stop()
		{
			// With Application cleared, HandleWindowWillClose no longer reports deactivation.
			ThreadHelper.EnsureOnMainThread(()=>{ Application = null; });
		}

		/// <summary>
		/// Each call adds one subscription and each Hide removes one, so calls should be paired.
		/// </summary>
		public void Show()
		{
			ThreadHelper.EnsureOnMainThread(()=>{ 
				ShowMain();
				_mainWindowController.Window.WillClose += HandleWindowWillClose;
			});
		}

		/// <summary>
		/// Closing the window reports deactivation, but only while Application is set, that is,
		/// after Start and before Stop.
		/// </summary>
		void HandleWindowWillClose (object sender, EventArgs e)
		{
			DebugUtils.WriteLine("HandleWindowWillClose: " + this.GetType());

			if (Application != null)
			{
				Application.Deactivated();
			}
		}

		/// <summary>
		/// Only detaches the close handler; the window itself is left open.
		/// </summary>
		public void Hide()
		{
			_mainWindowController.Window.WillClose -= HandleWindowWillClose;
		}

		public void ShowAlert(string message)
		{
			ThreadHelper.EnsureOnMainThread(()=>{
				// Ensures the window exists, because the alert is shown against it.
				ShowMain();
				if (_alertViewController == null)
				{
					_alertViewController = new AlertViewController();
				}

				_alertViewController.Show(_mainWindowController.Window, message);
			});
		}

		public void HideAlert()
		{
			ThreadHelper.EnsureOnMainThread(()=>{
				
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
				_mainWindowController = new ITPMainWindowController ();
			}

			// ShowWindow runs on every call, not only after creation, so every caller of ShowMain
			// also brings the window forward.
			_mainWindowController.ShowWindow(_mainWindowController);
		}

				
		#endregion

		#region IModeUserInterface

		/// <summary>
		/// Tests the controller's interfaces in a fixed order, and the first match wins, so a
		/// controller implementing two of them gets the earlier view controller. The result becomes
		/// the window's root view controller and is returned as IModeUserInterface. If nothing
		/// matches, fc stays null: the debugger breaks if attached, and null becomes both the root
		/// and the return value.
		/// </summary>
		private IModeUserInterface EnterModeImpl(IModeController controller)
		{
			CANibViewController fc = null;

			if (controller is IClientSelectionModeController)
			{
				fc = new ClientSelectionModeViewController(controller as IClientSelectionModeController);
			}
			else if (controller is IQuoteSelectionModeController)
			{
				fc = new QuoteSelectionModeViewController(controller as IQuoteSelectionModeController);
			} 
			else if (controller is IIllustrationMenuModeController)
			{
				fc = new IllustrationMenuModeViewController(controller as IIllustrationMenuModeController);
			}
			else if (controller is IDataEntryModeController)
			{
				fc = new DataEntryModeViewController(controller as IDataEntryModeController);
			}
			else if (controller is IModifyOptionsModeController)
			{
				fc = new ITPModifyOptionsMode (controller as IModifyOptionsModeController);
			}
			else if (controller is IPricingModeController)
			{
				fc = new PricingModeViewController(controller as IPricingModeController);
			}
			else if (controller is IProposalModeController)
			{
				fc = new ProposalModeViewController(controller as IProposalModeController);
			}
			else if (controller is IResultModeController)
			{
				fc = new ResultsModeViewController(controller as IResultModeController);
			}
			else if (controller is ISummaryModeController)
			{
				fc = new SummaryModeViewController(controller as ISummaryModeController);
			}
			else if (Debugger.IsAttached)
			{
				Debugger.Break ();
			}

			_mainWindowController.RootViewController = fc;
			return (IModeUserInterface)fc;
		}

		public IModeUserInterface EnterMode(IModeController controller)
		{
			// Creates the view controller on the main thread and passes it back to the caller.
			return ThreadHelper.EnsureResultOnMainThread<IModeUserInterface>(()=>{ return EnterModeImpl(controller); });
		}

		public void LeaveMode(IModeUserInterface userInterface)
		{
		}

		#endregion

		#region ILoginUserInterface

		public void ShowAsOverlay(NSView view)
		{
			ThreadHelper.EnsureInvokeOnMainThread (() => {

				var parent = _mainWindowController.Window.ContentView;

				// Detaches the view from any current parent first, so adding it below cannot leave
				// it in two places.
				view.RemoveFromSuperview ();

				view.Frame = parent.Bounds;			
				// Matching the content view's bounds with a fill resize mask makes the overlay
				// cover the whole window content and follow its resizing.
				view.AutoresizingMask = ViewHelper.FillResizeMask();

				parent.AddSubview(view);

			});
		}

		public void HideOverlay(NSView view)
		{
			// Removal is passed as a method group, so it runs on the main thread like the
			// insertion.
			ThreadHelper.EnsureInvokeOnMainThread (view.RemoveFromSuperview);
		}

		#endregion
	}
}
