/*
 * Draws a section header row with a disclosure button on the left, a title, and edit and add image
 * buttons to the left of ButtonsView. The title is shown as a plain, read-only label. The edit
 * button switches it to an editable, bezeled field, and every edit writes the text into the field
 * and raises ActionTitleChanged. The disclosure button and the add button only invoke the field's
 * ActionToggleExpand and ActionAdded callbacks. UpdateField reads the expanded state, the image
 * keys and the enabled flag from the field. Those values come through casts to
 * SectionHeaderCellField, which throw InvalidCastException for any other field type.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	public class SectionHeaderCellView : BaseActionCellView
	{

		NSTextField _txtTitle;
		BNSButton _btnAdd;
		BNSButton _btnEdit;
		BNSButton _btnCollapse;

		public SectionHeaderCellView()
		{
		}



		protected override float GetButtonsPaddingRight()
		{
			return 0;
		}

		#region implemented abstract members of BaseTableCellView

		/// <summary>
		/// base.Initialize runs first, and the constraints below anchor the add button to
		/// ButtonsView.
		/// </summary>
		protected override void Initialize(NSBackgroundView contentView)
		{
			base.Initialize(contentView);

			_btnCollapse = new BNSButton()
			{
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = string.Empty,
			};
			// PushOnPushOff makes the disclosure button keep an on/off state between clicks, and
			// UpdateField sets that state from IsExpanded.
			_btnCollapse.SetButtonType(NSButtonType.PushOnPushOff);
			_btnCollapse.BezelStyle = NSBezelStyle.RoundedDisclosure;
            // The click only invokes the callback. The expanded state shown is corrected on the
            // next UpdateField.
            _btnCollapse.Clicked += (sender, e) => 
			{
				if (TypedField.ActionToggleExpand != null)
					TypedField.ActionToggleExpand();
			};
			contentView.AddSubview(_btnCollapse);
			_btnCollapse.AddConstraints(ConstraintFactory.StaticSize(_btnCollapse, 40, 40));
			contentView.AddConstraints(
				NSLayoutConstraint.Create(_btnCollapse, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left, 1f, 0),
				ConstraintFactory.CenterY(_btnCollapse, contentView));



			_btnEdit = new BNSButton();
			_btnEdit.TranslatesAutoresizingMaskIntoConstraints = false;
			_btnEdit.Clicked += HandleBtnEditClicked;
			contentView.AddSubview(_btnEdit);

			_btnAdd = new BNSButton();
            _btnAdd.TranslatesAutoresizingMaskIntoConstraints = false;
            _btnAdd.Clicked += HandleBtnAddClicked;
			contentView.AddSubview(_btnAdd);

			_txtTitle = new NSTextField()
			{
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = NSFont.BoldSystemFontOfSize(15),
                BezelStyle = NSTextFieldBezelStyle.Rounded
			};
			_txtTitle.Changed += HandleTxtTitleChanged;
			contentView.AddSubview(_txtTitle);
			_txtTitle.AddConstraint(ConstraintFactory.StaticHeight (_txtTitle, 20));

			_btnEdit.AddConstraint(ConstraintFactory.StaticHeight(_btnEdit, 25));
			_btnAdd.AddConstraint(ConstraintFactory.StaticHeight(_btnAdd, 25));
			// The title stretches from 5 points right of the disclosure button to 5 points left of
			// the edit button. Each button is 25 points wide: the add button spans
			// ButtonsView.Left-35 to ButtonsView.Left-10, and the edit button spans the same
			// distances from the add button's left edge.
			contentView.AddConstraints(
				NSLayoutConstraint.Create(_txtTitle, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _btnCollapse, NSLayoutAttribute.Right, 1, 5),
				NSLayoutConstraint.Create(_txtTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _btnEdit, NSLayoutAttribute.Left, 1, -5),
				ConstraintFactory.CenterY(_txtTitle, contentView),
				NSLayoutConstraint.Create(_btnAdd, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ButtonsView, NSLayoutAttribute.Left, 1, -10),
				NSLayoutConstraint.Create(_btnAdd, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ButtonsView, NSLayoutAttribute.Left, 1, -35),
				ConstraintFactory.CenterY(_btnAdd, contentView),
				NSLayoutConstraint.Create(_btnEdit, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _btnAdd, NSLayoutAttribute.Left, 1, -10),
				NSLayoutConstraint.Create(_btnEdit, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _btnAdd, NSLayoutAttribute.Left, 1, -35),
				ConstraintFactory.CenterY(_btnEdit, contentView)
			);
      
		}

		protected override void UpdateField()
		{
			base.UpdateField();
			// Every update puts the title back into read-only, unbezeled display, even if the user
			// had switched it to edit mode.
			_txtTitle.Editable = false;
			_txtTitle.Bezeled = false;
			_txtTitle.StringValue = TypedField.Title;


			_btnEdit.SetImageResource(((SectionHeaderCellField)TypedField).EditImageKey, TypedField.ImageAssembly);
			_btnEdit.Enabled = Field.Enabled;


			_btnAdd.SetImageResource(((SectionHeaderCellField)TypedField).AddImageKey, TypedField.ImageAssembly);
			_btnAdd.Enabled = Field.Enabled;


			_btnCollapse.State = ((SectionHeaderCellField)TypedField).IsExpanded ? NSCellStateValue.On : NSCellStateValue.Off;
		}

		#endregion


		/// <summary>
		/// Runs on each text change while editing. It stores the text in the field before the
		/// callback, so the field already matches what the callback receives.
		/// </summary>
		void HandleTxtTitleChanged (object sender, EventArgs e)
		{
			TypedField.Title = _txtTitle.StringValue;
			if(TypedField.ActionTitleChanged!=null)
				TypedField.ActionTitleChanged(_txtTitle.StringValue);
		}


		/// <summary>
		/// Toggles between display and edit mode. Focus moves to the title only when the toggle
		/// turned editing on.
		/// </summary>
		void HandleBtnEditClicked (object sender, MonoMac.AppKit.NSEvent e)
		{
			_txtTitle.Editable = !_txtTitle.Editable;
			_txtTitle.Bezeled = !_txtTitle.Bezeled;
			if (_txtTitle.Editable)
			{
				_txtTitle.BecomeFirstResponder();
			}
		}

		void HandleBtnAddClicked (object sender, MonoMac.AppKit.NSEvent e)
		{
			var actionAdded = ((SectionHeaderCellField)TypedField).ActionAdded;
			if (actionAdded != null)
				actionAdded();
		}


	}
}
