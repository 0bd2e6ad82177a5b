using System;
using System.Drawing;
using System.Linq;
using Lib.OSX;
using App.Dashboard.Common;
using AF.Common;
using DORNEVAN.Dashboard;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.WebKit;


//Displays one Application App in the Screen
namespace App.Dashboard.OSX
{
	/// <summary>
	/// One draggable app icon. Hovering shows its editions in a popup, clicking opens the app, and
	/// dragging moves the icon along the confinement ellipse.
	/// </summary>
	public class AppView : NSView
	{
		private ApplicationInfo _appInfo;
		private AF.Common.Edition[] _editions;

		public AppView (RectangleF rect) : base(rect)
		{

		}

		public AppView (RectangleF rect, ApplicationInfo app): this(rect)
		{
			_editions = app.Editions;
			_appInfo = app;
			// The area covers Bounds as they are at construction. Drags keep the size and change
			// only the frame, so it stays valid. ActiveAlways makes hover work even while the
			// window is inactive.
			NSTrackingArea trackingarea = new NSTrackingArea (Bounds, NSTrackingAreaOptions.ActiveAlways |
			                                                          NSTrackingAreaOptions.MouseEnteredAndExited |
			                                                          NSTrackingAreaOptions.MouseMoved, 
				this, null);
			AddTrackingArea (trackingarea);
			}

		public MainWindowController Controller { get; set; }

		private void ShowPopupIfNeed ()
		{
			// We need to show popup window in event handling loop to avoid problems with dragging. So invoke it with
			// InvokeOnMainThread
			InvokeOnMainThread (() => 
				{
					if (!PopoverController.Instance.CheckShown (this))
					{
						if (_editions != null)
						{
							PopupView popup = new PopupView (_editions);
							PopoverController.Instance.Show (this, popup);
						}
					}
				});
		}

		private void HidePopupIfNeed ()
		{
			PopoverController.Instance.Dismiss ();
		}

		// Draws the icon of the first edition
		public override void DrawRect (RectangleF dirtyRect)
		{
			// Only the first edition's icon is drawn, stretched to Bounds.
			if ( this._editions != null && this._editions.Length > 0) {
				var image = this._editions[0].Icon as OSXImage;
				if (image.Image != null) {
					image.Image.DrawInRect(Bounds, new RectangleF(new PointF(0,0), new SizeF(0,0)), NSCompositingOperation.SourceOver, 1);
				}
			}
		}

		public override void MouseEntered (NSEvent theEvent)
		{
			ShowPopupIfNeed ();
		}

		public override void MouseExited (NSEvent theEvent)
		{
		
		}

		/// <summary>
		/// Mouse events are pulled in a local loop until mouse-up, so no separate drag or up
		/// handlers fire for this gesture. A single drag event that yields a point counts as a
		/// move, which suppresses the click.
		/// </summary>
		public override void MouseDown (NSEvent theEvent)
		{
			HidePopupIfNeed ();
			var didMove = false;
			var maskForNextEvent = NSEventMask.LeftMouseDown | NSEventMask.LeftMouseUp | NSEventMask.LeftMouseDragged;
			var initalFrame = Frame;
			while ((theEvent = NSApplication.SharedApplication.NextEvent (maskForNextEvent, NSDate.DistantFuture, NSRunLoop.NSRunLoopEventTracking, true)) != null
				&& theEvent.Type != NSEventType.LeftMouseUp) {
				// Each pass drains the objects that CalculatePoint creates for that event.
				using (new NSAutoreleasePool ()) {
					var pointInSuperview = Superview.ConvertPointFromView (theEvent.LocationInWindow, null);

					var drawPoint = CalculatePoint (pointInSuperview);
					if (drawPoint != PointF.Empty) {
						// The view is centred on the computed point. A 100x100 view placed at
						// (300,200) gets origin (250,150).
						var translatedPoint = new PointF (drawPoint.X - (this.Bounds.Width / 2), drawPoint.Y - (this.Bounds.Height / 2));
						this.Frame = new RectangleF (translatedPoint, this.Bounds.Size);
						didMove = true;
					}
				}
			}

			// If we have moved then the user is relocating the icons. Do not activate
			if (!didMove) {
				HidePopupIfNeed ();
				if (Controller != null) {
					Controller.AppClicked (_appInfo);
				}
			}
			else {
				// The origin is saved in the form Start reads back.
				Controller.SetIconLocation (_appInfo, this.Frame.Location);
			}		
		}


