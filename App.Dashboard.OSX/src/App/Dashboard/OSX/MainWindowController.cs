/*
 * Builds the dashboard window in code. A ContainerView paints a background image. A CenterView on
 * the left holds the app icons and a logout button, and a fixed 256-point WebView column on the
 * right shows HTML notifications. Start clears old icons and reads each app's saved icon location
 * from the dashboard; if any are missing, it computes a full circular layout and saves it back.
 * AppView calls AppClicked and SetIconLocation on this controller, and the logout button reaches
 * Logout through the "logout:" selector. These callbacks use _dashboard, so Start must have run
 * first.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lib.OSX;
using Lib.OSX.AppCore;
using App.Dashboard.Common;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.WebKit;
using MonoMac.CoreImage;
using MonoMac.CoreGraphics;
using System.IO;
using MonoMac;
using System.Diagnostics;

namespace App.Dashboard.OSX
{
	public class ContainerView : NSView
	{
		public ContainerView ()
		{

		}

		public ContainerView (RectangleF frame) : base(frame)
		{
		}

		public override void DrawRect (System.Drawing.RectangleF dirtyRect)
		{
			// The image is looked up by name on every redraw and stretched over the whole Bounds.
			var image = NSImage.ImageNamed ("App background.jpg");
			image.DrawInRect (Bounds, 
				new RectangleF (new PointF (0, 0), new SizeF (0, 0)), 
				NSCompositingOperation.SourceOver, 
				1.0f);
		}
	}

	public class WebViewContainer : NSView
	{
		public WebViewContainer ()
		{
		}

		//Drawing the Webview's background
		public override void DrawRect (RectangleF dirtyRect)
		{
			// This is white at 20% alpha, which shows through the web view because it draws no
			// background.
			var color = NSColor.FromDeviceWhite (1, 0.2f);
			color.SetFill ();
			// A corner radius of 0 makes this a plain rectangle.
			var path = NSBezierPath.FromRoundedRect (Bounds, 0, 0);
			path.Fill ();
		}
	}

	public class MainWindowController : NSWindowController
	{
		#region Constructors
	
		public MainWindowController () 
		{
			// The window and all views are built as soon as the controller is constructed.
			LoadWindow ();
		}

		#endregion
		/// <summary>
		/// This is the width of the web column. CenterView gets the remaining width, so the two
		/// never overlap.
		/// </summary>
		private const float WEBVIEW_FRAME_WIDTH = 256f;
		private WebView _browserView;
		private ContainerView _containerView;
		private CenterView _centerView;
		private IDashboardApplication _dashboard;
		private ApplicationInfo[] _app;
		/// <summary>
		/// This is the circle used for the default icon layout. The values become frame origins, so
		/// icons' lower-left corners lie on the circle, not their centers.
		/// </summary>
		private const double _centreX = 334.0;
		private const double _centreY = 252.0;
		private const double _radius = 230.0;
	
		#region Window methods

		public override void LoadWindow ()
		{
			base.LoadWindow ();
			// This size is temporary; CreateWindow replaces it with the window's content bounds.
			var frame = new RectangleF (new PointF (0.0f, 0.0f), new SizeF (1024, 650));
			_containerView = new ContainerView (frame);
			_containerView.AutoresizingMask = ViewHelper.FillResizeMask ();

			// CreateCenterView and CreateWebView read _containerView.Bounds, so they must run after
			// CreateWindow has given it the content size.
			CreateWindow ();
			CreateCenterView ();
			CreateWebView ();

			Window.ReleasedWhenClosed = false;
			Window.Center ();
		}

		
		private void CreateWindow ()
		{
			var seed = new RectangleF (new PointF (0, 0), new SizeF (1024, 630));
			// This gives the content rect that fits a 1024x630 frame, so the content area is
			// shorter than 630 by the title bar.
			var windowRect = NSWindow.ContentRectFor (seed, NSWindowStyle.Titled | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable);
			Window = new NSWindow (
				windowRect, 
				NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Utility, 
				NSBackingStore.Buffered, 
				false);

			// The container is resized to exactly fill the content view before the child views
			// read its bounds.
			_containerView.Frame = Window.ContentView.Bounds;
			Window.ContentView.AddSubview (_containerView);
			Window.Title = "GARMETRO Apps";
		}

		private void CreateCenterView ()
		{
			// For a 1024-wide container, the center view is 768 wide.
			_centerView = new CenterView (new RectangleF (new PointF (0, 0),
				new SizeF (_containerView.Bounds.Size.Width - WEBVIEW_FRAME_WIDTH, _containerView.Bounds.Size.Height)));
			_centerView.AutoresizingMask = ViewHelper.FillResizeMask ();

			// The button is borderless at (10,2) in CenterView coordinates. Its target and
			// selector route clicks to Logout.
			NSButton _logoutButton = new NSButton (new RectangleF (new PointF (10, 2), new SizeF (100, 60)));
			_logoutButton.Bordered = false;
			_logoutButton.SetButtonType (NSButtonType.MomentaryChange);

			_logoutButton.Target = this;
			_logoutButton.Action = new Selector ("logout:");

			_logoutButton.Cell.ImageScale = NSImageScale.ProportionallyDown;

			Stream logoutImageStream = ResourceLoader.GetEmbeddedResourceStream (Assembly.GetExecutingAssembly (), 
				"Logout-icon-128.png");
			NSData logoutImageData = NSData.FromStream (logoutImageStream);
			var _logoutImagefromResources = new NSImage (logoutImageData);

			_logoutButton.Image = _logoutImagefromResources;
			_centerView.AddSubview (_logoutButton);

			_containerView.AddSubview (_centerView);

			NSText logoutLabel = new NSText ();
			logoutLabel.TextColor = NSColor.White;
			logoutLabel.Selectable = false;
			logoutLabel.BackgroundColor = NSColor.Clear;
			logoutLabel.Value = String.Empty;
			// The label is offset from the button's frame; a (10,2,100,60) button gives a label at
			// (20,52,130,25).
			var logoutLabelFrame = _logoutButton.Frame;
			logoutLabelFrame.Y += 50;
			logoutLabelFrame.X += 10;
			logoutLabelFrame.Width += 30;
			logoutLabelFrame.Height = 25;
			logoutLabel.Frame = logoutLabelFrame;
			_centerView.AddSubview (logoutLabel);
		}

		//WebView displayed in the child Window
		private void CreateWebView ()
		{
			var containerBounds = _containerView.Bounds;
			// The column starts at the container width minus 256, which is 768 for a 1024-wide
			// container.
			var webViewFrame = new RectangleF (new PointF (containerBounds.Width - WEBVIEW_FRAME_WIDTH, 0), 
				                   new SizeF (WEBVIEW_FRAME_WIDTH, containerBounds.Height));
			var webViewContainer = new WebViewContainer ();
			webViewContainer.Frame = webViewFrame;

			//Creating the WebBrowser control
			var frame = new RectangleF (new PointF (0, 0), new SizeF (WEBVIEW_FRAME_WIDTH, containerBounds.Height)); 
			_browserView = new WebView (frame, String.Empty, String.Empty);
			// Link clicks in the web view are handed to the system instead of being loaded in
			// place.
			_browserView.PolicyDelegate = new DashboardWebViewPolicyDelegate ();
			_browserView.AutoresizingMask = NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable;
			_browserView.DrawsBackground = false;
                    //Set user-agent - otherwise uses default
                    _browserView.CustomUserAgent = "Mozilla/5.0 AppleWebKit/600.5.17 Version/8.0.5 Safari/600.5.17";
			
			_containerView.AddSubview (webViewContainer);
			webViewContainer.AddSubview (_browserView);
		}

		public void Start (IDashboardApplication dashboard, ApplicationInfo[] appInfo)
		{
			_dashboard = dashboard;
			_app = appInfo;
			// Old icons are removed first, so calling Start again does not stack duplicate icons.
			foreach (var oldView in _centerView.Subviews.OfType<AppView> ().ToArray ()) {
				oldView.RemoveFromSuperview ();
			}

			// There is one location per app, in the same order, so index i always matches
			// appInfo[i].
			var appsIconLocations = _app
				.Select (a => _dashboard.GetIconLocation (a.Application))
				.ToArray ();

			// If any icon location is missing, place all app icons evenly on a circle.
			if (appsIconLocations.Any (l => l == null)) {
				// This is all or nothing: one missing location resets every icon. With 4 apps,
				// sector = π/2, so i = 1 gives X = 334 + 230·cos(π/2) = 334 and Y = 252 + 230 =
				// 482. An empty list never reaches this division because Any returns false.
				var sector = (2 * Math.PI) / appsIconLocations.Length;

				appsIconLocations = Enumerable.Range (0, appsIconLocations.Length)
					.Select (i => new IconLocation () { 
						X = (float)(_centreX + (_radius * Math.Cos (sector * i))), 
						Y = (float)(_centreY + (_radius * Math.Sin (sector * i))) 
					})
					.ToArray ();
				
				// Store the computed locations as the icon locations.
				for (var i = 0; i < appsIconLocations.Length; i++) {
					// The computed layout is saved, so the next Start reads it instead of
					// recomputing it.
					_dashboard.SetIconLocation (appInfo [i].Application, appsIconLocations [i]);
				}
			}

			//Adding AppViews to the CenterView
			for (var i = 0; i < appsIconLocations.Length; i++) {
				var appInfoItem = appInfo [i];
				// Each icon is 100x100 with its origin at the stored location.
				AppView tempView = new AppView (new RectangleF (appsIconLocations [i].X, appsIconLocations [i].Y, 100, 100), appInfoItem);
				tempView.Controller = this;
				_centerView.addAppview (tempView);
			}
		}

		public string Notifications {
			set {
				// The HTML is loaded asynchronously on the main thread with no base URL.
				this.BeginInvokeOnMainThread (() => {
					_browserView.MainFrame.LoadHtmlString (value, null); 
				});
			}
		}

		//This method is called when clicking on one of the AppViews
		public async void AppClicked (ApplicationInfo app)
		{
			// Selection runs off the main thread and is skipped unless at least one edition is
			// Available. On failure it breaks into an attached debugger and then rethrows.
			await Task.Run (() => {
				try {
					if (app.Editions.Any (edition => edition.Available)) {
						_dashboard.ApplicationSelected (app.Application);
					}
				} catch (Exception) {
					if (Debugger.IsAttached) {
						Debugger.Break ();
					}
					throw;
				}
			});
		}

		public void SetIconLocation (ApplicationInfo app, PointF point)
		{
			// The dragged frame origin is stored with the same origin meaning that Start uses when
			// it places icons.
			_dashboard.SetIconLocation (app.Application, new IconLocation () { X = point.X, Y = point.Y });
		}

		/// <summary>
		/// This exports the method under the "logout:" selector that the button's Action names.
		/// </summary>
		[Action ("logout:")]
		public void Logout (NSObject sender)
		{
			_dashboard.Logout ();
		}
		#endregion
	}
}
