/*
 * Lays out a text field in one row between an optional left view and an optional right view,
 * centring each of them vertically in the panel. LayoutImpl is the single layout routine. It runs
 * when either side view is assigned, when the text changes or editing ends, when Frame is set and
 * on Layout, and it does nothing while the bounds are empty. The field's width is its measured
 * text width, capped by the space left after both side views and their spacings, then raised to
 * TextFieldMinWidth. Only Right gravity is laid out; any other Grarity value throws
 * NotSupportedException.
 */
using System;
using System.Drawing;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace App.JalvaVan.OSX
{
	[Register ("CAExpandableTextFieldPanel")]
	public class CAExpandableTextFieldPanel : NSView
	{
		public enum LayoutGrarity
		{
			Right = 0, Left, Center
		}

		public CAExpandableTextFieldPanel() 
		{
			this.Initialize();
		}
		public CAExpandableTextFieldPanel(IntPtr ptr) : base(ptr)
		{
			this.Initialize();
		}

		public NSTextField TextField { get; private set; }
		NSView _LeftView;
		public NSView LeftView
		{
			get
			{
				return _LeftView;
			}
			set
			{
				// The previous view is detached before the new one is added. Assigning null only
				// removes the old view, and the row is laid out again either way.
				if (_LeftView != null)
				{
					_LeftView.RemoveFromSuperview ();
				}

				_LeftView = value;

				if (_LeftView != null)
				{
					AddSubview (_LeftView);
				}

				LayoutImpl ();
			}
		}

		NSView _rightView;
		public NSView RightView
		{
			get
			{ 
				return _rightView;
			}
			set
			{
				// Follows the same replace-then-relayout rule as LeftView.
				if (_rightView != null)
				{
					_rightView.RemoveFromSuperview ();
				}
				_rightView = value;
				if (_rightView != null)
				{
					AddSubview (_rightView);
				}
				LayoutImpl ();
			}
		}
		/// <summary>
		/// Initialize sets this to true. While it is true, the text field stretches over all the
		/// space between the side views instead of hugging its text.
		/// </summary>
		public bool UseOptimizeMode { get; set; }
		public LayoutGrarity Grarity {get;set;}
		public float TextFieldMinWidth { get; set;}

		public float LeftViewSpacing { get; set;}
		public float RightViewSpacing { get; set;}
		void Initialize()
		{
			this.AutoresizesSubviews = false;

			this.TextField = new NSTextField ();
			this.TextField.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
			this.TextField.Changed += Lib.OSX.WeakSubscription.Weak.WeakHandler(this.HandleOnTextChanged);
			this.TextField.EditingEnded += Lib.OSX.WeakSubscription.Weak.WeakHandler( this.HandleEditingEnded);

			this.UseOptimizeMode = true;
			this.AddSubview (this.TextField);
		}

		void HandleEditingEnded (object sender, EventArgs e)
		{
			LayoutImpl ();
		}

		void HandleOnTextChanged (object sender, EventArgs e)
		{
			LayoutImpl ();
		}

		public override System.Drawing.RectangleF Frame {
			get { return base.Frame; }
			set { 
				// Every text field is shrunk to fit its text before layout, so the measurements
				// below start from the current content.
				base.Frame = value; 
				this.UpdateTextFieldsSize ();
				LayoutImpl(); }
		}

		public override void Layout ()
		{
			this.TextField.SizeToFit ();
			this.LayoutImpl ();
			base.Layout ();
		}

		void UpdateTextFieldsSize()
		{
			this.TextField.SizeToFit ();

			if (this.LeftView is NSTextField)
			{
				((NSTextField)this.LeftView).SizeToFit ();
			}
			if (this.RightView is NSTextField)
			{
				((NSTextField)this.RightView).SizeToFit ();
			}
		}

		void LayoutImpl ()
		{
			// The setters and handlers can run before the panel has a size, and laying out against
			// empty bounds would produce negative widths.
			if (this.Bounds.IsEmpty) {
				return;
			}

			var bounds = this.Bounds;
			var leftViewSize = this.SizeForLeftView (bounds);
			var rightViewSize = this.SizeForRightView (bounds);


			// The field gets the whole bounds before SizeToFit. Measure then takes the width from
			// the text and the height from the fitted field.
			this.TextField.Frame = bounds;
			this.TextField.SizeToFit ();
			var textFieldSize = Measure (this.TextField);

			// Example: bounds width 200, left view 20, right view 30, spacings 4 and 6 leave 140
			// points. Text 180 wide is capped to 140, and a minimum of 50 leaves it at 140.
			textFieldSize.Width = Math.Min (textFieldSize.Width, bounds.Width - leftViewSize.Width - rightViewSize.Width - LeftViewSpacing - RightViewSpacing);
			textFieldSize.Width = Math.Max (TextFieldMinWidth, textFieldSize.Width);
			switch (this.Grarity) {
			case LayoutGrarity.Right:
			{
				// Frames are built right to left from the right edge; in the example, rv.X = 170,
				// tf.X = 24 and lv.X = 0. The integer cast applies to the height difference before
				// halving, so a 25-high panel with a 22-high view gives (int)3 / 2 = 1.
				var rv = new RectangleF(bounds.Width - rightViewSize.Width, (int)(bounds.Height - rightViewSize.Height) / 2, rightViewSize.Width, rightViewSize.Height);
				var tf = new RectangleF(rv.Left - textFieldSize.Width - RightViewSpacing, (int)(bounds.Height - textFieldSize.Height)/2, textFieldSize.Width, textFieldSize.Height);
				var lv = new RectangleF(tf.Left - LeftViewSpacing - leftViewSize.Width, (int)(bounds.Height - leftViewSize.Height) / 2, leftViewSize.Width, leftViewSize.Height);

				if (this.RightView != null)
				{
					this.RightView.Frame = rv;
				}

				if (this.UseOptimizeMode)
				{
					var left = leftViewSize.Width + this.LeftViewSpacing;
					var top = tf.Y;
					var width = bounds.Width - leftViewSize.Width - this.LeftViewSpacing - this.RightViewSpacing - rightViewSize.Width;
					var height = tf.Height;

					// In this mode the field starts at leftViewSize.Width + LeftViewSpacing (24 in
					// the example) and is 140 wide, and the left view is placed just before it at
					// x = 0, whatever the text width is.
					var optimizeFrame = new RectangleF ((int)left, (int)top, (int)width, (int)height);
					lv.X = optimizeFrame.Left - this.LeftViewSpacing - leftViewSize.Width;
					// The frame is only assigned when it differs, because this path runs on every
					// text change.
					if (this.TextField.Frame != optimizeFrame) {
						this.TextField.Frame = optimizeFrame;
					}
				}
				else
				{
					this.TextField.Frame = tf;
				}
				
				if (this.LeftView != null)
				{
					this.LeftView.Frame = lv;
				}
				break;
			}

			default:
				throw new NotSupportedException ();
			}
		}

		/// <summary>
		/// A missing view counts as zero size. A text field is sized by its text and any other view
		/// by its current bounds. Subclasses may override this to report other sizes.
		/// </summary>
		protected virtual SizeF SizeForLeftView (RectangleF bounds)
		{
			if (this.LeftView == null) {
				return SizeF.Empty;
			}

			var layerSize = this.LeftView.Bounds.Size;
			var textField = this.LeftView as NSTextField;
			if (textField != null) {
				layerSize = Measure (textField);
			}
			return layerSize;
		}

		protected virtual SizeF SizeForRightView (RectangleF bounds)
		{
			if (this.RightView == null) {
				return SizeF.Empty;
			}

			var layerSize = this.RightView.Bounds.Size;
			var textField = this.RightView as NSTextField;
			if (textField != null) {
				layerSize = Measure (textField);
			}
			return layerSize;
		}

		/// <summary>
		/// The width comes from the attributed text's drawn size and the height from the field's
		/// current bounds, so the result depends on a prior SizeToFit.
		/// </summary>
		SizeF Measure (NSTextField textField)
		{
			var size = textField.AttributedStringValue.Size;
			size.Height = textField.Bounds.Height;
			return size;
		}
	}
}
