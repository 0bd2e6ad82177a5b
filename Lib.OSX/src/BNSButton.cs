/*
 * Extends NSButton with a Clicked event raised on mouse-down while the button is enabled. It also
 * has two helpers that restyle the title and backing layer as an outlined or filled rounded
 * button, and an async image setter keyed by resource key. SetImageResource and Clear share the
 * last requested key, so an image arriving late for a superseded key is dropped. Clear resets the
 * image, the key and the layer styling.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Lib.OSX
{
	public class BNSButton : NSButton
	{
		public BNSButton() : base()
		{
		
		}

		public event EventHandler<NSEvent> Clicked;

		public override void MouseDown (NSEvent theEvent)
		{
			// The base handler runs before the enabled check, so a disabled button still gets
			// default mouse-down handling but raises no Clicked.
			base.MouseDown (theEvent);
			if (Enabled == false)
				return;
			
			if(this.Clicked != null)
				this.Clicked(this, theEvent);
		}

		public void UpdateRoundBorder(string title, NSColor tintColor, float radius = 5)
		{
			this.Title = title;
			this.WantsLayer = true;
			this.Bordered = false;
			var paragraphStyle = new NSMutableParagraphStyle();
			paragraphStyle.Alignment = NSTextAlignment.Center;
			this.AttributedTitle = new NSAttributedString(
				Title,
				null, // font
				tintColor, // tintColor
				paragraphStyle: paragraphStyle
				);

			Layer.BackgroundColor = NSColor.White.CGColor;
			Layer.CornerRadius = radius;
			Layer.BorderWidth = 1.0f;
			Layer.BorderColor = tintColor.CGColor;

		
		}

		public void UpdateRoundBackground(string title, NSColor tintColor)
		{
			Title = title;
			this.WantsLayer = true;
			this.Bordered = false;
			var paragraphStyle = new NSMutableParagraphStyle();
			paragraphStyle.Alignment = NSTextAlignment.Center;
			this.AttributedTitle = new NSAttributedString(
				Title,
				null,
				NSColor.White,
				paragraphStyle: paragraphStyle);

			Layer.BackgroundColor = tintColor.CGColor;
			Layer.CornerRadius = 10;
		}

		private string _lastKey;
		public async void SetImageResource(string key, object state)
		{
			Bordered = false;

			// Asking again for the current key returns early without reloading; Clear resets the
			// key so the same key can load again.
			if (_lastKey == key)
				return;
			_lastKey = key;

			var img = await ImageLoaderManger.ResourceImageLoader.LoadAsync(key, state);
			// Another call may have changed the key during the await, so only the newest request's
			// image is applied.
			if (key ==_lastKey)
			{
				Image = img;
			}
		}

		public void Clear()
		{
			Image = null;
			_lastKey = null;
			this.WantsLayer = false;
			this.AttributedTitle = new NSAttributedString(string.Empty);
		}
	}
}