		/// <summary>
		/// Calculates the intersection of a line with the host view.
		/// </summary>
		/// <returns>The point of intersection of the line with our frame.</returns>
		/// <param name="checkPoint">Startpoint of the line (Draw center).</param>
		private PointF CalculatePoint (PointF checkPoint)
		{
			// Points inside the confinement frame are pushed out to its left or right edge, and Y
			// is clamped to its height. A horizontal segment toward the centre line is then
			// intersected with the flattened ellipse, which snaps the icon centre onto the outline
			// at that height. A point exactly on the centre line gives a zero-length segment and
			// returns Empty, so the icon does not move.
			var confinementFrame = ((CenterView)this.Superview).newImageFrame;
			var origin = new PointF (confinementFrame.Location.X + (confinementFrame.Size.Width / 2), 
				          confinementFrame.Location.Y + (confinementFrame.Size.Height / 2));

			// If left hand side is not in legal bounds, stop the icon at the left edge of the ellipse
			if (checkPoint.X > confinementFrame.Location.X && checkPoint.X < origin.X 
				&& checkPoint.Y > confinementFrame.Location.Y && checkPoint.Y < confinementFrame.Location.Y + confinementFrame.Size.Height) {
				checkPoint.X = confinementFrame.Location.X;
			} 
			// If right hand side is not in legal bounds, stop the icon at the right edge of the ellipse.
			else if(checkPoint.X > origin.X && checkPoint.X < origin.X + (confinementFrame.Size.Width / 2) 
				&& checkPoint.Y > confinementFrame.Location.Y && checkPoint.Y < confinementFrame.Location.Y + confinementFrame.Size.Height) {
				checkPoint.X = origin.X + confinementFrame.Size.Width / 2;
			}


			// Stop icon from travelling above the ellipse.
			if (checkPoint.Y < confinementFrame.Location.Y) {
				checkPoint.Y = confinementFrame.Location.Y;
			}

			// Stop icon from travelling below the ellipse.
			if (checkPoint.Y > confinementFrame.Location.Y + confinementFrame.Size.Height) {
				checkPoint.Y = confinementFrame.Location.Y + confinementFrame.Size.Height;
			}

			// Target a spot based horizontally on the container views centre
			var target = new PointF (origin.X, checkPoint.Y);
			// Intersect a "ray" from the checkpoint at the target. If this passes through
			// an ellipse boundary, find the intersection.
			var ray = new NSBezierPath ();
			ray.MoveTo (checkPoint);
			ray.LineTo (target);
			ray.ClosePath ();

			// Flatten the curve into a set of line-segments
			NSBezierPath ellipsePath = NSBezierPath.FromRoundedRect (confinementFrame, confinementFrame.Width / 2, confinementFrame.Height / 2);
			// Corner radii of half the width and height turn the rounded rect into the inscribed
			// ellipse. Flattening turns it into straight segments.
			var flattenedPath = ellipsePath.BezierPathByFlatteningPath ();
			var elements = flattenedPath.ElementCount;
			PointF first = PointF.Empty;
			PointF last = PointF.Empty;

			// The first element only seeds first, so first equals last and the zero-length segment
			// is rejected as parallel. The first crossing found in path order wins.
			for (var i = 0; i < elements; ++i) {
				PointF[] points;
				flattenedPath.ElementAt (i, out points);

				var loopPath = new NSBezierPath ();
				last = points [0];
				if (first.IsEmpty) {
					first = last;
				}			
				loopPath.MoveTo (first);
				loopPath.LineTo (last);
				loopPath.ClosePath ();

				RectangleF loopPathBounds = loopPath.Bounds;

				// Translate flatten line-segment into a line
				PointF intersection = this.IntersectionOfLineFrom (checkPoint, target, first, last);

				if (intersection != Point.Empty) {
					return intersection;
				}
				first = last;
			}

			// Fallback, return empty to notify during the event loop.
			return PointF.Empty;
		}

		/// <summary>
		/// This function races along two lines using the ratios between them to determine
		/// if an intersection has occured (and if it has where it has happened.
		/// If the two lines are parallel, we return early - there is no intersection
		/// (given the small chance both lines are actually the same).
		/// </summary>
		/// <returns>The point of intersection.</returns>
		/// <param name="p1">Point 1 (line 1).</param>
		/// <param name="p2">Point 2 (line 1).</param>
		/// <param name="p3">Point 3 (line 2).</param>
		/// <param name="p4">Point 4 (line 2).</param>
		PointF IntersectionOfLineFrom (PointF p1, PointF p2, PointF p3, PointF p4)
		{
			// d1 is the cross product of the two direction vectors, and zero means the lines are
			// parallel. For p1=(0,0), p2=(10,0), p3=(5,-5) and p4=(5,5), d1 is 100 and ua and ub
			// are both 0.5, giving (5,0).
			var d1 = (p2.X - p1.X) * (p4.Y - p3.Y) - (p2.Y - p1.Y) * (p4.X - p3.X);

			// Check for parallel lines
			if (d1 == 0) {
				return Point.Empty;
			}

			// we have a line intersection, determine the intersection
			var ua = ((p3.X - p1.X) * (p4.Y - p3.Y) - (p3.Y - p1.Y) * (p4.X - p3.X)) / d1;
			// ua and ub are positions along each segment. Only values within 0 to 1 lie on both
			// segments. Near-parallel lines give large values, which the bounds checks reject.
			var ub = ((p3.X - p1.X) * (p2.Y - p1.Y) - (p3.Y - p1.Y) * (p2.X - p1.X)) / d1;

			// Check if it is not within the line bounds
			if (ua < 0 || ua > 1) {
				return Point.Empty;
			}

			// Check if it is not within the line bounds
			if (ub < 0 || ub > 1) {
				return Point.Empty;
			}

			// Compute intersection point.
			var intersectionPoint = PointF.Empty;
			intersectionPoint.X = p1.X + ua * (p2.X - p1.X);
			intersectionPoint.Y = p1.Y + ua * (p2.Y - p1.Y);

			return intersectionPoint;
		}
	}
}
