/*
 * Static helpers that build Auto Layout constraints, all with multiplier 1, for fixed width and
 * height, for centring one view on another and for padding a view inside a superview. They only
 * create constraints; callers must add them to a view. The array-returning helpers just group the
 * single-constraint ones.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	public static class ConstraintFactory
	{
		public static NSLayoutConstraint StaticWidth(NSView view, float w)
		{
			// With no second item and NoAttribute, the constant alone fixes the width; for
			// example, w = 120 gives width == 120.
			return NSLayoutConstraint.Create(view, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, w);
		}

		public static NSLayoutConstraint StaticHeight(NSView view, float h)
		{
			return NSLayoutConstraint.Create(view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, h);
		}

		public static NSLayoutConstraint CenterX(NSView view1, NSView view2)
		{
			return NSLayoutConstraint.Create(view1, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, view2, NSLayoutAttribute.CenterX, 1, 0);
		}

		public static NSLayoutConstraint CenterY(NSView view1, NSView view2)
		{
			return NSLayoutConstraint.Create(view1, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, view2, NSLayoutAttribute.CenterY, 1, 0);
		}

		public static NSLayoutConstraint[] Center(NSView view1, NSView view2)
		{
			return new[] {CenterX(view1, view2), CenterY(view1, view2)};
		}

		public static NSLayoutConstraint[] StaticSize(NSView view, float w, float h)
		{
			return new[] {StaticWidth(view, w), StaticHeight(view, h)};
		}

		/// <summary>
		/// Each edge of the view is tied to the same edge of the superview, in the order left,
		/// right, top, bottom.
		/// </summary>
		public static NSLayoutConstraint[] Padding(NSView view, NSView superView, float left, float right, float top, float bottom)
		{
			return new[]
			{
				PaddingLeft(view, superView, left),
				PaddingRight(view, superView, right),
				PaddingTop(view, superView, top),
				PaddingBottom(view, superView, bottom)
			};
		}

		public static NSLayoutConstraint[] Padding(NSView view, NSView superView, float padding)
		{
			return Padding(view, superView, padding, padding, padding, padding);
		}

		public static NSLayoutConstraint PaddingLeft(NSView view, NSView superView, float padding)
		{
			return NSLayoutConstraint.Create(
				view,
				NSLayoutAttribute.Left, 
				NSLayoutRelation.Equal, 
				superView, 
				NSLayoutAttribute.Left, 
				1, 
				padding);
		}

		public static NSLayoutConstraint PaddingRight(NSView view, NSView superView, float padding)
		{
			// The constant is negated because the relation is view.Right == superView.Right +
			// constant; padding 8 places the right edge 8 points inside.
			return NSLayoutConstraint.Create(
				view,
				NSLayoutAttribute.Right, 
				NSLayoutRelation.Equal, 
				superView, NSLayoutAttribute.Right, 
				1, 
				-padding);
		}

		public static NSLayoutConstraint PaddingTop(NSView view, NSView superView, float padding)
		{
			return NSLayoutConstraint.Create(
				view, NSLayoutAttribute.Top, 
				NSLayoutRelation.Equal, 
				superView, 
				NSLayoutAttribute.Top, 
				1, 
				padding);
		}

		public static NSLayoutConstraint PaddingBottom(NSView view, NSView superView, float padding)
		{
			// Negated like the right edge, so a positive padding lifts the bottom edge inside the
			// superview.
			return NSLayoutConstraint.Create(
				view, 
				NSLayoutAttribute.Bottom, 
				NSLayoutRelation.Equal, 
				superView, NSLayoutAttribute.Bottom, 
				1, 
				-padding);
		}
	}
}
