/*
 * Shows a boolean row as a title, a left caption, a switch and a right caption, laid out from the
 * right edge toward the left. UpdateField copies the labels, tint, value and enabled flag into
 * these controls. Toggling the switch writes the new value into the field first and then raises
 * ActionValueChanged.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Drawing;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
	public class ToogleBooleanCellView : BaseCellView<ToogleBooleanCellField>
	{
		NSLabel _txtTitle;
		NSLabel _txtLeft;
		NSLabel _txtRight;
		CASwitchView _switchView;


		public ToogleBooleanCellView()
		{
		}



		#region implemented abstract members of BaseCellView
		protected override void UpdateField()
		{
			_txtTitle.StringValue = TypedField.Title;
			_txtLeft.StringValue = TypedField.LeftLabel;
			_txtRight.StringValue = TypedField.RightLabel;
			_switchView.TintColor = TypedField.TintColor;
			_switchView.On = TypedField.Value;
			_switchView.IsEnabled = Field.Enabled;
		}

		protected override void Initialize(NSBackgroundView contentView)
		{
			_txtRight = new NSLabel(){
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = DefaultFont,
				Alignment = NSTextAlignment.Left,
			};
			contentView.AddSubview(_txtRight);
			_txtLeft = new NSLabel(){
				TranslatesAutoresizingMaskIntoConstraints = false,
                Font = DefaultFont,
                Alignment = NSTextAlignment.Right,
			};
			contentView.AddSubview(_txtLeft);
            _txtTitle = new NSLabel(){
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = DefaultFont,
			};
			contentView.AddSubview(_txtTitle);
			_switchView = new CASwitchView()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
			};
			_switchView.OnChanged += HandleSwitchViewChanged;
			contentView.AddSubview(_switchView);



			_txtRight.AddConstraint(ConstraintFactory.StaticHeight(_txtRight, 20));
			_txtLeft.AddConstraint(ConstraintFactory.StaticHeight(_txtLeft, 20));
			_txtTitle.AddConstraint(ConstraintFactory.StaticHeight(_txtTitle, 20));
			_switchView.AddConstraint(ConstraintFactory.StaticHeight(_switchView, 25));

			// From the right: the right caption starts 110 points from the content view's right
			// edge. The switch is 45 points wide and sits 5 points to its left. The left caption
			// is 110 points wide and sits 5 points left of the switch. The title fills the rest,
			// from 5 points in to 5 points before the left caption.
			contentView.AddConstraints(
				ConstraintFactory.CenterY(_txtRight, contentView),
				ConstraintFactory.CenterY(_switchView, contentView),
				ConstraintFactory.CenterY(_txtLeft, contentView),
				ConstraintFactory.CenterY(_txtTitle, contentView),
				ConstraintFactory.PaddingRight(_txtRight, contentView, 0),
				ConstraintFactory.PaddingLeft(_txtTitle, contentView, 5),
				NSLayoutConstraint.Create(_txtRight, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, -110),
				NSLayoutConstraint.Create(_switchView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _txtRight, NSLayoutAttribute.Left, 1, -5),
				NSLayoutConstraint.Create(_switchView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _txtRight, NSLayoutAttribute.Left, 1, -50),
				NSLayoutConstraint.Create(_txtLeft, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _switchView, NSLayoutAttribute.Left, 1, -5),
				NSLayoutConstraint.Create(_txtLeft, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _switchView, NSLayoutAttribute.Left, 1, -115),

				NSLayoutConstraint.Create(_txtTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _txtLeft, NSLayoutAttribute.Left, 1, -5)
			);


		}
		#endregion


		/// <summary>
		/// Stores the switch state in the field before the callback, so the callback argument and
		/// TypedField.Value match.
		/// </summary>
		void HandleSwitchViewChanged (object sender, EventArgs e)
		{
			TypedField.Value = _switchView.On;
			if(TypedField.ActionValueChanged!=null)
				TypedField.ActionValueChanged(TypedField.Value);
		}
	}
}
