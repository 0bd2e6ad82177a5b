/*
 * A layer-backed NSButton subclass whose background, border, border width and corner radius are
 * written straight onto its CALayer. The title is redrawn as a centred attributed string in the
 * chosen title colour. UpdateLayer and the Selected setter both set the layer to half opacity when
 * the button is selected; UpdateLayer also does so while the cell is highlighted or the button is
 * disabled. Each mouse override runs the base handler first and then raises the matching event. A
 * tracking area covering the bounds is rebuilt on every UpdateTrackingAreas call, so that entered
 * and exited events keep arriving after a resize.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using System.Drawing;
using Lib.OSX;

namespace Lib.OSX.AppCore
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name, so nibs and storyboards
	/// can create it.
	/// </summary>
	[Register("BBButton")]
	public class BBButton : NSButton
	{
		/// <summary>
		/// Shared centred style that both the TitleColor and Title setters put into each attributed
		/// title they build.
		/// </summary>
		private NSMutableParagraphStyle _paragraphStyle;
		/// <summary>
		/// Colours are cached here because the layer holds only their CGColor form, and the getters
		/// must return an NSColor.
		/// </summary>
		private NSColor _backgroundColor;
		private NSColor _titleColor;
		private NSColor _borderColor;
		/// <summary>
		/// Kept so the next UpdateTrackingAreas call can remove this exact area before adding its
		/// replacement.
		/// </summary>
		private NSTrackingArea _trackingArea;
		private bool _selected;

		public BBButton() : base()
		{
			Intialize ();
			// Buttons built in code get their layer here; buttons loaded from a nib get it in
			// AwakeFromNib.
			WantsLayer = true;
		}

		public BBButton (IntPtr handle) : base (handle)
		{
			Intialize ();
		}

		public BBButton (NSCoder coder) : base (coder)
		{
			Intialize ();
		}

		/// <summary>
		/// Only stores the default colours and paragraph style. Nothing reaches the layer or the
		/// title until the matching setter runs.
		/// </summary>
		void Intialize(){
			_backgroundColor = NSColor.Clear;
			_borderColor = NSColor.Black;
			_titleColor = NSColor.Black;
			_paragraphStyle = new NSMutableParagraphStyle ();
			_paragraphStyle.Alignment = NSTextAlignment.Center;
		}

		public override void AwakeFromNib(){
			base.AwakeFromNib ();
			WantsLayer = true;
			// Turning off the native bezel leaves the layer's background and border as the only
			// visible frame.
			Bordered = false;
		}

		/// <summary>
		/// Returning true makes AppKit call UpdateLayer instead of DrawRect whenever the view needs
		/// display.
		/// </summary>
		public override bool WantsUpdateLayer {
			get {
				return true;
			}
		}

		public override void UpdateLayer ()
		{
			// Any one condition is enough to dim the button. For example, a disabled but
			// unselected button still drops to 0.5.
			if (Cell.Highlighted || Selected || !Enabled) {
				this.Layer.Opacity = 0.5f;
			} else {
				this.Layer.Opacity = 1.0f;			
			}
		}

		[Export("BackgroundColor")]
		public virtual NSColor BackgroundColor {
			get { 
				return _backgroundColor;
			}
			set {
				_backgroundColor = value;
				// Layer must already exist, which means WantsLayer has been set, before this
				// setter runs.
				this.Layer.BackgroundColor = _backgroundColor.CGColor;
			}
		}

		[Export("TitleColor")]
		public virtual NSColor TitleColor {
			get {
				return _titleColor;
			}
			set {
				_titleColor = value;
				// Rebuilds the whole attributed title from the current Title and Font with the new
				// colour. All other positional attributes are left null, zero or default.
				AttributedTitle = new NSAttributedString (Title, Font, value, null, null, null, null, NSUnderlineStyle.None, NSUnderlineStyle.None, _paragraphStyle, 0.0f, null, null, false, null, NSLigatureType.Default, 0.0f, 0.0f, 0.0f, 0.0f, null, null, 0, null, null, false, NSTextLayoutOrientation.Horizontal, null, NSSpellingState.None);
			}
		}

		[Export ("Title")]
		public override string Title{
			set{
				// The base title has to change first, because the attributed string below reads
				// Title; otherwise the old text would be redrawn in colour.
				base.Title = value;
				AttributedTitle = new NSAttributedString (Title, Font, TitleColor, null, null, null, null, NSUnderlineStyle.None, NSUnderlineStyle.None, _paragraphStyle, 0.0f, null, null, false, null, NSLigatureType.Default, 0.0f, 0.0f, 0.0f, 0.0f, null, null, 0, null, null, false, NSTextLayoutOrientation.Horizontal, null, NSSpellingState.None);
			}
			get{ return base.Title; }
		}

		[Export("BorderColor")]
		public virtual NSColor BorderColor {
			get {
				return _borderColor;
			}
			set {
				_borderColor = value;
				this.Layer.BorderColor = _borderColor.CGColor;
			}
		}

		[Export("BorderWidth")]
		public virtual float BorderWidth {
			get {
				// The layer stores a CGFloat, so the value is narrowed to float here.
				return (float)this.Layer.BorderWidth;
			}
			set {
				this.Layer.BorderWidth = value;
			}
		}

		[Export("CornerRadius")]
		public virtual float CornerRadius{
			get {
				return (float)this.Layer.CornerRadius;
			}
			set {
				this.Layer.CornerRadius = value;
			}
		}

		/// <summary>
		/// Raised on mouse down rather than mouse up, and only while the button is enabled.
		/// </summary>
		public event EventHandler <NSEvent> Clicked;
		public event EventHandler <NSEvent> OnMouseDown;
		public event EventHandler <NSEvent> OnMouseUp;
		public event EventHandler <NSEvent> OnMouseDragged;
		public event EventHandler <NSEvent> OnMouseEntered;
		public event EventHandler <NSEvent> OnMouseMoved;
		public event EventHandler <NSEvent> OnMouseExited;
		public event EventHandler <NSEvent> OnOtherMouseDown;
		public event EventHandler <NSEvent> OnOtherMouseDragged;
		public event EventHandler <NSEvent> OnOtherMouseUp;
		public event EventHandler <NSEvent> OnRightMouseDown;
		public event EventHandler <NSEvent> OnRightMouseDragged;
		public event EventHandler <NSEvent> OnRightMouseUp;

		public override void MouseDown (NSEvent theEvent)
		{
			base.MouseDown (theEvent);
			// A disabled button still lets the base class see the event, but it raises neither
			// OnMouseDown nor Clicked.
			if (!this.Enabled) {
				return;
			}
			if (OnMouseDown != null) {
				OnMouseDown (this, theEvent);
			}
			if (Clicked != null) {
				Clicked (this, theEvent);
			}

		}

		public override void MouseUp (NSEvent theEvent)
		{
			base.MouseUp (theEvent);
			if (OnMouseUp != null) {
				OnMouseUp (this, theEvent);
			}
		}

		public override void MouseDragged (NSEvent theEvent)
		{
			base.MouseDragged (theEvent);
			if (OnMouseDragged != null) {
				OnMouseDragged (this, theEvent);
			}
		}

		public override void MouseEntered (NSEvent theEvent)
		{
			base.MouseEntered (theEvent);
			if (OnMouseEntered != null) {
				OnMouseEntered (this, theEvent);
			}
		}

		public override void MouseMoved (NSEvent theEvent)
		{
			base.MouseMoved (theEvent);
			if (OnMouseMoved != null) {
				OnMouseMoved (this, theEvent);
			}
		}

		public override void MouseExited (NSEvent theEvent)
		{
			base.MouseExited (theEvent);
			if (OnMouseExited != null) {
				OnMouseExited (this, theEvent);
			}
		}

		public override void OtherMouseDown (NSEvent theEvent)
		{
			base.OtherMouseDown (theEvent);
			if (OnOtherMouseDown != null) {
				OnOtherMouseDown (this, theEvent);
			}
		}

		public override void OtherMouseDragged (NSEvent theEvent)
		{
			base.OtherMouseDragged (theEvent);
			if (OnOtherMouseDragged != null) {
				OnOtherMouseDragged (this, theEvent);
			}
		}

		public override void OtherMouseUp (NSEvent theEvent)
		{
			base.OtherMouseUp (theEvent);
			if (OnOtherMouseUp != null) {
				OnOtherMouseUp (this, theEvent);
			}
		}

		public override void RightMouseDown (NSEvent theEvent)
		{
			base.RightMouseDown (theEvent);
			if (OnRightMouseDown != null) {
				OnRightMouseDown (this, theEvent);
			}
		}

		public override void RightMouseDragged (NSEvent theEvent)
		{
			base.RightMouseDragged (theEvent);
			if (OnRightMouseDragged != null) {
				OnRightMouseDragged (this, theEvent);
			}
		}

		public override void RightMouseUp (NSEvent theEvent)
		{
			base.RightMouseUp (theEvent);
			if (OnRightMouseUp != null) {
				OnRightMouseUp (this, theEvent);
			}
		}

		public override void UpdateTrackingAreas ()
		{
			// Without this removal, each resize would add one more area and repeat entered and
			// exited events.
			if (_trackingArea != null) {
				RemoveTrackingArea (_trackingArea);
			}
			// Only entered and exited events are requested, and only while the window is key. This
			// area does not deliver mouse-moved events.
			NSTrackingAreaOptions type = NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInKeyWindow;
			RectangleF bounds = this.Bounds;
			_trackingArea = new NSTrackingArea (bounds, type, this, null);
			AddTrackingArea (_trackingArea);
		}

		public bool Selected{
			get{ return _selected; }
			// Applies the opacity at once. UpdateLayer also checks Selected, so a later redraw
			// keeps the same dimming.
			set{ _selected = value;
				this.Layer.Opacity = _selected ? 0.5f : 1.0f; }
		}
	} 
}
