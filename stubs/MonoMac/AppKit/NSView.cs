// Stand-in for MonoMac (Cocoa cannot run here): responders, events and the view tree with frames,
// coordinate conversion, autoresizing and stored constraints. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSResponder : NSObject
	{
		public NSResponder()
		{
		}

		public NSResponder(IntPtr handle) : base(handle)
		{
		}

		public NSResponder(NSCoder coder) : base(coder)
		{
		}

		public virtual NSResponder NextResponder { get; set; }

		public virtual bool BecomeFirstResponder()
		{
			return true;
		}

		public virtual bool ResignFirstResponder()
		{
			return true;
		}

		public virtual void KeyDown(NSEvent theEvent)
		{
			if (NextResponder != null)
			{
				NextResponder.KeyDown(theEvent);
			}
		}

		/// <summary>
		/// This method and the other mouse and touch methods below are empty, so an unhandled event
		/// stops at this view. AppKit's NSResponder passes such events to the next responder, as
		/// KeyDown and ScrollWheel do in this stub.
		/// </summary>
		public virtual void MouseDown(NSEvent theEvent)
		{
		}

		public virtual void MouseUp(NSEvent theEvent)
		{
		}

		public virtual void MouseDragged(NSEvent theEvent)
		{
		}

		public virtual void MouseEntered(NSEvent theEvent)
		{
		}

		public virtual void MouseExited(NSEvent theEvent)
		{
		}

		public virtual void MouseMoved(NSEvent theEvent)
		{
		}

		public virtual void OtherMouseDown(NSEvent theEvent)
		{
		}

		public virtual void OtherMouseDragged(NSEvent theEvent)
		{
		}

		public virtual void OtherMouseUp(NSEvent theEvent)
		{
		}

		public virtual void RightMouseDown(NSEvent theEvent)
		{
		}

		public virtual void RightMouseDragged(NSEvent theEvent)
		{
		}

		public virtual void RightMouseUp(NSEvent theEvent)
		{
		}

		public virtual void ScrollWheel(NSEvent theEvent)
		{
			if (NextResponder != null)
			{
				NextResponder.ScrollWheel(theEvent);
			}
		}

		public virtual void TouchesBeganWithEvent(NSEvent theEvent)
		{
		}

		public virtual void TouchesCancelledWithEvent(NSEvent theEvent)
		{
		}

		public virtual void TouchesEndedWithEvent(NSEvent theEvent)
		{
		}

		public virtual void TouchesMovedWithEvent(NSEvent theEvent)
		{
		}
	}

	/// <summary>
	/// Events are made by whoever drives the program (a test, NSApplication.PostEvent); nothing reads a mouse here.
	/// </summary>
	public class NSEvent : NSObject
	{
		public NSEvent(NSEventType type, PointF locationInWindow)
		{
			Type = type;
			LocationInWindow = locationInWindow;
			ClickCount = 1;
		}

		public NSEvent(NSEventType type, PointF locationInWindow, int clickCount, ushort keyCode, string characters, float scrollingDeltaX, float scrollingDeltaY) : this(type, locationInWindow)
		{
			ClickCount = clickCount;
			KeyCode = keyCode;
			Characters = characters;
			ScrollingDeltaX = scrollingDeltaX;
			ScrollingDeltaY = scrollingDeltaY;
		}

		public virtual NSEventType Type { get; private set; }

		public virtual PointF LocationInWindow { get; private set; }

		public virtual int ClickCount { get; private set; }

		public virtual ushort KeyCode { get; private set; }

		public virtual string Characters { get; private set; }

		public virtual float ScrollingDeltaX { get; private set; }

		public virtual float ScrollingDeltaY { get; private set; }

		internal NSEventMask Mask
		{
			get { return (NSEventMask)(1UL << (int)Type); }
		}
	}

	public class NSView : NSResponder
	{
		readonly List<NSView> _subviews = new List<NSView>();
		readonly List<NSLayoutConstraint> _constraints = new List<NSLayoutConstraint>();
		readonly List<NSTrackingArea> _trackingAreas = new List<NSTrackingArea>();
		RectangleF _frame;
		PointF _boundsOrigin;
		bool _hidden;
		NSView _superview;
		NSWindow _window;
		CALayer _layer;
		bool _wantsLayer;

		public NSView()
		{
			AutoresizesSubviews = true;
			TranslatesAutoresizingMaskIntoConstraints = true;
			AlphaValue = 1f;
		}

		public NSView(IntPtr handle) : base(handle)
		{
			AutoresizesSubviews = true;
			TranslatesAutoresizingMaskIntoConstraints = true;
			AlphaValue = 1f;
		}

		public NSView(NSCoder coder) : this(IntPtr.Zero)
		{
		}

		public NSView(RectangleF frameRect) : this()
		{
			_frame = frameRect;
		}

		#region tree

		public virtual NSView Superview
		{
			get { return _superview; }
		}

		public virtual NSView[] Subviews
		{
			get { return _subviews.ToArray(); }
			set
			{
				foreach (var view in _subviews.ToArray())
				{
					view.RemoveFromSuperview();
				}
				if (value != null)
				{
					foreach (var view in value)
					{
						AddSubview(view);
					}
				}
			}
		}

		public virtual NSWindow Window
		{
			get { return _window; }
		}

		public virtual void AddSubview(NSView aView)
		{
			if (aView == null)
			{
				throw new ArgumentNullException("aView");
			}
			if (aView._superview != null)
			{
				aView._superview._subviews.Remove(aView);
			}
			_subviews.Add(aView);
			aView._superview = this;
			aView.NextResponder = this;
			aView.MoveToWindow(_window);
			if (_window != null)
			{
				_window.ScheduleLayout();
			}
		}

		public virtual void RemoveFromSuperview()
		{
			if (_superview == null)
			{
				return;
			}
			_superview._subviews.Remove(this);
			_superview = null;
			NextResponder = null;
			MoveToWindow(null);
		}

		internal void MoveToWindow(NSWindow window)
		{
			if (_window == window)
			{
				return;
			}
			_window = window;
			ViewDidMoveToWindow();
			foreach (var view in _subviews.ToArray())
			{
				view.MoveToWindow(window);
			}
		}

		public virtual void ViewDidMoveToWindow()
		{
		}

		public virtual NSScrollView EnclosingScrollView
		{
			get
			{
				for (var v = _superview; v != null; v = v._superview)
				{
					var scroll = v as NSScrollView;
					if (scroll != null)
					{
						return scroll;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Lays the subtree out (the display pass does it in AppKit): Layout on each view, top down.
		/// </summary>
		internal void LayoutTree()
		{
			Layout();
			foreach (var view in _subviews.ToArray())
			{
				view.LayoutTree();
			}
		}

		#endregion

		#region geometry

		public virtual RectangleF Frame
		{
			get { return _frame; }
			set
			{
				var oldSize = _frame.Size;
				_frame = value;
				if (oldSize != value.Size)
				{
					ResizeSubviews(oldSize);
				}
			}
		}

		public virtual RectangleF Bounds
		{
			get { return new RectangleF(_boundsOrigin, Frame.Size); }
			set
			{
				_boundsOrigin = value.Location;
				// Here a new bounds size also resizes the frame. In AppKit a new bounds size
				// scales the view's coordinate system and leaves the frame unchanged.
				if (value.Size != Frame.Size)
				{
					SetFrameSize(value.Size);
				}
			}
		}

		public virtual void SetFrameSize(SizeF newSize)
		{
			var frame = Frame;
			Frame = new RectangleF(frame.Location, newSize);
		}

		public virtual bool IsFlipped
		{
			get { return false; }
		}

		public virtual NSViewResizingMask AutoresizingMask { get; set; }

		public virtual bool AutoresizesSubviews { get; set; }

		public virtual bool TranslatesAutoresizingMaskIntoConstraints { get; set; }

		/// <summary>
		/// Springs and struts: each subview follows the change of this view's size by its mask.
		/// </summary>
		void ResizeSubviews(SizeF oldSize)
		{
			if (!AutoresizesSubviews)
			{
				return;
			}
			var newSize = _frame.Size;
			foreach (var view in _subviews.ToArray())
			{
				var mask = view.AutoresizingMask;
				if (mask == NSViewResizingMask.NotSizable)
				{
					continue;
				}
				var f = view.Frame;
				float x, w, y, h;
				Spread(f.X, f.Width, oldSize.Width, newSize.Width, (mask & NSViewResizingMask.MinXMargin) != 0, (mask & NSViewResizingMask.WidthSizable) != 0, (mask & NSViewResizingMask.MaxXMargin) != 0, out x, out w);
				Spread(f.Y, f.Height, oldSize.Height, newSize.Height, (mask & NSViewResizingMask.MinYMargin) != 0, (mask & NSViewResizingMask.HeightSizable) != 0, (mask & NSViewResizingMask.MaxYMargin) != 0, out y, out h);
				view.Frame = new RectangleF(x, y, Math.Max(0, w), Math.Max(0, h));
			}
		}

		static void Spread(float pos, float size, float oldTotal, float newTotal, bool minFlex, bool sizeFlex, bool maxFlex, out float newPos, out float newSize)
		{
			newPos = pos;
			newSize = size;
			var delta = newTotal - oldTotal;
			if (delta == 0 || !(minFlex || sizeFlex || maxFlex))
			{
				return;
			}
			var maxMargin = oldTotal - pos - size;
			var flexTotal = (minFlex ? pos : 0) + (sizeFlex ? size : 0) + (maxFlex ? maxMargin : 0);
			var count = (minFlex ? 1 : 0) + (sizeFlex ? 1 : 0) + (maxFlex ? 1 : 0);
			Func<float, float> share = part => flexTotal > 0 ? delta * part / flexTotal : delta / count;
			if (minFlex)
			{
				newPos = pos + share(pos);
			}
			if (sizeFlex)
			{
				newSize = size + share(size);
			}
		}

		/// <summary>
		/// A point in this view's coordinates to its superview's (or the window's for a root view).
		/// </summary>
		PointF ToSuperview(PointF p)
		{
			var b = Bounds;
			var f = Frame;
			var localX = p.X - b.X;
			var localUp = IsFlipped ? b.Height - (p.Y - b.Y) : p.Y - b.Y;
			var superFlipped = _superview != null && _superview.IsFlipped;
			return new PointF(f.X + localX, superFlipped ? f.Y + f.Height - localUp : f.Y + localUp);
		}

		PointF FromSuperview(PointF p)
		{
			var b = Bounds;
			var f = Frame;
			var superFlipped = _superview != null && _superview.IsFlipped;
			var localX = p.X - f.X;
			var localUp = superFlipped ? f.Y + f.Height - p.Y : p.Y - f.Y;
			return new PointF(b.X + localX, IsFlipped ? b.Y + b.Height - localUp : b.Y + localUp);
		}

		PointF ToWindow(PointF p)
		{
			for (var v = this; v != null; v = v._superview)
			{
				p = v.ToSuperview(p);
			}
			return p;
		}

		PointF FromWindow(PointF p)
		{
			var chain = new List<NSView>();
			for (var v = this; v != null; v = v._superview)
			{
				chain.Add(v);
			}
			for (var i = chain.Count - 1; i >= 0; i--)
			{
				p = chain[i].FromSuperview(p);
			}
			return p;
		}

		public virtual PointF ConvertPointFromView(PointF aPoint, NSView aView)
		{
			return FromWindow(aView == null ? aPoint : aView.ToWindow(aPoint));
		}

		public virtual PointF ConvertPointToView(PointF aPoint, NSView aView)
		{
			var inWindow = ToWindow(aPoint);
			return aView == null ? inWindow : aView.FromWindow(inWindow);
		}

		public virtual RectangleF ConvertRectToView(RectangleF aRect, NSView aView)
		{
			var a = ConvertPointToView(aRect.Location, aView);
			var b = ConvertPointToView(new PointF(aRect.Right, aRect.Bottom), aView);
			return RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
		}

		/// <summary>
		/// The deepest visible view under the point, given in the superview's coordinates.
		/// </summary>
		public virtual NSView HitTest(PointF aPoint)
		{
			if (Hidden || !Frame.Contains(aPoint))
			{
				return null;
			}
			var local = FromSuperview(aPoint);
			for (var i = _subviews.Count - 1; i >= 0; i--)
			{
				var hit = _subviews[i].HitTest(local);
				if (hit != null)
				{
					return hit;
				}
			}
			return this;
		}

		public virtual void ScrollPoint(PointF aPoint)
		{
			var scroll = EnclosingScrollView;
			if (scroll != null)
			{
				scroll.ScrolledTo = aPoint;
			}
		}

		#endregion

		#region state

		public virtual bool Hidden
		{
			get { return _hidden; }
			set
			{
				if (_hidden == value)
				{
					return;
				}
				_hidden = value;
				// Only this view gets ViewDidHide, and showing it again sends nothing. AppKit also
				// notifies descendants hidden through an ancestor and sends viewDidUnhide on
				// showing.
				if (value)
				{
					ViewDidHide();
				}
			}
		}

		public virtual void ViewDidHide()
		{
		}

		public virtual string Identifier { get; set; }

		public virtual NSView NextKeyView { get; set; }

		public virtual string ToolTip { get; set; }

		public virtual float AlphaValue { get; set; }

		public virtual bool AcceptsTouchEvents { get; set; }

		public virtual bool CanBecomeKeyView
		{
			get { return false; }
		}

		public virtual bool MouseDownCanMoveWindow
		{
			get { return false; }
		}

		public virtual NSFocusRingType FocusRingType { get; set; }

		#endregion

		#region layers and display (nothing is drawn)

		/// <summary>
		/// Asking for a layer makes one, as layer-backed views have one.
		/// </summary>
		public virtual bool WantsLayer
		{
			get { return _wantsLayer; }
			set
			{
				_wantsLayer = value;
				if (value && _layer == null)
				{
					_layer = new CALayer();
				}
			}
		}

		public virtual CALayer Layer
		{
			get { return _layer; }
			set { _layer = value; }
		}

		public virtual bool WantsUpdateLayer
		{
			get { return false; }
		}

		public virtual void UpdateLayer()
		{
		}

		public virtual bool NeedsDisplay { get; set; }

		public virtual void SetNeedsDisplayInRect(RectangleF invalidRect)
		{
			NeedsDisplay = true;
		}

		public virtual void DrawRect(RectangleF dirtyRect)
		{
		}

		public virtual NSBitmapImageRep BitmapImageRepForCachingDisplayInRect(RectangleF rect)
		{
			return new NSBitmapImageRep { Size = rect.Size };
		}

		/// <summary>
		/// Leaves the bitmap untouched, where AppKit draws the view into it.
		/// </summary>
		public virtual void CacheDisplay(RectangleF rect, NSBitmapImageRep bitmapImageRep)
		{
		}

		#endregion

		#region layout

		bool _needsLayout;

		/// <summary>
		/// Setting it asks the window for a layout pass on the main loop (as the display cycle does).
		/// </summary>
		public virtual bool NeedsLayout
		{
			get { return _needsLayout; }
			set
			{
				_needsLayout = value;
				if (value && _window != null)
				{
					_window.ScheduleLayout();
				}
			}
		}

		public virtual bool NeedsUpdateConstraints { get; set; }

		/// <summary>
		/// Only clears the flag, so stored constraints are never solved and no frame changes.
		/// AppKit's layout sets subview frames from the constraints.
		/// </summary>
		public virtual void Layout()
		{
			_needsLayout = false;
		}

		public virtual NSLayoutConstraint[] Constraints
		{
			get { return _constraints.ToArray(); }
		}

		public virtual void AddConstraint(NSLayoutConstraint constraint)
		{
			_constraints.Add(constraint);
		}

		public virtual void AddConstraints(params NSLayoutConstraint[] constraints)
		{
			_constraints.AddRange(constraints);
		}

		#endregion

		#region tracking

		public virtual void AddTrackingArea(NSTrackingArea trackingArea)
		{
			_trackingAreas.Add(trackingArea);
		}

		public virtual void RemoveTrackingArea(NSTrackingArea trackingArea)
		{
			_trackingAreas.Remove(trackingArea);
		}

		public virtual void UpdateTrackingAreas()
		{
		}

		#endregion
	}
}
