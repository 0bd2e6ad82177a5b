/*
 * Shows a set of editions as PopOutView items. The constructor sizes the view from the edition
 * count and then calls ReloadView, which reads Bounds, so Frame must be set first. Edition 0 fills
 * a full-width strip, and later editions sit side by side in a scroll view.
 */
using System.Drawing;

using MonoMac.AppKit;
using MonoMac.Foundation;

using AF.Common;
using App.Dashboard.OSX;

namespace DORNEVAN.Dashboard
{
	public class PopupView:NSView
	{
		Edition[] _ditions;
		const float CS_WIDTH = 500;
		const float CS_HEIGHT_ITEM = 70;

		public PopupView (Edition[] editions)
		{
			// A null array returns before Frame is set, so _ditions stays null.
			if (editions==null)
				return;
			
			_ditions = editions;
			
			// 210 leaves room for the 70-point strip plus a 140-point scroll area.
			if (_ditions.Length >1)
				Frame = new RectangleF(0, 0, CS_WIDTH, 210);
			else
				Frame = new RectangleF(0, 0, CS_WIDTH, CS_HEIGHT_ITEM);

			ReloadView();
		}
		
		void ReloadView ()
		{
			if (_ditions.Length>0)
			{
				// With one edition this height is 0; with several it is 140.
				RectangleF frame = new RectangleF(0, 0, Bounds.Width, Bounds.Height-CS_HEIGHT_ITEM);
				float w = frame.Width/2;
				float h = frame.Height;
				
				// With exactly two editions, the single scrolled item gets the full width of 500
				// instead of 250.
				if (_ditions.Length==2)
				{
					w = frame.Width;
					h = frame.Height;
				}
				
				if (_ditions.Length >1) 
				{
					float contentWidth = 0;
					NSScrollView scrollView = new NSScrollView(frame);
					scrollView.BackgroundColor = NSColor.Clear;
					NSView contentView = new NSView();
					
					scrollView.HasHorizontalScroller = true;
					scrollView.HasVerticalScroller = true;
					scrollView.AutohidesScrollers = true;
					
					for (int i = 1; i < _ditions.Length; i++) {
						
						// Items are 1.2 times w wide, for example 300 each, so three or more later
						// editions overflow 500 and scroll.
						float x = w*1.2f;
						contentWidth += x;
						RectangleF rect = new RectangleF(x*(i-1), 0, x, h);
						var viewItem = new PopOutView(rect, false, _ditions[i]);
						
						contentView.AddSubview(viewItem);
						
					}
					
					contentView.Frame = new RectangleF(0, 0, contentWidth, h);
					scrollView.DocumentView = contentView;
					
					AddSubview(scrollView);

				}
				
				Edition key = _ditions[0];
				// The strip starts at frame.Bottom, which is 140, or 0 for one edition.
				RectangleF r = new RectangleF(0, frame.Bottom, Bounds.Width, CS_HEIGHT_ITEM);
				
				var btn = new PopOutView(r, _ditions.Length>1, key);
				AddSubview(btn);
			}
		}
	}
}
