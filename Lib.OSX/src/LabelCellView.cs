/*
 * Shows a single 20-point-high label, vertically centered in the content area. Its alignment, text
 * and color are reloaded from the field on each assignment, with the field's TintColor used as the
 * text color.
 */
using MonoMac.AppKit;

namespace Lib.OSX
{
    public class LabelCellView : BaseCellView<LabelCellField>
	{
		NSLabel _lbTitle;

		public LabelCellView() : base()
		{
		}

		#region Update Fields
		protected override void UpdateField() 
		{
			_lbTitle.Alignment = TypedField.Alignment;
			_lbTitle.TextColor = TypedField.TintColor;
			_lbTitle.StringValue = TypedField.Title;
		}
			
        protected override void Initialize(NSBackgroundView contentView)
        {
            _lbTitle = new NSLabel { TranslatesAutoresizingMaskIntoConstraints = false, Font = DefaultFont };
            _lbTitle.Font = DefaultFont;
            contentView.AddSubview(_lbTitle);
            _lbTitle.AddConstraint(ConstraintFactory.StaticHeight(_lbTitle, 20));
            contentView.AddConstraints(ConstraintFactory.PaddingLeft(_lbTitle, contentView, 0),
                                       ConstraintFactory.PaddingRight(_lbTitle, contentView, 5),
                                       ConstraintFactory.CenterY(_lbTitle, contentView));
		}
		#endregion
	}
}
