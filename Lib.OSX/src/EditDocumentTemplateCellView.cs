/*
 * Shows a title label with a borderless " > " button at the right that opens a document picker and
 * stores the chosen document ID on the field. The label stretches from the content's left edge up
 * to the button. UpdateField refreshes the label text and the button's Enabled state.
 */
using System;
using System.Collections.Generic;
using MonoMac.AppKit;

namespace Lib.OSX
{
    public class EditDocumentTemplateCellView : BaseCellView<EditDocumentTemplateCellField>
    {
        NSLabel _lbTitle;
        BNSButton _btnPicker;

        public EditDocumentTemplateCellView()
        {   
        }

        #region Update Fields
        protected override void UpdateField()
        {
            _lbTitle.StringValue = TypedField.Title;
            _btnPicker.Enabled = Field.Enabled;
        }

        protected override void Initialize(NSBackgroundView contentView)
        {
            _lbTitle = new NSLabel { TranslatesAutoresizingMaskIntoConstraints = false };
            _lbTitle.Font = DefaultFont;
            contentView.AddSubview(_lbTitle);

            _btnPicker = new BNSButton { TranslatesAutoresizingMaskIntoConstraints = false, Title = " > " };
            _btnPicker.Bordered = false;
            _btnPicker.Clicked += HandleButtonClicked;
            contentView.AddSubview(_btnPicker);
            _btnPicker.AddConstraint(ConstraintFactory.StaticHeight(_btnPicker, 30));
            _lbTitle.AddConstraint(ConstraintFactory.StaticHeight(_lbTitle, 25));
            contentView.AddConstraints(
                ConstraintFactory.CenterY(_btnPicker, contentView),
                ConstraintFactory.PaddingRight(_btnPicker, contentView, 10),
                ConstraintFactory.PaddingLeft(_lbTitle, contentView, 5),
                ConstraintFactory.PaddingRight(_lbTitle, _btnPicker, 5),
                ConstraintFactory.CenterY(_lbTitle, contentView));
        }

        async void HandleButtonClicked (object sender, NSEvent e)
        {
            // A field with no associated document passes the default value of the nullable ID's
            // type to the picker.
            var dialog = new DocumentPickerViewController(TypedField.Title, TypedField.WordPickerURL, TypedField.AssociatedDocumentID.GetValueOrDefault(), TypedField.TintColor);
            dialog.ShowPopup(Window);
            // Whatever ResultAsync yields is stored and reported without being compared to the
            // previous ID.
            var result = await dialog.ResultAsync();

            // TypedField is read again after the await. If Field was reassigned while the picker
            // was open, the result goes to the newly assigned field.
            TypedField.AssociatedDocumentID = result;

            if (TypedField.ActionAssociatedDocumentIDChanged != null)
                TypedField.ActionAssociatedDocumentIDChanged(TypedField.AssociatedDocumentID);
        }
        #endregion
    }
}
