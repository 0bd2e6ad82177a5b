/*
 * Edits a text field through a title label and a multi-line text view that fills the right part of
 * the content area. Every change in the text view is copied to the field and reported through
 * ActionValueChanged. UpdateField reloads both texts and, when the field is disabled, makes the
 * view read-only with dimmed text.
 */
using System;
using MonoMac.AppKit;
using System.Drawing;

namespace Lib.OSX
{
    public class EditStringCellView : BaseCellView<EditStringCellField>
    {
        NSLabel _txtTitle;
        NSTextView _txtValue;

        public EditStringCellView()
        {
        }

        #region Update Fields
        protected override void UpdateField() 
        {
            _txtTitle.StringValue = TypedField.Title;
            _txtValue.Value = TypedField.Value;

            _txtValue.Editable = TypedField.Enabled;
            _txtValue.TextColor = TypedField.Enabled ? NSColor.Text : NSColor.DisabledControlText;
        }
            
        protected override void Initialize(NSBackgroundView contentView)
        {
            _txtTitle = new NSLabel { TranslatesAutoresizingMaskIntoConstraints = false, Font = DefaultFont };
            contentView.AddSubview(_txtTitle);
            _txtTitle.AddConstraint(ConstraintFactory.StaticHeight(_txtTitle, 25));

            _txtValue = new NSTextView 
            {
                TranslatesAutoresizingMaskIntoConstraints = false, 
                Font = DefaultFont
            };
            _txtValue.TextDidChange += HandleTxtValueChanged;
            contentView.AddSubview(_txtValue);
            _txtValue.Alignment = NSTextAlignment.Left;

            // The text view is inset 9 points at top and bottom. Its left edge is at half the
            // content's right edge plus 23, so in an 856-point-wide content area it starts at 451.
            contentView.AddConstraints(
                ConstraintFactory.CenterY(_txtTitle, contentView),
                ConstraintFactory.PaddingRight(_txtValue, contentView, 23),
                NSLayoutConstraint.Create(_txtValue, NSLayoutAttribute.Top, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Top, 1, 9),
                NSLayoutConstraint.Create(_txtValue, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Bottom, 1, -9),
                NSLayoutConstraint.Create(_txtValue, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, .5f, 23),
                ConstraintFactory.PaddingRight(_txtTitle, _txtValue, -5),
                ConstraintFactory.PaddingLeft(_txtTitle, contentView, 0));
        }

        void HandleTxtValueChanged(object sender, EventArgs e)
        {
            // Copies the whole text on each change, with no check for an unchanged value.
            TypedField.Value = _txtValue.Value;
            if (TypedField.ActionValueChanged != null)
                TypedField.ActionValueChanged(TypedField.Value);
        }
        #endregion
    }
}
