/*
 * Static helpers for AppKit views: a resize mask and visual-format constraints that make a view
 * fill its container, a red border that marks a layer-backed view invalid, and text helpers. For
 * right-aligned NSTextField and NSTextView content, spaces are swapped for NON_BREAKING_SPACE
 * (U+00A0) while text is shown or edited. GetText, or the end-of-editing handler, maps them back
 * to ordinary spaces. Number formatters add group separators and wrap negatives in parentheses.
 */
using System;
using MonoMac.AppKit;
using System.Collections.Generic;
using System.Linq;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;

namespace Lib.OSX.AppCore
{
	public static class ViewHelper
	{
		#region NSView
        public static NSViewResizingMask FillResizeMask()
        {
            return (NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable);
        }

        public static NSLayoutConstraint[] MakeFillConstaints(NSView view, NSEdgeInsets insets)
        {
            // With insets Left 8 and Right 12 this yields "|-8-[v]-12-|"; the constraints are only
            // returned, so the caller must add them to the superview.
            string constraint_H = string.Format("|-{0}-[v]-{1}-|", insets.Left, insets.Right);
            string constraint_V = string.Format("V:|-{0}-[v]-{1}-|", insets.Top, insets.Bottom);
            var views = new NSMutableDictionary();
            views.Add(new NSString("v"), view);

            var consts_h = NSLayoutConstraint.FromVisualFormat(constraint_H, 0, null, views);
            var consts_v = NSLayoutConstraint.FromVisualFormat(constraint_V, 0, null, views);
            var cons = new List<NSLayoutConstraint>();
            cons.AddRange(consts_h);
            cons.AddRange(consts_v);

            return cons.ToArray();
        }

        public static void SetupValidState(NSView view, bool valided)
        {
            // Views without a layer are left unchanged, so the border shows only on layer-backed
            // views.
            var layer = view.Layer;
            if (layer == null)
            {
                return;
            }
            if (valided)
            {
                layer.BorderWidth = 0f;
                layer.BorderColor = NSColor.Clear.CGColor;
            }
            else
            {
                layer.BorderWidth = 1f;
                layer.BorderColor = NSColor.Red.CGColor;
            }
        }
		#endregion

		#region NSTextField
		public static void ResignFirstResponder(NSTextField textField)
		{
			if (textField.Window == null)
			{
				return;
			}
			// Any exception from ending the edit is swallowed; a field with no window was already
			// skipped above.
			try
			{
				textField.Window.EndEditingFor(textField);
			}
			catch (Exception)
			{
			}
		}

		public static string GetText(NSTextField textField)
		{
			string v = textField.StringValue;
			return v.Replace(NON_BREAKING_SPACE, ' ');
		}

		public static string GetText(NSTextView textView)
		{
			string v = textView.Value;
			// Unlike the NSTextField overload, this one also trims surrounding whitespace.
			return v.Replace(NON_BREAKING_SPACE, ' ').Trim();
		}

		public static string SetText(NSTextField textField, string value)
		{
			// For right alignment, null becomes empty and a trailing space gets one
			// NON_BREAKING_SPACE appended, so "12 " becomes "12 " plus U+00A0. The adjusted value
			// is returned so callers can compare it with what the field now holds.
			if (textField.Alignment == NSTextAlignment.Right)
			{
				if (value == null) value = string.Empty;
				else if (value.EndsWith(" ")) value = value + NON_BREAKING_SPACE;
				if (textField.StringValue != value) textField.StringValue = value;
			}
			else
			{
				if (textField.StringValue != value) textField.StringValue = value;
			}
			return value;
		}

		public static string SetText(NSTextView textView, string value)
		{
			if (textView.Alignment == NSTextAlignment.Right)
			{
				if (value == null) value = string.Empty;
				else if (value.EndsWith(" ")) value = value + NON_BREAKING_SPACE;
				if (textView.Value != value) textView.Value = value;
			}
			else
			{
				if (textView.Value != value) textView.Value = value;
			}
			return value;
		}

		public static void SetupTextField(NSTextField textField)
		{
			textField.Changed += (sender, e) =>
			{
				NSTextField view = null;
				if (sender is NSNotification) view = ((NSNotification)sender).Object as NSTextField;
				else view = sender as NSTextField;
				if (view == null) return;
				if (view.Alignment != NSTextAlignment.Right) return;
				string text = view.StringValue;
				if (text == null) return;
				// When right-aligned text ends in a space, every ordinary space in it is replaced,
				// not only the trailing one; for example, "1 2 " ends up with U+00A0 in both
				// places.
				if (text.EndsWith(" "))
				{
					text = text.Replace(" ", NON_BREAKING_SPACE.ToString());
					view.StringValue = text;
				}
			};

			textField.EditingEnded += (sender, e) =>
			{
				NSTextField view = null;
				if (sender is NSNotification) view = ((NSNotification)sender).Object as NSTextField;
				else view = sender as NSTextField;
				if (view == null) return;
				if (view.Alignment != NSTextAlignment.Right) return;
				string text = view.StringValue;
				if (text == null) return;
				// Editing has ended, so the text is restored to ordinary spaces and trimmed.
				text = text.Replace(NON_BREAKING_SPACE, ' ').Trim();
				view.StringValue = text;
			};
		}

		public static string FormatPriceNoZeorSpace(this double value, string currency)
		{
			string str;
			if (value < 0)
			{
				// Negatives are negated and parenthesised with the symbol inside, e.g. -1234 with
				// "$" gives "($1,234)" under a culture that groups with commas; #,0 shows no
				// decimals.
				str = string.Format("({0}{1:#,0})", currency, -value);
			}
			else
			{
				str = string.Format("{0}{1:#,0}", currency, value);
			}
			return str;
		}

		public static void FormatInputNoSpace(NSTextField textField, int value, string currencySymbol = null)
		{
			string text = string.Empty;
			if (string.IsNullOrEmpty(currencySymbol))
			{
				if (value < 0)
				{
					text = string.Format("({0:#,0})", -value);
				}
				else
				{
					text = string.Format("{0:#,0}", value);
				}
			}
			else
			{
				if (value < 0)
				{
					// Here the symbol stays outside the parentheses, e.g. -1500 with "$" gives
					// "$(1,500)"; since value is an int, the .## part never shows decimals.
					text = currencySymbol + string.Empty + string.Format("({0:#,0.##})", -value);
				}
				else
				{
					text = currencySymbol + string.Empty + string.Format("{0:#,0.##}", value);
				}
			}
			textField.StringValue = text;
		}

		const char NON_BREAKING_SPACE = '\u00A0';
		#endregion

		#region NSTextView

		public static void SetupTextView(NSTextView textView)
		{
			// Only a change handler is installed for text views; converting back relies on
			// GetText(NSTextView).
			textView.TextDidChange += (sender, e) =>
			{
				NSTextView view = null;
				if (sender is NSNotification) view = ((NSNotification)sender).Object as NSTextView;
				else view = sender as NSTextView;
				if (view == null) return;
				if (view.Alignment != NSTextAlignment.Right) return;
				string text = view.Value;
				if (text == null) return;
				if (text.EndsWith(" "))
				{
					text = text.Replace(" ", NON_BREAKING_SPACE.ToString());
					view.Value = text;
				}
			};
		}
		#endregion
	}
}
