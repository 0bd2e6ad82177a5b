using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	/// <summary>
	/// Helpers shared by views that build or restyle their text controls.
	/// </summary>
	public static class ControlUtils
	{
		static readonly NSColor DisabledBackgroundColor = NSColor.FromDeviceWhite(0.93f, 1f);

		/// <summary>
		/// Enables or disables the text field and greys its text while disabled. Editable is left as
		/// it was, so labels stay labels. With greyBackground a disabled field also gets a grey
		/// background, and an enabled one a white one.
		/// </summary>
		public static void EnableTextField(NSTextField textField, bool enabled, bool greyBackground = false)
		{
			if (textField == null)
				return;
			textField.Enabled = enabled;
			textField.TextColor = enabled ? NSColor.ControlText : NSColor.DisabledControlText;
			if (greyBackground) {
				textField.DrawsBackground = true;
				textField.BackgroundColor = enabled ? NSColor.White : DisabledBackgroundColor;
			}
		}

		/// <summary>
		/// Size the text takes in the default font; a null text measures as empty.
		/// </summary>
		public static SizeF CalculateSize(string text)
		{
			var attributed = new NSAttributedString(text ?? string.Empty, PlatformUtils.DefaultFont());
			return attributed.Size;
		}
	}
}
