using System;
using System.Drawing;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	/// <summary>
	/// A "please wait" overlay: covers a window's content with a spinning indicator and a message
	/// until Hide. Built in code; one controller can be shown again with another message.
	/// </summary>
	public class AlertViewController : NSViewController
	{
		const float PanelWidth = 360f;
		const float PanelHeight = 120f;
		const float IndicatorSize = 32f;

		private CABackgroundColorView _panel;
		private NSProgressIndicator _indicator;
		private NSTextField _labelMessage;

		public AlertViewController()
		{
		}

		public override void LoadView()
		{
			var view = new CAClearEventView { BackgroundColor = NSColor.FromDeviceWhite(0f, 0.3f) };

			_panel = new CABackgroundColorView { BackgroundColor = NSColor.White };
			view.AddSubview(_panel);

			_indicator = new NSProgressIndicator();
			_panel.AddSubview(_indicator);

			_labelMessage = new NSLabel {
				Font = NSFont.SystemFontOfSize(14f),
				Alignment = NSTextAlignment.Center,
				BackgroundColor = NSColor.Clear
			};
			_panel.AddSubview(_labelMessage);

			View = view;
		}

		public string Message
		{
			get { return _labelMessage == null ? null : _labelMessage.StringValue; }
		}

		public bool IsShown
		{
			get { return View.Superview != null; }
		}

		public void Show(NSWindow window, string message)
		{
			if (window == null)
				return;
			Show(window.ContentView, message);
		}

		/// <summary>
		/// Covers parent with the overlay, or only changes the message when it is already there.
		/// </summary>
		public void Show(NSView parent, string message)
		{
			if (parent == null)
				return;
			var view = View;
			_labelMessage.StringValue = message ?? string.Empty;
			if (view.Superview != parent) {
				view.RemoveFromSuperview();
				view.AutoresizingMask = ViewHelper.FillResizeMask();
				parent.AddSubview(view);
			}
			view.Frame = parent.Bounds;
			LayoutPanel();
			_indicator.StartAnimation(view);
		}

		public void Hide()
		{
			if (_indicator == null)
				return;
			_indicator.StopAnimation(View);
			View.RemoveFromSuperview();
		}

		/// <summary>
		/// The panel is centred; the indicator sits over the message.
		/// </summary>
		private void LayoutPanel()
		{
			var bounds = View.Bounds;
			_panel.Frame = new RectangleF((bounds.Width - PanelWidth) / 2f, (bounds.Height - PanelHeight) / 2f, PanelWidth, PanelHeight);
			_indicator.Frame = new RectangleF((PanelWidth - IndicatorSize) / 2f, PanelHeight - IndicatorSize - 20f, IndicatorSize, IndicatorSize);
			_labelMessage.Frame = new RectangleF(10f, 15f, PanelWidth - 20f, 50f);
		}
	}
}
