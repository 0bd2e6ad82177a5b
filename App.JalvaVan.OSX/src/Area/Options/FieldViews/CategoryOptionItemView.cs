/*
 * Cocoa view for one item row in a category. It loads the up, down and delete images and greys the
 * label when the item is bundled. It enables the move and delete buttons from IsEnabled and
 * forwards button actions to the view model with null arguments.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using App.JalvaVan.Common;
using Lib.OSX.AppCore;
using System.Runtime.CompilerServices;
using Lib.OSX;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using System.Reflection;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
	[Register("CategoryOptionItemView")]
	public class CategoryOptionItemView : OptFieldView
	{
		public CategoryOptionItemView ()
		{

		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		
			Assembly ass = this.GetType ().Assembly;

			// The edit button gets no image here, unlike in the group view.
			ButtonMoveUp.SetImageResource("App.JalvaVan.OSX.Resources.Up-arrow.png",ass);

			ButtonMoveDown.SetImageResource("App.JalvaVan.OSX.Resources.Down-arrow.png",ass);

			ButtonDelete.SetImageResource("App.JalvaVan.OSX.Resources.Delete.png",ass);
		}

		public override void UpdateModelToView ()
		{
			base.UpdateModelToView ();

			// A null label shows as empty text.
			LabelTitle.StringValue = ViewModel.Label ?? String.Empty;

			// dirty
			var item = (CategoryOptionItemViewModel)ViewModel;

			if (item != null) {

				// Bundled items keep their row but use the disabled text colour.
				this.LabelTitle.TextColor = item.IsBundled ? NSColor.DisabledControlText : NSColor.Text;
			}

	
			// Only move and delete follow IsEnabled here; the edit button keeps its state from the
			// nib.
			ButtonMoveUp.Enabled = ViewModel.IsEnabled;
			ButtonMoveDown.Enabled = ViewModel.IsEnabled;
			ButtonDelete.Enabled = ViewModel.IsEnabled;		
		}	

		[Action ("MoveUp:")]
		void MoveUp(NSObject sender)
		{
			if(ViewModel == null){
				return;
			}

			ViewModel.MoveUp (null);
		}

		[Action ("MoveDown:")]
		void MoveDown (NSObject sender)
		{
			if (ViewModel == null) {
				return;
			}

			ViewModel.MoveDown (null);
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
		/// Each outlet is disposed and set to null, so repeat calls do nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (ButtonMoveUp != null) {
				ButtonMoveUp.Dispose ();
				ButtonMoveUp = null;
			}

			if (ButtonMoveDown != null) {
				ButtonMoveDown.Dispose ();
				ButtonMoveDown = null;
			}

			if (ButtonDelete != null) {
				ButtonDelete.Dispose ();
				ButtonDelete = null;
			}

			if (ButtonEdit != null) {
				ButtonEdit.Dispose ();
				ButtonEdit = null;
			}

			if (LabelTitle != null) {
				LabelTitle.Dispose ();
				LabelTitle = null;
			}
		}
	}
}
