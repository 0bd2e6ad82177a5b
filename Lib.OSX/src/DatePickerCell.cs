/*
 * A settings row that pairs a title label with a date picker. The field object carries the title,
 * enabled flag, date and a change callback. UpdateField copies these into the controls that
 * Initialize creates. When the user picks a date, the new value is written back into the field and
 * then handed to the callback. The field is therefore the single place the current date lives, for
 * both the view and the owner.
 */
using System;
using System.Drawing;
using MonoMac.CoreGraphics;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Lib.OSX
{
    public class DatePickerCellField : BaseCellField
    {
        public DatePickerCellField() : base()
        {
            
        }
        public DateTime Value { get; set; }
        public Action<DateTime> ActionValueChanged { get; set; }
    }

    public class DatePickerCellView : BaseCellView<DatePickerCellField>
    {
        private NSLabel _lbTitle;
        private DateFieldSingleView _datePicker;

        public DatePickerCellView()
        {
            
        }
        protected override void UpdateField()
        {
            _lbTitle.StringValue = TypedField.Title;
            _datePicker.Value = TypedField.Value;
            _datePicker.Enabled = TypedField.Enabled;
        }
        protected override void Initialize(NSBackgroundView contentView)
        {
            _lbTitle = new NSLabel
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = DefaultFont
            };
            contentView.AddSubview(_lbTitle);
            // The label is fixed at 25 points tall and the picker at 24. Both are centred
            // vertically in the row.
            _lbTitle.AddConstraint(ConstraintFactory.StaticHeight(_lbTitle, 25));

            _datePicker = new DateFieldSingleView(new RectangleF(0, 0, 104, 24))
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            contentView.AddSubview(_datePicker);
            _datePicker.AddConstraint(ConstraintFactory.StaticHeight(_datePicker, 24));
            _datePicker.OnChange += HandleDatePickerChanged;

            contentView.AddConstraints(new []{
                ConstraintFactory.CenterY(_lbTitle, contentView),
                ConstraintFactory.CenterY(_datePicker, contentView),
                ConstraintFactory.PaddingRight(_datePicker, contentView, 23),
                NSLayoutConstraint.Create(_datePicker, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, -127),
                ConstraintFactory.PaddingRight(_lbTitle, _datePicker, -5),
                ConstraintFactory.PaddingLeft(_lbTitle, contentView, 0)
            });
        }

        private void HandleDatePickerChanged(object sender, EventArgs e)
        {
            // The field is updated before the callback runs, so the callback and any later
            // UpdateField both see the new date.
            TypedField.Value = _datePicker.Value;
            if (TypedField.ActionValueChanged != null) {
                TypedField.ActionValueChanged(TypedField.Value);
            }
        }
    }
}
