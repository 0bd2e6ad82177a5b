// Stand-in for MonoMac (Cocoa cannot run here): windows, window and view controllers, popovers and screens.
// Windows keep their state (visible, key, first responder, frame); nothing is shown.
using System;
using System.Collections.Generic;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	/// <summary>
	/// Windows keep a frame, a content view sized below a fixed title bar, visibility and a first
	/// responder, report moves, resizes and closing through the notification center, and lay their
	/// views out when shown or once per posted main-loop pass; controllers load their window or
	/// view from a nib on first read, and popovers put their content in a borderless panel.
	/// NSScreen always reports a fixed 1440 by 900 frame, whatever the display.
	/// </summary>
	public class NSScreen : NSObject
	{
		static readonly NSScreen _main = new NSScreen();

		public static NSScreen MainScreen
		{
			get { return _main; }
		}

		public virtual RectangleF Frame
		{
			get { return new RectangleF(0, 0, 1440, 900); }
		}
	}

	public class NSWindowDelegate : NSObject
	{
		public NSWindowDelegate()
		{
		}

		public virtual void WillClose(NSNotification notification)
		{
		}
	}

	public class NSWindow : NSResponder
	{
		const float TitleBarHeight = 22;
		NSView _contentView;
		RectangleF _frame;
		NSResponder _firstResponder;
		NSTextView _fieldEditor;
		bool _layoutScheduled;
		bool _inLayout;
		readonly Dictionary<NSWindowButton, NSButton> _buttons = new Dictionary<NSWindowButton, NSButton>();

		public NSWindow()
		{
			Init(new RectangleF(0, 0, 480, 360), NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable);
		}

		public NSWindow(IntPtr handle) : base(handle)
		{
			Init(new RectangleF(0, 0, 480, 360), NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable);
		}

		public NSWindow(NSCoder coder) : this(IntPtr.Zero)
		{
		}

		public NSWindow(RectangleF contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation)
		{
			Init(contentRect, aStyle);
		}

		void Init(RectangleF contentRect, NSWindowStyle style)
		{
			StyleMask = style;
			AlphaValue = 1;
			ReleasedWhenClosed = true;
			_frame = FrameRectFor(contentRect, style);
			ContentView = new NSView(new RectangleF(PointF.Empty, contentRect.Size));
		}

		internal NSWindowStyle StyleMask { get; set; }

		public virtual string Title { get; set; }

		public virtual float AlphaValue { get; set; }

		public virtual bool ReleasedWhenClosed { get; set; }

		public virtual bool IsVisible { get; set; }

		public NSWindowDelegate Delegate { get; set; }

		public virtual NSWindowController WindowController { get; internal set; }

		public event EventHandler WillClose;

		#region content and geometry

		public virtual NSView ContentView
		{
			get { return _contentView; }
			set
			{
				if (_contentView == value)
				{
					return;
				}
				if (_contentView != null)
				{
					_contentView.NextResponder = null;
					_contentView.MoveToWindow(null);
				}
				_contentView = value;
				if (value != null)
				{
					value.RemoveFromSuperview();
					value.Frame = ContentRectFor(new RectangleF(PointF.Empty, _frame.Size), StyleMask);
					value.NextResponder = this;
					value.MoveToWindow(this);
				}
			}
		}

		public virtual RectangleF Frame
		{
			get { return _frame; }
		}

		public static RectangleF ContentRectFor(RectangleF forFrameRect, NSWindowStyle styleMask)
		{
			var bar = (styleMask & NSWindowStyle.Titled) != 0 ? TitleBarHeight : 0;
			return new RectangleF(forFrameRect.X, forFrameRect.Y, forFrameRect.Width, Math.Max(0, forFrameRect.Height - bar));
		}

		internal static RectangleF FrameRectFor(RectangleF contentRect, NSWindowStyle styleMask)
		{
			var bar = (styleMask & NSWindowStyle.Titled) != 0 ? TitleBarHeight : 0;
			return new RectangleF(contentRect.X, contentRect.Y, contentRect.Width, contentRect.Height + bar);
		}

		public virtual void SetFrame(RectangleF frameRect, bool display)
		{
			// display is ignored, as nothing is drawn.
			var old = _frame;
			_frame = frameRect;
			if (old.Location != frameRect.Location)
			{
				NSNotificationCenter.DefaultCenter.PostNotificationName(Notifications.DidMove, this);
			}
			if (old.Size != frameRect.Size)
			{
				if (_contentView != null)
				{
					_contentView.Frame = ContentRectFor(new RectangleF(PointF.Empty, frameRect.Size), StyleMask);
				}
				NSNotificationCenter.DefaultCenter.PostNotificationName(Notifications.DidResize, this);
			}
		}

		public virtual void Center()
		{
			// Places the window exactly in the middle of the fixed screen frame; Cocoa puts it
			// somewhat above center vertically.
			var screen = NSScreen.MainScreen.Frame;
			SetFrame(new RectangleF(screen.X + (screen.Width - _frame.Width) / 2, screen.Y + (screen.Height - _frame.Height) / 2, _frame.Width, _frame.Height), true);
		}

		public virtual NSScreen Screen
		{
			get { return NSScreen.MainScreen; }
		}

		public virtual RectangleF ConvertRectToScreen(RectangleF aRect)
		{
			return new RectangleF(aRect.X + _frame.X, aRect.Y + _frame.Y, aRect.Width, aRect.Height);
		}

		#endregion

		#region ordering

		public virtual void MakeKeyAndOrderFront(NSObject sender)
		{
			OrderFront(sender);
			NSApplication.SharedApplication.KeyWindowChanged(this);
		}

		/// <summary>
		/// Showing a window lays its views out once, as the first display would.
		/// </summary>
		public virtual void OrderFront(NSObject sender)
		{
			IsVisible = true;
			NSApplication.SharedApplication.WindowShown(this);
			LayoutNow();
		}

		/// <summary>
		/// One layout pass of a visible window on the main loop, however often it is asked for.
		/// </summary>
		internal void ScheduleLayout()
		{
			if (_layoutScheduled || _inLayout || !IsVisible)
			{
				return;
			}
			_layoutScheduled = true;
			MainLoop.Post(LayoutNow);
		}

		void LayoutNow()
		{
			_layoutScheduled = false;
			if (_contentView == null || !IsVisible || _inLayout)
			{
				return;
			}
			_inLayout = true;
			try
			{
				_contentView.LayoutTree();
			}
			finally
			{
				_inLayout = false;
			}
		}

		public virtual void OrderOut(NSObject sender)
		{
			IsVisible = false;
			NSApplication.SharedApplication.WindowHidden(this);
		}

		[Export("performClose:")]
		public virtual void PerformClose(NSObject sender)
		{
			// Closes at once: no delegate is asked, where Cocoa's performClose: asks
			// windowShouldClose: and may refuse.
			Close();
		}

		/// <summary>
		/// Raises WillClose (event, delegate, notification), hides the window and ends a modal session on it.
		/// </summary>
		public virtual void Close()
		{
			var notification = NSNotification.FromName(Notifications.WillClose, this);
			var handler = WillClose;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
			if (Delegate != null)
			{
				Delegate.WillClose(notification);
			}
			NSNotificationCenter.DefaultCenter.PostNotification(notification);
			OrderOut(this);
			NSApplication.SharedApplication.WindowClosed(this);
		}

		public virtual NSButton StandardWindowButton(NSWindowButton b)
		{
			NSButton button;
			if (!_buttons.TryGetValue(b, out button))
			{
				button = new NSButton();
				if (b == NSWindowButton.CloseButton)
				{
					button.Target = this;
					button.Action = new Selector("performClose:");
				}
				_buttons[b] = button;
			}
			return button;
		}

		#endregion

		#region responders and editing

		public virtual NSResponder FirstResponder
		{
			get { return _firstResponder ?? this; }
		}

		internal NSText FieldEditor
		{
			get { return _fieldEditor ?? (_fieldEditor = new NSTextView()); }
		}

		public virtual bool MakeFirstResponder(NSResponder aResponder)
		{
			if (aResponder == _firstResponder)
			{
				return true;
			}
			if (_firstResponder != null && !_firstResponder.ResignFirstResponder())
			{
				return false;
			}
			EndEditing(_firstResponder);
			if (aResponder != null && aResponder != this && !aResponder.BecomeFirstResponder())
			{
				_firstResponder = null;
				return false;
			}
			_firstResponder = aResponder == this ? null : aResponder;
			return true;
		}

		/// <summary>
		/// Ends the editing of the object (or of the first responder when null), raising its end-of-editing event.
		/// </summary>
		public virtual void EndEditingFor(NSObject anObject)
		{
			EndEditing(anObject ?? _firstResponder);
		}

		static void EndEditing(NSObject anObject)
		{
			var field = anObject as NSTextField;
			if (field != null && field.IsEditing)
			{
				field.TextDidEndEditing(null);
			}
			var text = anObject as NSText;
			if (text != null)
			{
				text.EndEditing();
			}
		}

		#endregion

		public static class Notifications
		{
			internal const string DidMove = "NSWindowDidMoveNotification";
			internal const string DidResize = "NSWindowDidResizeNotification";
			internal const string WillMove = "NSWindowWillMoveNotification";
			internal const string WillStartLiveResize = "NSWindowWillStartLiveResizeNotification";
			internal const string WillClose = "NSWindowWillCloseNotification";

			static NSObject Observe(string name, EventHandler<NSNotificationEventArgs> handler)
			{
				return NSNotificationCenter.DefaultCenter.AddObserver(new NSString(name), n => handler(null, new NSNotificationEventArgs(n)), null);
			}

			public static NSObject ObserveDidMove(EventHandler<NSNotificationEventArgs> handler)
			{
				return Observe(DidMove, handler);
			}

			public static NSObject ObserveDidResize(EventHandler<NSNotificationEventArgs> handler)
			{
				return Observe(DidResize, handler);
			}

			public static NSObject ObserveWillMove(EventHandler<NSNotificationEventArgs> handler)
			{
				return Observe(WillMove, handler);
			}

			public static NSObject ObserveWillStartLiveResize(EventHandler<NSNotificationEventArgs> handler)
			{
				return Observe(WillStartLiveResize, handler);
			}
		}
	}

	public class NSPanel : NSWindow
	{
		public NSPanel()
		{
		}

		public NSPanel(RectangleF contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation) : base(contentRect, aStyle, bufferingType, deferCreation)
		{
		}
	}

	public class NSWindowController : NSResponder
	{
		NSWindow _window;
		bool _loadAsked;
		bool _nibLoaded;

		public NSWindowController()
		{
		}

		public NSWindowController(IntPtr handle) : base(handle)
		{
		}

		public NSWindowController(NSCoder coder) : base(coder)
		{
		}

		public NSWindowController(string windowNibName)
		{
			WindowNibName = windowNibName;
		}

		public NSWindowController(NSWindow window)
		{
			Window = window;
		}

		string WindowNibName { get; set; }

		/// <summary>
		/// The first read loads the window (LoadWindow) when none was set.
		/// </summary>
		public virtual NSWindow Window
		{
			get
			{
				if (_window == null && !_loadAsked)
				{
					_loadAsked = true;
					LoadWindow();
				}
				return _window;
			}
			set
			{
				_window = value;
				if (value != null)
				{
					value.WindowController = this;
				}
			}
		}

		/// <summary>
		/// Loads the nib named at construction from the main bundle, with this controller as File's Owner.
		/// </summary>
		public virtual void LoadWindow()
		{
			_loadAsked = true;
			if (WindowNibName == null || _nibLoaded)
			{
				return;
			}
			_nibLoaded = true;
			if (!NSBundle.LoadNib(WindowNibName, this))
			{
				throw new InvalidOperationException("Nib not found: " + WindowNibName);
			}
		}

		public virtual void ShowWindow(NSObject sender)
		{
			var window = Window;
			if (window != null)
			{
				window.MakeKeyAndOrderFront(sender);
			}
		}

		public virtual void Close()
		{
			if (_window != null)
			{
				_window.Close();
			}
		}
	}

	public class NSViewController : NSResponder
	{
		NSView _view;
		NSBundle _bundle;
		bool _loadAsked;

		public NSViewController()
		{
		}

		public NSViewController(IntPtr handle) : base(handle)
		{
		}

		public NSViewController(NSCoder coder) : base(coder)
		{
		}

		public NSViewController(string nibNameOrNull, NSBundle nibBundleOrNull)
		{
			NibName = nibNameOrNull;
			_bundle = nibBundleOrNull;
		}

		string NibName { get; set; }

		public virtual string Title { get; set; }

		/// <summary>
		/// The first read loads the view (LoadView) when none was set.
		/// </summary>
		public virtual NSView View
		{
			get
			{
				if (_view == null && !_loadAsked)
				{
					_loadAsked = true;
					LoadView();
				}
				return _view;
			}
			set { _view = value; }
		}

		/// <summary>
		/// Loads the nib named at construction, with this controller as File's Owner.
		/// </summary>
		public virtual void LoadView()
		{
			_loadAsked = true;
			if (NibName == null)
			{
				return;
			}
			var nib = (_bundle ?? NSBundle.MainBundle).FindNib(NibName);
			if (nib == null)
			{
				throw new InvalidOperationException("Nib not found: " + NibName);
			}
			NSArray topLevelObjects;
			nib.InstantiateNibWithOwner(this, out topLevelObjects);
		}
	}

	public class NSPopover : NSResponder
	{
		NSWindow _window;

		public NSPopover()
		{
			Animates = true;
		}

		public virtual bool Animates { get; set; }

		public virtual NSPopoverBehavior Behavior { get; set; }

		public virtual SizeF ContentSize { get; set; }

		public virtual NSViewController ContentViewController { get; set; }

		public virtual bool Shown { get; private set; }

		/// <summary>
		/// The content view goes into a window of its own (so it is in a window while shown).
		/// </summary>
		public virtual void Show(RectangleF relativePositioningRect, NSView positioningView, NSRectEdge preferredEdge)
		{
			// The positioning rect, view and edge are ignored, as are Behavior and Animates: the
			// panel sits at the screen origin, is not anchored to any view and is not closed by
			// clicks outside it.
			var view = ContentViewController != null ? ContentViewController.View : null;
			var size = ContentSize.IsEmpty && view != null ? view.Frame.Size : ContentSize;
			_window = new NSPanel(new RectangleF(PointF.Empty, size), NSWindowStyle.Borderless, NSBackingStore.Buffered, false);
			if (view != null)
			{
				_window.ContentView = view;
			}
			_window.OrderFront(this);
			Shown = true;
		}

		public virtual void Close()
		{
			if (!Shown)
			{
				return;
			}
			Shown = false;
			var view = ContentViewController != null ? ContentViewController.View : null;
			if (view != null && _window != null && _window.ContentView == view)
			{
				_window.ContentView = null;
			}
			if (_window != null)
			{
				_window.OrderOut(this);
			}
			_window = null;
		}
	}
}
