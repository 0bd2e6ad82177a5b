/*
 * Base controller for a project-editing screen loaded from a nib. The screen has a paged content
 * table, an optional summary table on the right, and two bottom panels that each host swappable
 * child views. Button actions wired in the nib forward to protected virtual methods, so subclasses
 * decide what next and previous mean; by default only the content pair does anything, stepping the
 * page control's Index by one. Subclasses set arrow state through the Update...NavigateButtons
 * helpers, which swap enabled and grey images. The right margin captured in AwakeFromNib is the
 * value ShowSummaryRightTable restores when the summary table is shown again.
 */
using System;
using App.JalvaVan.Common;
using System.Linq;
using System.Collections.Generic;

using Lib.OSX;
using Lib.OSX.AppCore;

using MonoMac.AppKit;
using MonoMac.Foundation;


namespace App.JalvaVan.OSX
{
	[Register ("CommonModifyProjectviewController")]
	public class CommonModifyProjectviewController : CANibViewController
	{
		#region Constructors

		/// <summary>
		/// Loads the nib for CommonModifyProjectview; the View property below casts to that same
		/// type, so the two must stay in step.
		/// </summary>
		public CommonModifyProjectviewController () : 
			base (typeof (CommonModifyProjectview), null)
		{
		}
		#endregion

		#region Views
		[Outlet]
		NSLayoutConstraint ConstraintRightMarginHostChildView { get; set; }

		[Outlet]
		protected HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		protected CAPageControl PageControlContent { get; set; }

		// Table view content
		[Outlet]
		protected NSTableView TableViewContent { get; set; }

		// Table view summary
		[Outlet]
		protected NSTableView TableViewSummary { get; set; }

		[Outlet]
		protected NSView ViewContainerBottomLeftPanel { get; set; }
		
		[Outlet]
		protected NSView ViewContainerBottomRightPanel { get; set; }

		[Outlet]
		NSView ViewHostContentLeftBottom { get; set; }

		[Outlet]
		NSView ViewHostContentRightBottom { get; set; }

		[Outlet]
		protected CACocoaButton ButtonBottomLeftNext { get; set; }

		[Outlet]
		protected CACocoaButton ButtonBottomLeftPrevious { get; set; }

		[Outlet]
		protected CACocoaButton ButtonBottomRightNext { get; set; }
		
		[Outlet]
		protected CACocoaButton ButtonBottomRightPrevious { get; set; }
		
		[Outlet]
		protected CACocoaButton ButtonContentNextPage { get; set; }
		
		[Outlet]
		protected CACocoaButton ButtonContentPreviousPage { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (ViewHostContentLeftBottom != null) {
				ViewHostContentLeftBottom.Dispose ();
				ViewHostContentLeftBottom = null;
			}

			if (ViewHostContentRightBottom != null) {
				ViewHostContentRightBottom.Dispose ();
				ViewHostContentRightBottom = null;
			}
			if (ConstraintRightMarginHostChildView != null) {
				ConstraintRightMarginHostChildView.Dispose ();
				ConstraintRightMarginHostChildView = null;
			}
		}

		#endregion

		#region Properties

		// Cast from View. Similar to UIViewController.View
		public new CommonModifyProjectview View {
			get { return (CommonModifyProjectview)base.View; }
		}

		/// <summary>
		/// Right margin from the nib, kept so the summary table can be shown again after
		/// ShowSummaryRightTable(false) has overwritten the constraint constant.
		/// </summary>
		float _showRightTableConstant;

		#endregion

		#region Initialization

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Subclasses call ShowSummaryRightTable(false) after this base call, so the nib value
			// must be captured here, before it is replaced.
			_showRightTableConstant = ConstraintRightMarginHostChildView.Constant;
		}

		#endregion

		#region Actions

		/// <summary>
		/// Nib actions only forward to the parameterless virtual overloads, so subclasses override
		/// those and never deal with the sender.
		/// </summary>
		[Action ("ShowNextBottomLeftPanel:")]
		void ShowNextBottomLeftPanel (NSObject sender)
		{
			ShowNextBottomLeftPanel();
		}
		
