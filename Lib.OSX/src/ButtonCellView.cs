/*
 * Shows one centered button that either carries the field's title inside a rounded, tint-colored
 * border or shows the field's image. Pressing it calls the field's ActionClicked. Its width comes
 * from two constraints on the content area's horizontal center, which UpdateField retunes for each
 * mode.
 */
using MonoMac.AppKit;

namespace Lib.OSX
{
    public class ButtonCellView : BaseCellView<ButtonCellField>
    {
        BNSButton _btnAdd;

        /// <summary>
        /// The left and right edges are offset from the content's CenterX by minus and plus half
        /// the width. Changing both constants therefore resizes the button while keeping it
        /// centered.
        /// </summary>
        NSLayoutConstraint _csLeft;
        NSLayoutConstraint _csRight;

        readonly float _widthLabel = 170;
        readonly float _widthImage = 30;

        public ButtonCellView() : base()
        {
        }

        #region Update Fields
        protected override void UpdateField() 
        {
            _btnAdd.Clear();

            if (TypedField.ButtonCellType == ButtonCellType.Label)
            {
                _btnAdd.UpdateRoundBorder(TypedField.Title, TypedField.TintColor, 5f);

                var wWidth = ControlUtils.CalculateSize(TypedField.Title).Width;
                // Titles narrower than 170 points get the fixed 170-point width; wider ones use
                // their measured width. E.g. a 100-point title yields a 170-point button, a
                // 240-point title a 240-point button.
                if (wWidth < _widthLabel)
                    wWidth = _widthLabel;

                // A 240-point title gives constants −120 and +120.
                _csLeft.Constant = -wWidth / 2;
                _csRight.Constant = wWidth / 2;

                NeedsUpdateConstraints = true;
            }
            else
            {
                _btnAdd.SetImageResource(TypedField.ImageKey, TypedField.ImageAssembly);

                // Image mode uses a fixed 30-point width, so the constants are −15 and +15.
                _csLeft.Constant = -_widthImage / 2;
                _csRight.Constant = _widthImage / 2;

                NeedsUpdateConstraints = true;
            }

            _btnAdd.Enabled = Field.Enabled;
        }

        protected override void Initialize(NSBackgroundView contentView)
        {
            _btnAdd = new BNSButton { TranslatesAutoresizingMaskIntoConstraints = false };
            _btnAdd.Clicked += (sender, e) =>
            {
                // ActionClicked is read at click time and may be null.
                if (TypedField.ActionClicked != null)
                    TypedField.ActionClicked();
            };
            contentView.AddSubview(_btnAdd);

            _btnAdd.AddConstraints(ConstraintFactory.StaticHeight(_btnAdd, 30));

            _csLeft = NSLayoutConstraint.Create(_btnAdd, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.CenterX, 1, -_widthLabel / 2);
            _csRight = NSLayoutConstraint.Create(_btnAdd, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.CenterX, 1, _widthLabel / 2);
            contentView.AddConstraint(ConstraintFactory.CenterY(_btnAdd, contentView));
            contentView.AddConstraints(_csLeft, _csRight);
        }
        #endregion
    }
}
