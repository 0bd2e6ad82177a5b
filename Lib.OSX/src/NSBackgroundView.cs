/*
 * A view that fills the area being redrawn with a settable background colour on each draw. Setting
 * the colour marks the view for redraw, and a new view starts with a clear colour.
 */
using MonoMac.AppKit;
using System.Drawing;
using MonoMac.CoreGraphics;

namespace Lib.OSX
{
	public class NSBackgroundView : NSView
	{
		private NSColor _backgroundColor;

		public NSBackgroundView() : base()
		{
			this.Initialize();
		}

		public NSColor BackgroundColor
		{
			get{ return _backgroundColor; }
			set{ this._backgroundColor = value; this.NeedsDisplay = true; }
		}
		void Initialize ()
		{
			if (BackgroundColor == null)
				BackgroundColor = NSColor.Clear;
		}

		/// <summary>
		/// Draws the rect.
		/// </summary>
		/// <param name="dirtyRect">Dirty rect.</param>
		/// <remarks>
		/// Work around, refer to http://stackoverflow.com/questions/13027534/osx-problems-with-bordered-nsview-with-rounded-corners-and-border
		/// </remarks>
		public override void DrawRect (RectangleF dirtyRect)
		{
			base.DrawRect (dirtyRect);

			// A null colour skips the fill, leaving only the base drawing.
			if (BackgroundColor == null)
				return;
			
			CGContext context = NSGraphicsContext.CurrentContext.GraphicsPort;

			BackgroundColor.SetFill ();

			context.FillRect (dirtyRect);
		}

	}
}
