/*
 * A table row for a menu, made of a label over a thin bottom divider. Populate sets the row up
 * either as a section header, with tinted text and a 5-point indent, or as an item with a 15-point
 * indent. IsSelected swaps item colours between white-on-tint and black-on-clear. Section rows
 * ignore selection.
 */
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
    public class MenuItemRowView : NSBackgroundView
    {
        private NSLabel _lbTitle;
        private NSBackgroundView _bottomLine;
        private NSLayoutConstraint _constraintLeft;
        private bool _isSelected;

        public MenuItemRowView() : base()
        {
            // The identifier is set to CellID so that MakeView in the table source can hand back
            // recycled rows of this type.
            this.Identifier = CellID;
            InitView();
        }
        public static string CellID {
            get { return "MenuItemRow"; }
        }

        private void InitView()
        {
            _lbTitle = new NSLabel
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = PlatformUtils.DefaultFont(),
                BackgroundColor = NSColor.Clear
            };
            AddSubview(_lbTitle);
            _lbTitle.AddConstraint(ConstraintFactory.StaticHeight(_lbTitle, 18));
            // This constraint is kept so that Populate can change the indent on a recycled row.
            _constraintLeft = ConstraintFactory.PaddingLeft(_lbTitle, this, 5);
            AddConstraints(new []
            {
                _constraintLeft,
                ConstraintFactory.PaddingRight(_lbTitle, this, 5),
                ConstraintFactory.CenterY(_lbTitle, this)
            });
            _bottomLine = new NSBackgroundView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundColor = NSColor.FromWhite(0, 0.1f)
            };
            AddSubview(_bottomLine);
            AddConstraints(new []
            {
                ConstraintFactory.PaddingRight(_bottomLine, this, 0),
                ConstraintFactory.PaddingBottom(_bottomLine, this, 0),
                ConstraintFactory.PaddingLeft(_bottomLine, this, 0)
            });
            _bottomLine.AddConstraint(ConstraintFactory.StaticHeight(_bottomLine, 0.5f));
        }

        public string Title { get { return _lbTitle != null ? _lbTitle.StringValue : string.Empty; }}

        public bool IsSection { get; private set; }

        public NSColor TintColor { get; private set; }

        public bool IsSelected {
            get { return _isSelected; }
            set {
                _isSelected = value;
                UpdateSelectionState();
            }
        }

        public void Populate(bool isSection, string title, NSColor tintColor) {
            IsSection = isSection;
            TintColor = tintColor;
            _lbTitle.StringValue = title;
            // Only sections get their colours set here. Item colours are left to
            // UpdateSelectionState, which runs when IsSelected is assigned.
            if (IsSection) {
                _lbTitle.TextColor = tintColor;
                BackgroundColor = NSColor.Clear;
            }
            _constraintLeft.Constant = IsSection ? 5 : 15;
        }

        private void UpdateSelectionState() {
            // Section rows keep their tint text and clear background whatever the selection state.
            if (!IsSection) {
                _lbTitle.TextColor = IsSelected ? NSColor.White : NSColor.Black;
                BackgroundColor = IsSelected ? TintColor : NSColor.Clear;
            }
        }
    }
}
