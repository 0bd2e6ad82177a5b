using System;
using System.Drawing;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	/// <summary>
	/// Half-transparent overlay with a spinning indicator that covers a view while it loads.
	/// </summary>
	[Register("LoadingHubView")]
	public class LoadingHubView : CABackgroundColorView
	{
		private const float IndicatorSize = 32f;

		private NSProgressIndicator _indicator;

		public LoadingHubView(RectangleF frame) : base(frame)
		{
			Initialize();
		}

		public LoadingHubView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		private void Initialize()
		{
			BackgroundColor = NSColor.FromDeviceWhite(1f, 0.6f);
			AutoresizingMask = ViewHelper.FillResizeMask();

			_indicator = new NSProgressIndicator();
			_indicator.Frame = new RectangleF(0, 0, IndicatorSize, IndicatorSize);
			AddSubview(_indicator);
			CenterIndicator();
		}

		public bool IsLoading
		{
			get { return _indicator.IsAnimating; }
		}

		/// <summary>
		/// Covers the parent with the hub, creating it on first use; a hub shown over another view
		/// moves to the new parent.
		/// </summary>
		public static void Show(ref LoadingHubView hub, NSView parent)
		{
			if (parent == null)
				return;
			if (hub == null) {
				hub = new LoadingHubView(parent.Bounds);
			}
			if (hub.Superview != parent) {
				hub.RemoveFromSuperview();
				parent.AddSubview(hub);
			}
			hub.Frame = parent.Bounds;
			hub.Hidden = false;
			hub._indicator.StartAnimation(hub);
		}

		/// <summary>
		/// Stops the indicator and takes the hub off its parent; a hub never shown is ignored.
		/// </summary>
		public static void Hide(LoadingHubView hub)
		{
			if (hub == null)
				return;
			hub._indicator.StopAnimation(hub);
			hub.RemoveFromSuperview();
		}

		public override RectangleF Frame
		{
			get { return base.Frame; }
			set {
				base.Frame = value;
				CenterIndicator();
			}
		}

		private void CenterIndicator()
		{
			if (_indicator == null)
				return;
			var bounds = Bounds;
			_indicator.Frame = new RectangleF((bounds.Width - IndicatorSize) / 2f, (bounds.Height - IndicatorSize) / 2f, IndicatorSize, IndicatorSize);
		}

		/// <summary>
		/// Swallows clicks so the covered view cannot be used while loading.
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
		}
	}
}