		[Action ("ShowPreviousBottomLeftPanel:")]
		void ShowPreviousBottomLeftPanel (NSObject sender)
		{
			ShowPreviousBottomLeftPanel();
		}

		[Action ("ShowNextBottomRightPanel:")]
		void ShowNextBottomRightPanel (NSObject sender)
		{
			ShowNextBottomRightPanel();
		}
		
		[Action ("ShowPreviousBottomRightPanel:")]
		void ShowPreviousBottomRightPanel (NSObject sender)
		{
			ShowPreviousBottomRightPanel();
		}

		[Action ("ShowNextContent:")]
		void ShowNextContent (NSObject sender)
		{
			ShowNextContent();
		}
		
		[Action ("ShowPreviousContent:")]
		void ShowPreviousContent (NSObject sender)
		{
			ShowPreviousContent();
		}
		
		#endregion
		

		public override void UpdateTitleView ()
		{
			base.UpdateTitleView ();

			// A null Title shows as an empty label.
			if (HeaderView != null)
				HeaderView.LabelTitle.StringValue = Title ?? string.Empty;
		}
				
		/// <summary>
		/// The bottom panel steps do nothing here; a subclass that pages those panels overrides
		/// them.
		/// </summary>
		protected virtual void ShowNextBottomLeftPanel()
		{
		}

		protected virtual void ShowPreviousBottomLeftPanel()
		{
		}

		protected virtual void ShowNextBottomRightPanel()
		{
		}

		protected virtual void ShowPreviousBottomRightPanel()
		{
		}

		/// <summary>
		/// Steps the content page control's Index up by one; ShowPreviousContent steps it down by
		/// one.
		/// </summary>
		protected virtual void ShowNextContent()
		{
			PageControlContent.Index++;
		}

		protected virtual void ShowPreviousContent()
		{
			PageControlContent.Index--;
		}

		/// <summary>
		/// Showing restores the margin saved in AwakeFromNib. Hiding sets a fixed margin of 40,
		/// hides the table and detaches its data source and delegate, and showing does not set them
		/// back. NeedsUpdateConstraints makes the layout apply the new constant.
		/// </summary>
		protected void ShowSummaryRightTable(bool show){
			if (show) {
				ConstraintRightMarginHostChildView.Constant = _showRightTableConstant;
				TableViewSummary.Hidden = false;
			} else {
				ConstraintRightMarginHostChildView.Constant = 40;
				TableViewSummary.Hidden = true;
				TableViewSummary.DataSource = null;
				TableViewSummary.Delegate = null;
			}

			View.NeedsUpdateConstraints = true;
		}

		/// <summary>
		/// Each pair calls UpdateNavigateButtonState with isNext false for the previous button and
		/// true for the next one.
		/// </summary>
		protected void UpdateContentNavigateButtons(bool enablePrev, bool enableNext){
			UpdateNavigateButtonState (ButtonContentPreviousPage, false, enablePrev);
			UpdateNavigateButtonState (ButtonContentNextPage, true, enableNext);
		}

		protected void UpdateBottomLeftNavigateButtons(bool enablePrev, bool enableNext){
			UpdateNavigateButtonState (ButtonBottomLeftPrevious, false, enablePrev);
			UpdateNavigateButtonState (ButtonBottomLeftNext, true, enableNext);
		}
		
		protected void UpdateBottomRightNavigateButtons(bool enablePrev, bool enableNext){
			UpdateNavigateButtonState (ButtonBottomRightPrevious, false, enablePrev);
			UpdateNavigateButtonState (ButtonBottomRightNext, true, enableNext);
		}

		/// <summary>
		/// If the view is already in the left host it stays, and with removeOtherViews only its
		/// siblings are removed. Otherwise the host is emptied, or without removeOtherViews the
		/// view is just detached from its current parent. It is then sized to the host bounds and
		/// made to resize with it. Example: two calls with the same view and defaults leave that
		/// view as the host's only subview.
		/// </summary>
		public void ShowViewInBottomLeft(NSView view, bool removeOtherViews = true){
			if (view.Superview == ViewHostContentLeftBottom) {
				if (removeOtherViews)
					RemoveAllBottomLeftViews(new NSView[] { view });
				return;
			}	
				
			if (removeOtherViews)
				RemoveAllBottomLeftViews(null);
			else if (view.Superview != null)
				view.RemoveFromSuperview();

			view.Frame = ViewHostContentLeftBottom.Bounds;
			view.AutoresizingMask = ViewHelper.FillResizeMask();
			ViewHostContentLeftBottom.AddSubview(view);

			return;
		}
		
