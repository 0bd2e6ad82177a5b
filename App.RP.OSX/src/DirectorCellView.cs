/*
 * Shows one Director's name in a list cell, lets it be renamed while the row is selected, and
 * offers a delete button. Populate binds the director, row and flags, and SetAsSelected then sets
 * the highlight, button state and editability from them. Text edits are written straight into the
 * director and reported to Controller. A flag makes the end-of-editing report go out only after a
 * real change. Controller must be set before the user interacts, since the handlers call it
 * directly.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;

using Lib.OSX;
using Lib.OSX.AppCore;
using App.RP.Common.Externals;
using static App.RP.OSX.Resources;

namespace App.RP.OSX
{
	[Register("DirectorCellView")]
	public class DirectorCellView : CANibContentView
	{
		/// <summary>
		/// Taken from the nib's text color in AwakeFromNib so that SetAsSelected can restore it
		/// when the row is deselected.
		/// </summary>
		private NSColor _normalTextColor;
		/// <summary>
		/// The row passed back to Controller when delete is clicked.
		/// </summary>
		private int _index;
		private Director _director;
		private bool _editable;
		private bool _visible;
		/// <summary>
		/// Set by each text change and cleared by Populate and by end of editing, so end of editing
		/// notifies the controller only after at least one change.
		/// </summary>
		private bool _requreToUpdate;

		public DirectorCellView() { }

		#region Outlets

		[Outlet]
		BBButton BtnDelete { get; set; }

		[Outlet]
		CAImageView ImageViewIcon { get; set; }

		[Outlet]
		NSTextField TextFieldTitle { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (ImageViewIcon != null) {
				ImageViewIcon.Dispose ();
				ImageViewIcon = null;
			}

			if (TextFieldTitle != null) {
				TextFieldTitle.Dispose ();
				TextFieldTitle = null;
			}

			if (BtnDelete != null) {
				BtnDelete.Dispose ();
				BtnDelete = null;
			}
		}

		#endregion

		public ModifyEntryDataModeViewController Controller { get; set; }

		protected override void LoadContentView()
		{
			WantsLayer = true;

			base.LoadContentView();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            ImageViewIcon.SetImageResource("App.RP.OSX.Resources.mock-person.png", GetType().Assembly);
			BtnDelete.BackgroundColor = Colors.APP_TINT;
			BtnDelete.TitleColor = NSColor.White;
			BtnDelete.Title = "Delete";
			BtnDelete.CornerRadius = 10;

			TextFieldTitle.EditingEnded += HandleDirectorTitleChangedFinish;
			TextFieldTitle.Changed+= HandleDirectorTitleChanged;
			// Read after the nib loads and before any SetAsSelected call has tinted the field.
			_normalTextColor = TextFieldTitle.TextColor;
		}

        public void Populate(Director director, int row, Boolean editable, bool visible)
		{
			_director = director;
			_editable = editable;
			_visible = visible;
			// A null name shows as empty text rather than failing.
			TextFieldTitle.StringValue = _director.Name ?? String.Empty;
			_index = row;
			// Removing before adding keeps exactly one handler on a reused cell; otherwise one
			// click would delete once per earlier Populate.
			BtnDelete.Clicked -= HandleButtonDeleteClicked;
			BtnDelete.Clicked += HandleButtonDeleteClicked;
			// The button stays hidden until SetAsSelected decides otherwise.
			BtnDelete.Hidden = true;

			BtnDelete.TitleColor = NSColor.White;
			_requreToUpdate = false;
		}

		void HandleButtonDeleteClicked(object sender, NSEvent args)
		{
			Controller.DeleteDriector(_index);
		}

		public void SetAsSelected(bool selected)
		{
			// Example: editable true but selected false gives a read-only field and a disabled
			// button.
			var editable = _editable && selected;
			TextFieldTitle.TextColor = selected ? Colors.APP_TINT : _normalTextColor;
			// Shown only when both selected and _visible; with _visible false it stays hidden even
			// though Enabled may still be true.
			BtnDelete.Hidden = !selected || !_visible;
			BtnDelete.Enabled = editable;
			TextFieldTitle.Editable = editable;
			if (editable)
			{
				TextFieldTitle.BecomeFirstResponder();
			}
		}

		private void HandleDirectorTitleChanged(object sender, EventArgs e)
		{
			_director.Name = TextFieldTitle.StringValue;
			Controller.DirectorTitleChanged(_director);
			_requreToUpdate = true;
		}

		private void HandleDirectorTitleChangedFinish(object sender, EventArgs e)
		{
			// If focus leaves without any edit, no finish notification is sent.
			if (_requreToUpdate)
			{
				_director.Name = TextFieldTitle.StringValue;
				Controller.DirectorTitleChangedFinish(_director);
				_requreToUpdate = false;
			}
		}

	}
}
