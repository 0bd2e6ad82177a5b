/*
 * PopOutView builds one row of an edition popup. It shows the edition icon on the left, shrunk to
 * at most 60x60, and white truncated description text to its right. It adds an optional hairline
 * at y = 0 and draws an orange-brown fill at 95% opacity. DashboardWebViewPolicyDelegate hands
 * link-click navigations to the system URL handler and ignores them in the web view. It lets every
 * other navigation proceed, such as HTML loaded through LoadHtmlString.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.WebKit;
using Lib.OSX;
using System.Drawing;

namespace App.Dashboard.OSX
{
	/// <summary>
	/// This registers the class with the Objective-C runtime under the name PopOutView.
	/// </summary>
	[Register("PopOutView")]
	public class PopOutView : NSView
	{
		/// <summary>
		/// The native runtime uses this constructor to wrap an existing native instance.
		/// </summary>
		public PopOutView (IntPtr handle) : base (handle)
		{

		}

		private NSImageView _imageView;
		private NSTextField _textField;
		private const int imageViewDefaultSize = 60;
		private const int horiSpacing = 5;
		private const int vertSpacing = 5;

		public PopOutView (System.Drawing.RectangleF frame, bool isBordered, AF.Common.Edition edition) : base (frame)
		{
			var editionImage = ((OSXImage)edition.Icon).Image; 
			var editionLabel = edition.Description;

			var editionImageSize = editionImage.Size;
			var initialIconSize = imageViewDefaultSize;
			// Images are only ever shrunk. A 128x128 image becomes 60x60, while a 32x32 image
			// stays 32x32.
			var editionImageWidth = Math.Min (editionImageSize.Width, initialIconSize);
			var editionImageHeight = Math.Min (editionImageSize.Height, initialIconSize);
			// The image is centered vertically. With a 70-high view and a 60-high image, Y = 5.
			RectangleF imageViewFrame = new RectangleF (horiSpacing,(Bounds.Height-editionImageHeight)/2, editionImageWidth, editionImageHeight);

			_imageView = new NSImageView (imageViewFrame);
			_imageView.ImageScaling = NSImageScale.AxesIndependently;
			_imageView.Image = editionImage;
			AddSubview (_imageView);

			var textFieldX = _imageView.Frame.Location.X + _imageView.Frame.Size.Width;
			// In a 300-wide row with a 60-wide image, textFieldX = 65 and the width is 300 - 65 -
			// 10 = 225. The field is placed at X = 70, which leaves a 5-point right margin.
			var textFieldSize = new SizeF (Bounds.Width - textFieldX - horiSpacing * 2, Bounds.Height - vertSpacing * 2);
			RectangleF textFieldFrame = new RectangleF (new PointF (textFieldX + horiSpacing, (frame.Height - textFieldSize.Height) / 2), textFieldSize);

			_textField = new NSTextField (textFieldFrame);
			_textField.TextColor = NSColor.White;
			_textField.Bordered = false;
			_textField.BackgroundColor = NSColor.Clear;
			_textField.Selectable = false;
			_textField.FocusRingType = NSFocusRingType.None;
			_textField.StringValue = editionLabel;
			_textField.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
			// Wrapping plus TruncatesLastVisibleLine lets long descriptions use several lines,
			// with an ellipsis at the end.
			_textField.Cell.Wraps = true;
			_textField.Cell.TruncatesLastVisibleLine = true;

			var centerPanel = new CAVerticalCenterControlPanel (_textField.Frame);
			centerPanel.Control = _textField;
			AddSubview (centerPanel);

			if (isBordered) {
				// The line is 0.5 points high at y = 0 and inset 5 points on each side.
				var borderFrame = new RectangleF (
					                  horiSpacing,
					                  0,
					                  Bounds.Width - horiSpacing*2,
					                  0.5f);
				NSText border = new NSText (borderFrame);
				border.Selectable = false;
				border.AlphaValue = 0.85f;
				AddSubview (border);
			}
		}

		//Drawing Popover Body
		public override void DrawRect (RectangleF dirtyRect)
		{
			// The CGContext from the current graphics context fills the whole bounds, not just
			// dirtyRect.
			var context = NSGraphicsContext.CurrentContext.GraphicsPort;
			var fillColor = NSColor.FromDeviceRgba (168 / 255.0f, 97 / 255.0f, 34 / 255.0f, 0.95f);

			fillColor.SetFill ();
			context.FillRect (Bounds);
		}

		private void ReleaseDesignerOutlets ()
		{

		}
	}

	public class DashboardWebViewPolicyDelegate : WebPolicyDelegate
	{

		public DashboardWebViewPolicyDelegate ()
		{

		}

		public override void DecidePolicyForNavigation (WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
		{
			// Navigation type 0 is WebKit's link-clicked type; the value is compared as a string.
			if (actionInformation.ObjectForKey (WebPolicyDelegate.WebActionNavigationTypeKey).ToString ()
				.Equals (0.ToString ())) {
				// The URL opens in the system's default application, and the web view ignores the
				// click.
				NSWorkspace.SharedWorkspace.OpenUrl (request.Url);
				WebView.DecideIgnore (decisionToken);
			} else {
				WebView.DecideUse (decisionToken);
			}
		}
	}
}