		/// <summary>
		/// Same steps as ShowViewInBottomLeft, on the right host.
		/// </summary>
		public void ShowViewInBottomRight(NSView view, bool removeOtherViews = true){
			if (view.Superview == ViewHostContentRightBottom) {
				if (removeOtherViews)
					RemoveAllBottomRightViews(new NSView[] { view });

				return;
			}
				
			if (removeOtherViews)
				RemoveAllBottomRightViews(null);
			else if (view.Superview != null)
				view.RemoveFromSuperview();

			view.Frame = ViewHostContentRightBottom.Bounds;
			view.AutoresizingMask = ViewHelper.FillResizeMask();
			ViewHostContentRightBottom.AddSubview(view);

			return;
		}

		/// <summary>
		/// Iterates a copy of Subviews because each removal changes the host's list; views found in
		/// ignoreViews by reference are kept.
		/// </summary>
		public void RemoveAllBottomLeftViews(IEnumerable<NSView> ignoreViews = null){
			foreach (var sv in ViewHostContentLeftBottom.Subviews.ToArray()) {
				if(ignoreViews != null && ignoreViews.Any(x => x == sv))
					continue;
				sv.RemoveFromSuperview();
				sv.RemoveFromSuperview();// one more for release
			}
			
		}
		
		public void RemoveAllBottomRightViews(IEnumerable<NSView> ignoreViews = null){
			foreach (var sv in ViewHostContentRightBottom.Subviews) {
				if(ignoreViews != null && ignoreViews.Any(x => x == sv))
					continue;
				sv.RemoveFromSuperview();
				sv.RemoveFromSuperview();// one more for release
			}
		}

		/// <summary>
		/// Images are read as embedded resources from the assembly of the runtime type, so a
		/// subclass in another assembly must carry the same resource names. The enabled flag sets
		/// both the arrow image (normal or grey) and Enabled.
		/// </summary>
		protected virtual void UpdateNavigateButtonState(CACocoaButton button, bool isNext, bool enabled){
			var asm = GetType().Assembly;
			if (isNext) {
				if(enabled){
					button.SetImageResource("App.JalvaVan.OSX.Resources.Right-arrow.png", asm);
					button.Enabled = true;
				}else{
					button.SetImageResource("App.JalvaVan.OSX.Resources.Right-arrow-grey.png", asm);
					button.Enabled = false;
				}
			} else {
				
				if(enabled){
					button.SetImageResource("App.JalvaVan.OSX.Resources.Left-arrow.png", asm);
					button.Enabled = true;
				}else{
					button.SetImageResource("App.JalvaVan.OSX.Resources.Left-arrow-grey.png", asm);
					button.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Hiding with removeAllViewIfHidden also empties the host; showing again does not bring
		/// removed views back.
		/// </summary>
		public void SetHiddenBottomLeftPanel(bool hidden, bool removeAllViewIfHidden = true){
			HiddenBottomLeftPanel = hidden;
			if (hidden && removeAllViewIfHidden)
				RemoveAllBottomLeftViews(null);
		}

		public void SetHiddenBottomRightPanel(bool hidden, bool removeAllViewIfHidden){
			HiddenBottomRightPanel = hidden;
			if (hidden && removeAllViewIfHidden)
				RemoveAllBottomRightViews(null);
		}
		
		/// <summary>
		/// Reads and writes the container's Hidden flag directly, so it also reflects changes made
		/// elsewhere.
		/// </summary>
		public bool HiddenBottomLeftPanel {
			get {
				return ViewContainerBottomLeftPanel.Hidden;
			}
			set {
				ViewContainerBottomLeftPanel.Hidden = value;
			}
		}
		
		public bool HiddenBottomRightPanel {
			get {
				return ViewContainerBottomRightPanel.Hidden;
			}
			set {
				ViewContainerBottomRightPanel.Hidden = value;
			}
		}
	}
}
