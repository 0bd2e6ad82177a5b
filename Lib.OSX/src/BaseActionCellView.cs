/*
 * Adds a strip of three icon buttons (move up, move down, delete) at the right end of a cell's
 * content area and sends their clicks to callbacks on the assigned field. The base constructor
 * calls Initialize, which builds the strip and its buttons. Each later Field assignment calls
 * UpdateField, which reloads the three images from the field's keys and copies its Enabled flag.
 * Subclasses supply the right-hand padding and place their own controls in the space left of
 * ButtonsView.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Lib.OSX
{
    public abstract class BaseActionCellView : BaseCellView<BaseActionCellField>
    {
        BNSButton _btnMoveUp;
        BNSButton _btnMoveDown;
        BNSButton _btnDelete;

        /// <summary>
        /// Protected, so subclasses can reach it. It is 80 points wide and sits
        /// GetButtonsPaddingRight() points in from the content area's right edge.
        /// </summary>
        protected NSBackgroundView ButtonsView;

        /// <summary>
        /// Called through Initialize during the base constructor, before any subclass constructor
        /// body has run, so an override must not depend on state set there.
        /// </summary>
        protected abstract float GetButtonsPaddingRight();

        protected BaseActionCellView() : base()
        {
        }

        protected override void UpdateField() 
        {
            _btnMoveUp.SetImageResource(TypedField.MoveUpImageKey, TypedField.ImageAssembly);
            _btnMoveDown.SetImageResource(TypedField.MoveDownImageKey, TypedField.ImageAssembly);
            _btnDelete.SetImageResource(TypedField.DeleteImageKey, TypedField.ImageAssembly);

            _btnMoveUp.Enabled = Field.Enabled;
            _btnMoveDown.Enabled = Field.Enabled;
            _btnDelete.Enabled = Field.Enabled;
        }

        protected override void Initialize(NSBackgroundView contentView)
        {
            ButtonsView = new NSBackgroundView();
            ButtonsView.TranslatesAutoresizingMaskIntoConstraints = false;
            contentView.AddSubview(ButtonsView);
            // DefaultHeight is already set here because the base constructor assigns it before
            // calling Initialize.
            ButtonsView.AddConstraint(ConstraintFactory.StaticHeight(ButtonsView, DefaultHeight));
            
            // Right edge is content right − padding and left edge is content right − 80 − padding,
            // which gives a fixed 80-point width. With padding 10, the strip runs from 90 to 10
            // points short of the right edge.
            contentView.AddConstraints(
                ConstraintFactory.CenterY(ButtonsView, contentView),
                NSLayoutConstraint.Create(ButtonsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, -GetButtonsPaddingRight()),
                NSLayoutConstraint.Create(ButtonsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, -80 - GetButtonsPaddingRight()));

            _btnMoveUp = new BNSButton();
            _btnMoveUp.TranslatesAutoresizingMaskIntoConstraints = false;
            // The handler reads TypedField when clicked rather than now, so it fires the action of
            // whichever field is assigned at that moment.
            _btnMoveUp.Clicked += (sender, e) => Raise(TypedField.ActionMovedUp);
            ButtonsView.AddSubview(_btnMoveUp);

            _btnMoveDown = new BNSButton();
            _btnMoveDown.TranslatesAutoresizingMaskIntoConstraints = false;
            _btnMoveDown.Title = "Down";
            _btnMoveDown.Clicked += (sender, e) => Raise(TypedField.ActionMovedDown);
            ButtonsView.AddSubview(_btnMoveDown);

            _btnDelete = new BNSButton();
            _btnDelete.TranslatesAutoresizingMaskIntoConstraints = false;
            _btnDelete.Title = "Delete";
            _btnDelete.Clicked += (sender, e) => Raise(TypedField.ActionDeleted);
            ButtonsView.AddSubview(_btnDelete);

            // Used as each button's height and, in the constraints below, as its width, making
            // 25×25 buttons.
            var paddingButtons = 25f;
            _btnMoveUp.AddConstraint(ConstraintFactory.StaticHeight(_btnMoveUp, paddingButtons));
            _btnMoveDown.AddConstraint(ConstraintFactory.StaticHeight(_btnMoveDown, paddingButtons));
            _btnDelete.AddConstraint(ConstraintFactory.StaticHeight(_btnDelete, paddingButtons));
            // Buttons chain from right to left: Delete sits flush with the strip's right edge,
            // Down touches Delete's left edge, and Up touches Down's. Together they take 75 of the
            // strip's 80 points, leaving 5 free on the left.
            ButtonsView.AddConstraints(
                ConstraintFactory.CenterY(_btnDelete, ButtonsView),
                ConstraintFactory.CenterY(_btnMoveDown, ButtonsView),
                ConstraintFactory.CenterY(_btnMoveUp, ButtonsView),
                NSLayoutConstraint.Create(_btnDelete, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ButtonsView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_btnDelete, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ButtonsView, NSLayoutAttribute.Right, 1, -paddingButtons),
                NSLayoutConstraint.Create(_btnMoveDown, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _btnDelete, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_btnMoveDown, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _btnDelete, NSLayoutAttribute.Left, 1, -paddingButtons),
                NSLayoutConstraint.Create(_btnMoveUp, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _btnMoveDown, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_btnMoveUp, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _btnMoveDown, NSLayoutAttribute.Left, 1, -paddingButtons));
        }

        void Raise(Action action)
        {
            // A field may leave any action unset, and a null action makes the click do nothing.
            if (action != null)
                action();
        }
    }
}
