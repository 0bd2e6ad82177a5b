// Stand-in for MonoMac (Cocoa cannot run here): Core Graphics and Core Animation values. They keep what
// they are given and draw nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.CoreGraphics
{
	public class CGColor : IDisposable, INativeObject
	{
		public CGColor(float red, float green, float blue) : this(red, green, blue, 1)
		{
		}

		public CGColor(float red, float green, float blue, float alpha)
		{
			Components = new[] { red, green, blue, alpha };
		}

		public float[] Components { get; private set; }

		public IntPtr Handle
		{
			// Always zero here, where a real CGColor wraps a Core Graphics color; Dispose likewise
			// releases nothing.
			get { return IntPtr.Zero; }
		}

		public void Dispose()
		{
		}
	}

	public class CGImage : IDisposable, INativeObject
	{
		internal CGImage(SizeF size)
		{
			Width = (int)size.Width;
			Height = (int)size.Height;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public IntPtr Handle
		{
			get { return IntPtr.Zero; }
		}

		public void Dispose()
		{
		}
	}

	public enum CGPathDrawingMode
	{
		Stroke = 2
	}

	/// <summary>
	/// Keeps the points added (for IsEmpty and bounds).
	/// </summary>
	public class CGPath : IDisposable, INativeObject
	{
		readonly List<PointF> _points = new List<PointF>();

		public CGPath()
		{
		}

		public bool IsEmpty
		{
			get { return _points.Count == 0; }
		}

		public void MoveToPoint(PointF point)
		{
			_points.Add(point);
		}

		public void AddLineToPoint(PointF point)
		{
			_points.Add(point);
		}

		public IntPtr Handle
		{
			get { return IntPtr.Zero; }
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// A context that accepts drawing calls and draws nothing.
	/// </summary>
	public class CGContext : IDisposable, INativeObject
	{
		internal CGContext()
		{
		}

		public void AddPath(CGPath path)
		{
		}

		public void ClipToRect(RectangleF rect)
		{
		}

		public void DrawImage(RectangleF rect, CGImage image)
		{
		}

		public void DrawPath(CGPathDrawingMode mode)
		{
		}

		public void FillRect(RectangleF rect)
		{
		}

		public void SaveState()
		{
		}

		public void RestoreState()
		{
		}

		public void SetLineWidth(float w)
		{
		}

		public IntPtr Handle
		{
			get { return IntPtr.Zero; }
		}

		public void Dispose()
		{
		}
	}

	public static class RectangleFExtensions
	{
		public static RectangleF Inset(this RectangleF rect, float dx, float dy)
		{
			// The rect is not standardized and may come out with a negative size: a 10-wide rect
			// inset by 6 gives width -2, where Core Graphics's CGRectInset returns the null
			// rectangle instead.
			return new RectangleF(rect.X + dx, rect.Y + dy, rect.Width - 2 * dx, rect.Height - 2 * dy);
		}
	}
}

namespace MonoMac.CoreAnimation
{
	using MonoMac.CoreGraphics;

	[Flags]
	public enum CAAutoresizingMask
	{
		MinXMargin = 1,
		WidthSizable = 2,
		MinYMargin = 8,
		HeightSizable = 16
	}

	public class CALayer : NSObject
	{
		readonly List<CALayer> _sublayers = new List<CALayer>();

		public CALayer()
		{
			Opacity = 1;
		}

		public virtual CALayer[] Sublayers
		{
			get { return _sublayers.ToArray(); }
		}

		public virtual void AddSublayer(CALayer layer)
		{
			_sublayers.Add(layer);
		}

		public virtual CAAutoresizingMask AutoresizinMask { get; set; }

		public virtual CGColor BackgroundColor { get; set; }

		public virtual CGColor BorderColor { get; set; }

		public virtual float BorderWidth { get; set; }

		public virtual RectangleF Bounds { get; set; }

		public virtual float CornerRadius { get; set; }

		public virtual RectangleF Frame { get; set; }

		public virtual float Opacity { get; set; }

		public virtual CGColor ShadowColor { get; set; }

		public virtual SizeF ShadowOffset { get; set; }

		public virtual float ShadowOpacity { get; set; }

		public virtual float ShadowRadius { get; set; }

		public virtual void RemoveAllAnimations()
		{
		}
	}

	public class CATransaction : NSObject
	{
		public static double AnimationDuration { get; set; }

		public static bool DisableActions { get; set; }

		public static void Begin()
		{
		}

		public static void Commit()
		{
		}
	}
}
