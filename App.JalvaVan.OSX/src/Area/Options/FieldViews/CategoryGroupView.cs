/*
 * Cocoa view for a category group row. When its nib wakes, it loads the button images from
 * embedded resources. UpdateModelToView copies the view model's label, expanded state and enabled
 * state into the outlets. Button actions are forwarded to the view model, and each one returns
 * without effect when no view model is set.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using App.JalvaVan.Common;
using Lib.OSX.AppCore;
using Lib.OSX;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
	[Register("CategoryGroupView")]
	public class CategoryGroupView : OptFieldView
	{
		public CategoryGroupView ()
		{
		}

		/// <summary>
		/// Typed access to the base ViewModel; the cast throws if a view model of another type is
		/// assigned.
		/// </summary>
		public new CategoryGroupViewModel ViewModel { 
			get{ return (CategoryGroupViewModel)base.ViewModel;}
			set{ base.ViewModel = value;}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		
			// Resource names are resolved against the assembly that holds this view's type.
			Assembly ass = this.GetType ().Assembly;

			ButtonMoveUp.SetImageResource("App.JalvaVan.OSX.Resources.Up-arrow.png",ass);

			ButtonMoveDown.SetImageResource("App.JalvaVan.OSX.Resources.Down-arrow.png",ass);

			ButtonDelete.SetImageResource("App.JalvaVan.OSX.Resources.Delete.png",ass);

			ButtonEdit.SetImageResource("App.JalvaVan.OSX.Resources.Edit2.png",ass);			
		}

		[Action("ToogleCollapseExpand:")]
		void ToogleCollapseExpand(NSObject sender)
		{
			if (ViewModel == null) {
				return;
			}

			// The button shows the state returned by ToggleExpanded, so it matches what was
			// stored.
			ButtonCollapseExpand.State = ViewModel.ToggleExpanded () ? NSCellStateValue.On : NSCellStateValue.Off;
		}


		[Action ("MoveDown:")]
		void MoveDown (NSObject sender)
		{
			if (ViewModel == null) {
				return;
			}

			// Forwarded with a null argument, as are Edit and Delete below.
			ViewModel.MoveDown (null);
		}

		[Action ("MoveUp:")]
		void MoveUp (NSObject sender)
		{
			if (ViewModel == null) {
				return;
			}

			ViewModel.MoveUp (null);
		}

		[Action("Edit:")]
		void Edit(NSObject sender)
		{
			if (ViewModel == null) {
				return;
			}

			ViewModel.Edit (null);
		}

		[Action ("Delete:")]
		void Delete(NSObject sender)
		{			
			if (ViewModel == null) {
				return;
			}

			ViewModel.Delete (null);
		}

		public override void UpdateModelToView ()
		{
			base.UpdateModelToView ();

			// The base update still runs when no view model is bound; only the outlet copying is
			// skipped.
			if (ViewModel == null) {
				return;
			}

			LabelTitle.StringValue = ViewModel.Label;

			ButtonCollapseExpand.State = ViewModel.IsExpanded ? NSCellStateValue.On : NSCellStateValue.Off;

			// All four action buttons follow IsEnabled; visibility is controlled separately
			// through the Hidden properties below.
			ButtonMoveUp.Enabled = ViewModel.IsEnabled;
			ButtonMoveDown.Enabled = ViewModel.IsEnabled;
			ButtonDelete.Enabled = ViewModel.IsEnabled;	
			ButtonEdit.Enabled = ViewModel.IsEnabled;			

		}			

		/// <summary>
		/// Exposes the outlets' Hidden flags without exposing the outlets themselves.
		/// </summary>
		public bool ButtonMoveUpHidden {
			get { return ButtonMoveUp.Hidden; }
			set { ButtonMoveUp.Hidden = value; }
		}

		public bool ButtonMoveDownHidden {
			get { return ButtonMoveDown.Hidden; }
			set { ButtonMoveDown.Hidden = value; }
		}

		public bool ButtonDeleteHidden {
			get { return ButtonDelete.Hidden; }
			set { ButtonDelete.Hidden = value; }
		}

		[Outlet]
		CACocoaButton ButtonCollapseExpand { get; set; }

		[Outlet]
		CACocoaButton ButtonDelete { get; set; }

		[Outlet]
		CACocoaButton ButtonEdit { get; set; }

		[Outlet]
		CACocoaButton ButtonMoveDown { get; set; }

		[Outlet]
		CACocoaButton ButtonMoveUp { get; set; }

		[Outlet]
		NSTextField LabelTitle { get; set; }

		/// <summary>
		/// Disposes each outlet and sets it to null, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (ButtonCollapseExpand != null) {
				ButtonCollapseExpand.Dispose ();
				ButtonCollapseExpand = null;
			}

			if (ButtonEdit != null) {
				ButtonEdit.Dispose ();
				ButtonEdit = null;
			}

			if (ButtonMoveDown != null) {
				ButtonMoveDown.Dispose ();
				ButtonMoveDown = null;
			}

			if (ButtonMoveUp != null) {
				ButtonMoveUp.Dispose ();
				ButtonMoveUp = null;
			}

			if (ButtonDelete != null) {
				ButtonDelete.Dispose ();
				ButtonDelete = null;
			}

			if (LabelTitle != null) {
				LabelTitle.Dispose ();
				LabelTitle = null;
			}
		}
	}
}
