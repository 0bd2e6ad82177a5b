/*
 * Lays out and fills a LayoutButton2ColCellField row. Initialize builds the button and two labels
 * with constraints inside the given content view. UpdateField copies the typed field's title,
 * description, button title, tint and enabled state into those controls, so it relies on
 * Initialize having run first.
 */
using MonoMac.AppKit;

namespace Lib.OSX
{
	/// <summary>
	/// Left column: bold title over a grey description. Right column: a rounded button in the tint
	/// colour.
	/// </summary>
	public class LayoutButton2ColCellView : BaseCellView<LayoutButton2ColCellField>
	{
		const float ButtonWidth = 170;

		NSLabel _lbTitle;
		NSLabel _lbDescription;
		BNSButton _btnAction;

		public LayoutButton2ColCellView() : base()
		{
		}

		#region Update Fields
		protected override void UpdateField()
		{
			// The title is drawn in the field's tint, the same colour as the button border.
			_lbTitle.StringValue = TypedField.Title ?? string.Empty;
			_lbTitle.TextColor = TypedField.TintColor;
			_lbDescription.StringValue = TypedField.Description ?? string.Empty;

			// The button's old content is cleared before its rounded border is redrawn with the
			// current title.
			_btnAction.Clear();
			_btnAction.UpdateRoundBorder(TypedField.ButtonTitle ?? string.Empty, TypedField.TintColor, 5f);
			_btnAction.Enabled = TypedField.Enabled;
		}

		protected override void Initialize(NSBackgroundView contentView)
		{
			_btnAction = new BNSButton { TranslatesAutoresizingMaskIntoConstraints = false };
			// TypedField is read at click time, so the handler follows whichever field is bound
			// when the button is clicked.
			_btnAction.Clicked += (sender, e) => {
				if (TypedField.ActionClicked != null)
					TypedField.ActionClicked();
			};
			contentView.AddSubview(_btnAction);
			// Fixed at 170 by 30 points, with the right edge flush with the content view.
			_btnAction.AddConstraints(ConstraintFactory.StaticSize(_btnAction, ButtonWidth, 30));

			_lbTitle = new NSLabel {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = NSFont.BoldSystemFontOfSize(13f),
				BackgroundColor = NSColor.Clear
			};
			contentView.AddSubview(_lbTitle);
			// Each label is fixed at 20 points high, so the two lines together fill 40 points
			// around the row's centre.
			_lbTitle.AddConstraint(ConstraintFactory.StaticHeight(_lbTitle, 20));

			_lbDescription = new NSLabel {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = DefaultFont,
				TextColor = NSColor.FromWhite(0.4f, 1f),
				BackgroundColor = NSColor.Clear
			};
			contentView.AddSubview(_lbDescription);
			_lbDescription.AddConstraint(ConstraintFactory.StaticHeight(_lbDescription, 20));

			// The labels take the width left of the button; the two lines sit above and below the
			// middle of the row.
			contentView.AddConstraints(
				ConstraintFactory.CenterY(_btnAction, contentView),
				ConstraintFactory.PaddingRight(_btnAction, contentView, 0),
				ConstraintFactory.PaddingLeft(_lbTitle, contentView, 0),
				NSLayoutConstraint.Create(_lbTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _btnAction, NSLayoutAttribute.Left, 1, -10),
				ConstraintFactory.PaddingLeft(_lbDescription, contentView, 0),
				NSLayoutConstraint.Create(_lbDescription, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _btnAction, NSLayoutAttribute.Left, 1, -10),
				NSLayoutConstraint.Create(_lbTitle, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.CenterY, 1, 0),
				NSLayoutConstraint.Create(_lbDescription, NSLayoutAttribute.Top, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.CenterY, 1, 0));
		}
		#endregion
	}
}
