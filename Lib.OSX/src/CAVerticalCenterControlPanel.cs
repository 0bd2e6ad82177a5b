/*
 * Hosts a single control inside a padded panel, placing it at the left padding and centring it
 * vertically; a text field is stretched to the full inner width. If no control has been assigned,
 * the panel adopts its first subview. Text changes and editing ends re-run the layout. A click on
 * the panel moves focus to an editable or selectable text field.
 */
using System;
using System.Drawing;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Lib.OSX
{
	[Register ("CAVerticalCenterControlPanel")]
	public class CAVerticalCenterControlPanel:CABackgroundColorView
	{
		public CAVerticalCenterControlPanel() 
		{
			this.Initialize();
		}
		public CAVerticalCenterControlPanel( RectangleF frame) : base(frame)
		{
			this.Initialize();
		}
		public CAVerticalCenterControlPanel(IntPtr ptr):base(ptr)
		{
			this.Initialize();
		}

		NSControl _control;
		public NSControl Control
		{
			get { 
				return _control;
			}
			set 
			{ 
				// The old control is unhooked and removed before the new one is attached.
				// Assigning the same control removes it and adds it back.
				this.Dettach (); 
				this.Attach (value);
			}
		}

		EventHandler _changedHandler;
		void Initialize()
		{
			this.AutoresizesSubviews = false;
			// The wrapped handler is stored so Dettach can unsubscribe the same delegate instance
			// that Attach subscribed.
			this._changedHandler = Lib.OSX.WeakSubscription.Weak.WeakHandler(this.HandleTextChanged);
			if (this.Subviews.Length > 0) {
				var control = this.Subviews[0] as NSControl;
				if(control!=null)
				{
					this.Control = control;
				}
			}
		}

		void Dettach ()
		{
			if (this._control == null) {
				return;
			}

			var textbox = this._control as NSTextField;
			if (textbox != null) {
				textbox.Changed -= this._changedHandler;
				textbox.EditingEnded -= this._changedHandler;
			}

			this._control.RemoveFromSuperview ();
		}

		void Attach (NSControl control)
		{
			this._control = control;

			if (this._control == null) {
				return;
			}

			var textbox = this._control as NSTextField;
			if (textbox != null) {
				textbox.Changed += this._changedHandler;
				textbox.EditingEnded += this._changedHandler;
			}

			this._control.RemoveFromSuperview();
			this._control.TranslatesAutoresizingMaskIntoConstraints = false;
			this.AddSubview (this._control);
			this.LayoutCore ();
		}

		void HandleTextChanged (object sender, EventArgs e)
		{
			this.LayoutCore ();
		}

		public override void Layout ()
		{
			base.Layout ();
			this.LayoutCore ();
		}

		public override System.Drawing.RectangleF Frame {
			get { return base.Frame; }
			set { 
				base.Frame = value; 
				this.LayoutCore(); }
		}

		public override void MouseDown (NSEvent theEvent)
		{
			var textField = this.Control as NSTextField;
			if (textField != null) {
				if (textField.Editable || textField.Selectable) {

					if (this.Window != null) {
						this.Window.MakeFirstResponder (textField);
						return;
					}
				}
			}

			base.MouseDown (theEvent);
		}

		public override void ViewDidMoveToWindow ()
		{
			base.ViewDidMoveToWindow ();
			if (this.Window != null) {
				this.LayoutCore ();		
			}
		}

		void LayoutCore ()
		{
			var bounds = this.Bounds;
			var controlBounds = bounds;
			controlBounds.Inflate (new SizeF (-this.Padding, -this.Padding));

			// Adopts the first subview lazily, in case it was added after construction.
			if (this.Control == null && this.Subviews!=null) {
				this.Control = this.Subviews.Length > 0 ? this.Subviews[0] as NSControl : null;
			}

			if (this.Control == null) {
				return;
			}

			var cellSize = this.Control.Cell.CellSizeForBounds (controlBounds);
			if (this.Control is NSTextField) {
				cellSize.Width = bounds.Width - this.Padding * 2;
			}

			// A cell height of 0, or one that does not fit, fills the inner height instead.
			// Example: bounds height 30 with padding 4 and a 17-high cell gives Y = 6; a 25-high
			// cell is cut to 22 with Y = 4.
			if (cellSize.Height == 0 || cellSize.Height >= bounds.Height - this.Padding * 2) {
				cellSize.Height = bounds.Height - this.Padding * 2;
			}

			var newRect = new RectangleF () {
				X = this.Padding,
				Y = (int)((bounds.Height - cellSize.Height)/2),
				Width = (int)cellSize.Width,
				Height = (int)cellSize.Height
			};

			// The frame is only assigned when it changed, because this runs on every keystroke.
			if (this.Control.Frame != newRect) {
				this.Control.Frame = newRect;
			}
		}

		/// <summary>
		/// Exposed to Objective-C as getPadding and setPadding:.
		/// </summary>
		public float Padding {
			[Export("getPadding")]
			get;
			[Export("setPadding:")]
			set;
		}
	}
}
