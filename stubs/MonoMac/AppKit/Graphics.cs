// Stand-in for MonoMac (Cocoa cannot run here): colours, fonts, images, paths, layout constraints and
// text attributes keep their values; nothing is drawn or measured for real.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSColor : NSObject
	{
		NSColor(float red, float green, float blue, float alpha)
		{
			RedComponent = red;
			GreenComponent = green;
			BlueComponent = blue;
			AlphaComponent = alpha;
		}

		public virtual float RedComponent { get; private set; }

		public virtual float GreenComponent { get; private set; }

		public virtual float BlueComponent { get; private set; }

		public virtual float AlphaComponent { get; private set; }

		public static NSColor Black { get { return new NSColor(0, 0, 0, 1); } }

		public static NSColor White { get { return new NSColor(1, 1, 1, 1); } }

		public static NSColor Clear { get { return new NSColor(0, 0, 0, 0); } }

		public static NSColor Red { get { return new NSColor(1, 0, 0, 1); } }

		public static NSColor Green { get { return new NSColor(0, 1, 0, 1); } }

		public static NSColor LightGray { get { return new NSColor(2f / 3, 2f / 3, 2f / 3, 1); } }

		public static NSColor ControlText { get { return Black; } }

		public static NSColor DisabledControlText { get { return new NSColor(0, 0, 0, 0.25f); } }

		public static NSColor Text { get { return Black; } }

		public static NSColor FromDeviceRgba(float red, float green, float blue, float alpha)
		{
			return new NSColor(red, green, blue, alpha);
		}

		public static NSColor FromRgba(float red, float green, float blue, float alpha)
		{
			return new NSColor(red, green, blue, alpha);
		}

		public static NSColor FromDeviceWhite(float white, float alpha)
		{
			return new NSColor(white, white, white, alpha);
		}

		public static NSColor FromWhite(float white, float alpha)
		{
			return new NSColor(white, white, white, alpha);
		}

		public virtual CGColor CGColor
		{
			get { return new CGColor(RedComponent, GreenComponent, BlueComponent, AlphaComponent); }
		}

		/// <summary>
		/// Draws nothing and leaves the current colour as it was, unlike AppKit, where Set and
		/// SetFill make this colour the one later drawing uses.
		/// </summary>
		public virtual void Set()
		{
		}

		public virtual void SetFill()
		{
		}
	}

	public class NSFont : NSObject
	{
		NSFont(float size)
		{
			PointSize = size;
		}

		public virtual float PointSize { get; private set; }

		public static NSFont SystemFontOfSize(float fontSize)
		{
			return new NSFont(fontSize);
		}

		/// <summary>
		/// Gives the same font as the regular system font at that size; only the point size is
		/// kept, unlike AppKit, which returns a bold face.
		/// </summary>
		public static NSFont BoldSystemFontOfSize(float fontSize)
		{
			return new NSFont(fontSize);
		}

		public static NSFont LabelFontOfSize(float fontSize)
		{
			return new NSFont(fontSize);
		}
	}

	public class NSImageRep : NSObject
	{
		public virtual SizeF Size { get; set; }

		/// <summary>
		/// Draws nothing and still reports success.
		/// </summary>
		public virtual bool DrawInRect(RectangleF rect)
		{
			return true;
		}
	}

	public class NSBitmapImageRep : NSImageRep
	{
		internal NSData Data { get; set; }

		public static NSImageRep ImageRepFromData(NSData data)
		{
			var image = new NSImage(data);
			return new NSBitmapImageRep { Data = data, Size = image.Size };
		}

		/// <summary>
		/// The image's bytes as they were given (no encoding is done here).
		/// </summary>
		public virtual NSData RepresentationUsingTypeProperties(NSBitmapImageFileType storageType, NSDictionary properties = null)
		{
			return Data ?? NSData.FromArray(new byte[0]);
		}
	}

	/// <summary>
	/// Keeps the image's bytes; the size is read from a PNG, GIF or JPEG header when there is one.
	/// </summary>
	public class NSImage : NSObject
	{
		readonly NSData _data;

		public NSImage(NSData data)
		{
			_data = data;
			Size = ImageSize(data == null ? new byte[0] : data.ToArray());
		}

		public NSImage(SizeF aSize)
		{
			Size = aSize;
		}

		public NSImage(string fileName) : this(NSData.FromFile(fileName))
		{
			Name = System.IO.Path.GetFileName(fileName);
		}

		public virtual string Name { get; set; }

		public virtual SizeF Size { get; set; }

		/// <summary>
		/// An image embedded (by a resource name ending with the name) in a loaded assembly, else a file in the program's folder.
		/// </summary>
		public static NSImage ImageNamed(string name)
		{
			var data = NSBundle.MainBundle.FindResource(name);
			if (data == null)
			{
				var path = NSBundle.MainBundle.PathForResource(name, null);
				data = path == null ? null : NSData.FromFile(path);
			}
			return data == null ? null : new NSImage(data) { Name = name };
		}

		/// <summary>
		/// The image's bytes; an image made at a size (nothing is drawn here) gives a blank PNG of that size.
		/// </summary>
		public virtual NSData AsTiff()
		{
			// Never encodes TIFF, unlike AppKit, whose AsTiff always returns TIFF data.
			return _data ?? Blank(Size);
		}

		static NSData Blank(SizeF size)
		{
			using (var bitmap = new Bitmap(Math.Max(1, (int)Math.Ceiling(size.Width)), Math.Max(1, (int)Math.Ceiling(size.Height))))
			using (var stream = new System.IO.MemoryStream())
			{
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				return NSData.FromArray(stream.ToArray());
			}
		}

		public virtual CGImage CGImage
		{
			get { return new CGImage(Size); }
		}

		public virtual NSImageRep[] Representations()
		{
			return new NSImageRep[] { new NSBitmapImageRep { Data = _data, Size = Size } };
		}

		public virtual void Draw(RectangleF rect, RectangleF fromRect, NSCompositingOperation op, float delta)
		{
		}

		public virtual void DrawInRect(RectangleF dstRect, RectangleF srcRect, NSCompositingOperation operation, float delta)
		{
		}

		public virtual void LockFocus()
		{
		}

		public virtual void UnlockFocus()
		{
		}

		static SizeF ImageSize(byte[] b)
		{
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				return new SizeF(BigEndian(b, 16), BigEndian(b, 20));
			}
			if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
			{
				return new SizeF(b[6] | b[7] << 8, b[8] | b[9] << 8);
			}
			if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				var i = 2;
				while (i + 9 < b.Length && b[i] == 0xFF)
				{
					var marker = b[i + 1];
					var length = b[i + 2] << 8 | b[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						return new SizeF(b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
					}
					i += 2 + length;
				}
			}
			return SizeF.Empty;
		}

		static int BigEndian(byte[] b, int offset)
		{
			return b[offset] << 24 | b[offset + 1] << 16 | b[offset + 2] << 8 | b[offset + 3];
		}
	}

	public class NSGraphicsContext : NSObject
	{
		/// <summary>
		/// There is always a context here, shared by all threads, unlike AppKit, where the current
		/// context is per thread and is null outside drawing.
		/// </summary>
		static NSGraphicsContext _current = new NSGraphicsContext();

		public static NSGraphicsContext CurrentContext
		{
			get { return _current; }
			set { _current = value; }
		}

		public virtual CGContext GraphicsPort
		{
			// A new empty context on every read, unlike AppKit, which gives the context's own
			// port.
			get { return new CGContext(); }
		}
	}

	public enum NSBezierPathElement
	{
		MoveTo,
		LineTo,
		CurveTo,
		ClosePath
	}

	/// <summary>
	/// Keeps the path's points (for bounds and element queries); fills draw nothing.
	/// </summary>
	public class NSBezierPath : NSObject
	{
		readonly List<KeyValuePair<NSBezierPathElement, PointF>> _elements = new List<KeyValuePair<NSBezierPathElement, PointF>>();

		public NSBezierPath()
		{
		}

		internal static NSBezierPath FromRect(RectangleF rect)
		{
			var path = new NSBezierPath();
			path.MoveTo(rect.Location);
			path.LineTo(new PointF(rect.Right, rect.Y));
			path.LineTo(new PointF(rect.Right, rect.Bottom));
			path.LineTo(new PointF(rect.X, rect.Bottom));
			path.ClosePath();
			return path;
		}

		public static NSBezierPath FromOvalInRect(RectangleF rect)
		{
			return FromRoundedRect(rect, rect.Width / 2, rect.Height / 2);
		}

		/// <summary>
		/// The corners are quarter ellipses, kept as short lines (there are no curves here); radii of
		/// half the size give the inscribed ellipse.
		/// </summary>
		public static NSBezierPath FromRoundedRect(RectangleF rect, float xRadius, float yRadius)
		{
			xRadius = Math.Min(xRadius, rect.Width / 2);
			yRadius = Math.Min(yRadius, rect.Height / 2);
			if (xRadius <= 0 || yRadius <= 0)
			{
				return FromRect(rect);
			}
			var centres = new[]
			{
				new PointF(rect.Right - xRadius, rect.Y + yRadius),
				new PointF(rect.Right - xRadius, rect.Bottom - yRadius),
				new PointF(rect.X + xRadius, rect.Bottom - yRadius),
				new PointF(rect.X + xRadius, rect.Y + yRadius)
			};
			var path = new NSBezierPath();
			for (var corner = 0; corner < 4; corner++)
			{
				for (var step = 0; step <= 8; step++)
				{
					var angle = (corner - 1 + step / 8.0) * Math.PI / 2;
					var point = new PointF(centres[corner].X + xRadius * (float)Math.Cos(angle), centres[corner].Y + yRadius * (float)Math.Sin(angle));
					if (corner == 0 && step == 0)
					{
						path.MoveTo(point);
					}
					else
					{
						path.LineTo(point);
					}
				}
			}
			path.ClosePath();
			return path;
		}

		public virtual void MoveTo(PointF point)
		{
			_elements.Add(new KeyValuePair<NSBezierPathElement, PointF>(NSBezierPathElement.MoveTo, point));
		}

		public virtual void LineTo(PointF point)
		{
			_elements.Add(new KeyValuePair<NSBezierPathElement, PointF>(NSBezierPathElement.LineTo, point));
		}

		public virtual void ClosePath()
		{
			var start = _elements.LastOrDefault(e => e.Key == NSBezierPathElement.MoveTo).Value;
			_elements.Add(new KeyValuePair<NSBezierPathElement, PointF>(NSBezierPathElement.ClosePath, start));
		}

		public virtual int ElementCount
		{
			get { return _elements.Count; }
		}

		public NSBezierPathElement ElementAt(int index, out PointF[] points)
		{
			var element = _elements[index];
			// A close gives the point it closes to.
			points = new[] { element.Value };
			return element.Key;
		}

		public virtual NSBezierPath BezierPathByFlatteningPath()
		{
			var copy = new NSBezierPath();
			copy._elements.AddRange(_elements);
			return copy;
		}

		public virtual RectangleF Bounds
		{
			get
			{
				if (_elements.Count == 0)
				{
					return RectangleF.Empty;
				}
				var xs = _elements.Select(e => e.Value.X).ToList();
				var ys = _elements.Select(e => e.Value.Y).ToList();
				return RectangleF.FromLTRB(xs.Min(), ys.Min(), xs.Max(), ys.Max());
			}
		}

		public virtual void Fill()
		{
		}

		/// <summary>
		/// Draws nothing, as with Fill.
		/// </summary>
		public virtual void Stroke()
		{
		}
	}

	public class NSCursor : NSObject
	{
	}

	public class NSGlyphInfo : NSObject
	{
	}

	public class NSShadow : NSObject
	{
	}

	public class NSTextAlternatives : NSObject
	{
	}

	public class NSTextAttachment : NSObject
	{
	}

	public class NSParagraphStyle : NSObject
	{
		/// <summary>
		/// Settable here even on the base class, unlike AppKit, where NSParagraphStyle is read-only
		/// and only NSMutableParagraphStyle can be changed.
		/// </summary>
		public virtual NSTextAlignment Alignment { get; set; }

		public virtual NSLineBreakMode LineBreakMode { get; set; }
	}

	public class NSMutableParagraphStyle : NSParagraphStyle
	{
		public NSMutableParagraphStyle()
		{
		}
	}

	public class NSStringAttributes
	{
		public NSStringAttributes()
		{
		}

		public NSFont Font { get; set; }

		public NSColor ForegroundColor { get; set; }

		public NSColor BackgroundColor { get; set; }

		public NSParagraphStyle ParagraphStyle { get; set; }
	}

	public class NSTrackingArea : NSObject
	{
		/// <summary>
		/// userInfo is dropped and cannot be read back, unlike AppKit, which keeps it on the
		/// tracking area.
		/// </summary>
		public NSTrackingArea(RectangleF rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo)
		{
			Rect = rect;
			Options = options;
			Owner = owner;
		}

		public virtual RectangleF Rect { get; private set; }

		public virtual NSTrackingAreaOptions Options { get; private set; }

		public virtual NSObject Owner { get; private set; }
	}

	public struct NSEdgeInsets
	{
		public float Top;
		public float Left;
		public float Bottom;
		public float Right;

		public NSEdgeInsets(float top, float left, float bottom, float right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}
	}

	/// <summary>
	/// Constraints are stored on their views; nothing solves them.
	/// </summary>
	public class NSLayoutConstraint : NSObject
	{
		NSLayoutConstraint()
		{
		}

		public virtual NSObject FirstItem { get; private set; }

		public virtual NSLayoutAttribute FirstAttribute { get; private set; }

		public virtual NSLayoutRelation Relation { get; private set; }

		public virtual NSObject SecondItem { get; private set; }

		public virtual NSLayoutAttribute SecondAttribute { get; private set; }

		public virtual float Multiplier { get; private set; }

		public virtual float Constant { get; set; }

		public virtual float Priority { get; set; }

		public static NSLayoutConstraint Create(NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, NSObject view2, NSLayoutAttribute attribute2, float multiplier, float constant)
		{
			return new NSLayoutConstraint
			{
				FirstItem = view1,
				FirstAttribute = attribute1,
				Relation = relation,
				SecondItem = view2,
				SecondAttribute = attribute2,
				Multiplier = multiplier,
				Constant = constant,
				Priority = 1000
			};
		}

		/// <summary>
		/// One constraint per view the format names (its first item; attributes are not worked out).
		/// </summary>
		public static NSLayoutConstraint[] FromVisualFormat(string format, NSLayoutFormatOptions formatOptions, NSDictionary metrics, NSDictionary views)
		{
			var result = new List<NSLayoutConstraint>();
			// The options and metrics are ignored. A format that is not valid gives only the
			// constraints for the names it matches, unlike AppKit, which raises an exception.
			foreach (Match match in Regex.Matches(format ?? string.Empty, @"\[(\w+)"))
			{
				var view = views == null ? null : views.ObjectForKey(new NSString(match.Groups[1].Value));
				if (view != null)
				{
					result.Add(Create(view, NSLayoutAttribute.NoAttribute, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 0));
				}
			}
			return result.ToArray();
		}
	}

	[Flags]
	public enum NSLayoutFormatOptions
	{
		None = 0
	}

	public enum NSLayoutAttribute
	{
		NoAttribute = 0,
		Left = 1,
		Right = 2,
		Top = 3,
		Bottom = 4,
		Width = 7,
		Height = 8,
		CenterX = 9,
		CenterY = 10
	}

	public enum NSLayoutRelation
	{
		Equal = 0
	}

	public enum NSAlertStyle
	{
		Warning = 0,
		Critical = 2
	}

	public enum NSBackingStore
	{
		Buffered = 2
	}

	public enum NSBezelStyle
	{
		RegularSquare = 2,
		RoundedDisclosure = 14
	}

	public enum NSBitmapImageFileType
	{
		Png = 4
	}

	public enum NSBorderType
	{
		NoBorder = 0
	}

	public enum NSButtonType
	{
		PushOnPushOff = 1,
		Toggle = 2,
		Switch = 3,
		Radio = 4,
		MomentaryChange = 5,
		MomentaryPushIn = 7
	}

	public enum NSCellStateValue
	{
		Off = 0,
		On = 1
	}

	public enum NSCompositingOperation
	{
		SourceOver = 2
	}

	[Flags]
	public enum NSDatePickerElementFlags
	{
		YearMonthDateDay = 224
	}

	public enum NSDatePickerStyle
	{
		ClockAndCalendar = 1
	}

	public enum NSEventType
	{
		LeftMouseDown = 1,
		LeftMouseUp = 2,
		LeftMouseDragged = 6,
		KeyDown = 10,
		ScrollWheel = 22
	}

	[Flags]
	public enum NSEventMask : ulong
	{
		LeftMouseDown = 2,
		LeftMouseUp = 4,
		LeftMouseDragged = 64
	}

	public enum NSFocusRingType
	{
		None = 1
	}

	public enum NSImageScale
	{
		ProportionallyDown = 0,
		AxesIndependently = 1
	}

	public enum NSLineBreakMode
	{
		TruncatingTail = 4
	}

	public enum NSPopoverBehavior
	{
		Transient = 1,
		Semitransient = 2
	}

	public enum NSRectEdge
	{
		MinYEdge = 1
	}

	public enum NSScrollerStyle
	{
		Overlay = 1
	}

	public enum NSSpellingState
	{
		None = 0
	}

	public enum NSTableViewColumnAutoresizingStyle
	{
		Uniform = 1,
		Reverse = 2
	}

	public enum NSTableViewSelectionHighlightStyle
	{
		None = -1,
		SourceList = 1
	}

	public enum NSTextAlignment
	{
		Left = 0,
		Right = 1,
		Center = 2
	}

	public enum NSTextFieldBezelStyle
	{
		Rounded = 1,
		RoundedBezel = 1
	}

	public enum NSTextLayoutOrientation
	{
		Horizontal = 0
	}

	[Flags]
	public enum NSTrackingAreaOptions
	{
		MouseEnteredAndExited = 1,
		MouseMoved = 2,
		ActiveInKeyWindow = 32,
		ActiveAlways = 128
	}

	[Flags]
	public enum NSViewResizingMask
	{
		NotSizable = 0,
		MinXMargin = 1,
		WidthSizable = 2,
		MaxXMargin = 4,
		MinYMargin = 8,
		HeightSizable = 16,
		MaxYMargin = 32
	}

	public enum NSWindowButton
	{
		CloseButton = 0
	}

	[Flags]
	public enum NSWindowStyle
	{
		Borderless = 0,
		Titled = 1,
		Closable = 2,
		Miniaturizable = 4,
		Resizable = 8,
		Utility = 16
	}
}
