/*
 * Pairs a boolean data field with a cell view that shows its title beside a switch and keeps the
 * two in step. UpdateField pushes the field's title, tint, value and enabled state into the
 * controls, and the switch's change handler writes the new state back into the field before
 * invoking the field's callback.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
	/// <summary>
	/// Boolean cell field.
	/// </summary>
	public class BooleanCellField : BaseCellField
	{
		public BooleanCellField()
		{		
		}

		/// <summary>
		/// Current switch state; the view writes it when the user toggles and reads it in
		/// UpdateField.
		/// </summary>
		public bool Value { get; set;}
		/// <summary>
		/// Optional callback invoked with the new state after Value has been updated; when it is
		/// null, no notification is sent.
		/// </summary>
		public Action<bool> ActionValueChanged { get; set; }
	}

	/// <summary>
	/// Boolean cell view.
	/// </summary>
	public class BooleanCellView : BaseCellView<BooleanCellField>
	{
		NSLabel _txtTitle;
		CASwitchView _switchView;

		public BooleanCellView()
		{
		}

		protected override void UpdateField ()
		{
			_txtTitle.StringValue = TypedField.Title;

			_switchView.TintColor = TypedField.TintColor;
			_switchView.On = TypedField.Value;
			_switchView.IsEnabled = Field.Enabled;
		}

		protected override void Initialize (NSBackgroundView contentView)
		{
			_txtTitle = new NSLabel () {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = DefaultFont				
			};
			contentView.AddSubview (_txtTitle);

			_txtTitle.AddConstraint (ConstraintFactory.StaticHeight (_txtTitle, 25f));

			_switchView = new CASwitchView () {
				TranslatesAutoresizingMaskIntoConstraints = false,
			};
			_switchView.OnChanged += HandleSwitchViewChanged;
			contentView.AddSubview (_switchView);

			_switchView.AddConstraint (ConstraintFactory.StaticHeight (_switchView, 25f));

			// The switch's left edge sits 50 points left of the container's right edge and its
			// right edge is pinned there, so the switch is 50 points wide; the label runs from 5
			// points in on the left to 5 points before the switch.
			contentView.AddConstraints (new []
				{
					ConstraintFactory.CenterY(_switchView, contentView),
					ConstraintFactory.PaddingRight(_switchView, contentView, 0),
					NSLayoutConstraint.Create(_switchView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1f, -50f),

					ConstraintFactory.CenterY(_txtTitle, contentView),
					ConstraintFactory.PaddingLeft(_txtTitle, contentView, 5),
					NSLayoutConstraint.Create(_txtTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _switchView, NSLayoutAttribute.Left, 1f, -5),
				});
		}

		void HandleSwitchViewChanged (object sender, EventArgs e)
		{
			TypedField.Value = _switchView.On;
			if (TypedField.ActionValueChanged != null) {
				TypedField.ActionValueChanged (TypedField.Value);
			}
		}
	}
}
