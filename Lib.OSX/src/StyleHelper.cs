using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;

namespace Lib.OSX
{
	/// <summary>
	/// Common looks for buttons, callable as extension methods or statically.
	/// </summary>
	public static class StyleHelper
	{
		/// <summary>
		/// A borderless, title-less button showing only the embedded image imageKey of the
		/// assembly in state.
		/// </summary>
		public static void StyleHintButton(this CACocoaButton button, string imageKey, object state)
		{
			if (button == null)
				return;
			button.Bordered = false;
			button.Title = string.Empty;
			button.SetImageResource(imageKey, state);
		}

		/// <summary>
		/// Fills the button with color behind rounded corners of the given radius and shows the
		/// title in white, in font when one is given.
		/// </summary>
		public static void StyleRoundedButton(this CAButton button, CGColor color, float radius, NSFont font = null)
		{
			if (button == null)
				return;
			button.WantsLayer = true;
			button.Layer.BackgroundColor = color;
			button.Layer.CornerRadius = radius;
			button.TextField.TextColor = NSColor.White;
			button.TextField.Alignment = NSTextAlignment.Center;
			if (font != null) {
				button.TextField.Font = font;
			}
		}
	}
}
