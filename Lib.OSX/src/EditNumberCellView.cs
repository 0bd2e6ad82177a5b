/*
 * Edits a numeric field through a title label, a 195-point text box at the right end of the
 * content area and a suffix label drawn inside the box's right end. Each edit parses the text
 * straight into the field and fires ActionValueChanged. When editing ends, the text is rewritten
 * from the stored value in NumberHelpers' format. UpdateField refreshes all three controls and
 * moves the suffix label according to the suffix's measured width.
 */
using System;
using MonoMac.AppKit;

namespace Lib.OSX
{
    public class EditNumberCellView : BaseCellView<EditNumberCellField>
    {
        NSLabel _txtTitle;
        NSTextField _txtValue;
        NSLabel _txtCurrency;
        NSLayoutConstraint _csCur;

        public EditNumberCellView () : base()
        {
        }

        #region Update Fields
        protected override void UpdateField() 
        {
            _txtTitle.StringValue = TypedField.Title;
           
            FormatValueField(TypedField.Value);

            _txtCurrency.StringValue = TypedField.SuffixSymbol;

            var wCurrencyWidth = ControlUtils.CalculateSize(TypedField.SuffixSymbol).Width;
            // Places the suffix's left edge its own width plus 8 points inside the box's right
            // edge. A 12-point-wide suffix gives −20.
            _csCur.Constant = -(wCurrencyWidth + 8);
            NeedsUpdateConstraints = true;

            ControlUtils.EnableTextField(_txtValue, Field.Enabled, false);
            ControlUtils.EnableTextField(_txtCurrency, Field.Enabled, false);
        }

        protected override void Initialize(NSBackgroundView contentView)
        {
            _txtTitle = new NSLabel { TranslatesAutoresizingMaskIntoConstraints = false, Font = DefaultFont };
            contentView.AddSubview(_txtTitle);
            _txtTitle.AddConstraint(ConstraintFactory.StaticHeight(_txtTitle, 25));

            _txtValue = new NSTextField { TranslatesAutoresizingMaskIntoConstraints = false, Bezeled = true, BezelStyle = NSTextFieldBezelStyle.Rounded, Font = DefaultFont };
            _txtValue.Changed += HandleTxtValueChanged;
            _txtValue.EditingEnded += HandleTxtValueEnded;
            contentView.AddSubview(_txtValue);
            _txtValue.AddConstraint(ConstraintFactory.StaticHeight(_txtValue, 25));
            _txtValue.Alignment = NSTextAlignment.Left;

            _txtCurrency = new NSLabel { TranslatesAutoresizingMaskIntoConstraints = false, Font = NSFont.SystemFontOfSize(13), BackgroundColor = NSColor.Clear, Alignment = NSTextAlignment.Right };
            _txtCurrency.TranslatesAutoresizingMaskIntoConstraints = false;
            contentView.AddSubview(_txtCurrency);
            _txtCurrency.AddConstraint(ConstraintFactory.StaticHeight(_txtCurrency, 18));
            // Created with a starting offset of −30 and kept as a field so that UpdateField can
            // retune it.
            _csCur = NSLayoutConstraint.Create(_txtCurrency, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _txtValue, NSLayoutAttribute.Right, 1, -30);


            // The box's right edge is flush with the content's right edge and its left edge is 195
            // points before it, so the box has a fixed width.
            contentView.AddConstraints(
                ConstraintFactory.CenterY(_txtTitle, contentView),
                ConstraintFactory.CenterY(_txtValue, contentView),
                ConstraintFactory.CenterY(_txtCurrency, _txtValue),
                NSLayoutConstraint.Create(_txtValue, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_txtValue, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, -195),
                ConstraintFactory.PaddingRight(_txtCurrency, _txtValue, 5),
                _csCur,
                ConstraintFactory.PaddingRight(_txtTitle, _txtValue, -5),
                ConstraintFactory.PaddingLeft(_txtTitle, contentView, 0));

        }

        void HandleTxtValueChanged(object sender, EventArgs e)
        {
            // Runs on every change, so the field and its callback see each partial entry as it is
            // typed. The text is not reformatted here, so it stays as the user typed it until
            // editing ends.
            TypedField.Value = NumberHelpers.ParseDouble(_txtValue.StringValue, 0);
            if (TypedField.ActionValueChanged != null)
                TypedField.ActionValueChanged(TypedField.Value);
        }

        void FormatValueField(double val)
        {
            _txtValue.StringValue = NumberHelpers.Format(val);
        }

        void HandleTxtValueEnded(object sender, EventArgs e)
        {
            // Reformats from the stored value rather than the typed text, so the box shows the
            // same number the field holds.
            FormatValueField(TypedField.Value);
        }
        #endregion
    }
}
