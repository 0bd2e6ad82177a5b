using System;
using System.Drawing;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	/// <summary>
	/// A menu tile of the quote menus: an image over a title, the whole tile one button. Built in
	/// code; the Tag tells the owner which tile was clicked.
	/// </summary>
	[Register("MenuCellView")]
	public class MenuCellView : CAClearEventView
	{
		const float TitleHeight = 24f;
		const float Margin = 8f;

		private CAImageView _imageView;
		private NSTextField _labelTitle;

		public MenuCellView()
		{
			Initialize();
		}

		public MenuCellView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public MenuCellView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		private void Initialize()
		{
			_imageView = new CAImageView { ScaleMode = CAImageViewScaleMode.AspectFit };
			AddSubview(_imageView);

			_labelTitle = new NSLabel {
				Font = NSFont.BoldSystemFontOfSize(14f),
				Alignment = NSTextAlignment.Center,
				BackgroundColor = NSColor.Clear
			};
			AddSubview(_labelTitle);

			AutoresizesSubviews = false;
			Clicked += OnClicked;
			LayoutContent();
		}

		/// <summary>
		/// Raised on a single click while the tile is enabled.
		/// </summary>
		public event EventHandler DidClicked;

		public string Title
		{
			get { return _labelTitle.StringValue; }
		}

		public CAImageView ImageView
		{
			get { return _imageView; }
		}

		/// <summary>
		/// Shows the title and the embedded image imageKey of the assembly in state.
		/// </summary>
		public void Populate(string title, string imageKey, object state)
		{
			_labelTitle.StringValue = title ?? string.Empty;
			if (!string.IsNullOrEmpty(imageKey)) {
				_imageView.SetImageResource(imageKey, state);
			}
		}

		public override void SetFrameSize(SizeF newSize)
		{
			base.SetFrameSize(newSize);
			LayoutContent();
		}

		public override void Layout()
		{
			base.Layout();
			LayoutContent();
		}

		private void LayoutContent()
		{
			if (_imageView == null || _labelTitle == null)
				return;
			var bounds = Bounds;
			float width = Math.Max(0, bounds.Width - 2 * Margin);
			_labelTitle.Frame = new RectangleF(Margin, Margin, width, TitleHeight);
			float imageBottom = Margin + TitleHeight + Margin;
			_imageView.Frame = new RectangleF(Margin, imageBottom, width, Math.Max(0, bounds.Height - imageBottom - Margin));
		}

		/// <summary>
		/// The subviews never take the click, so anywhere on the tile counts.
		/// </summary>
		public override NSView HitTest(PointF aPoint)
		{
			var view = base.HitTest(aPoint);
			return view != null ? this : null;
		}

		private void OnClicked(object sender, EventArgs e)
		{
			var handler = DidClicked;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}
	}
}
