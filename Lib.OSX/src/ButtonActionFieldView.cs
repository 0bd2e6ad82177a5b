/*
 * Shows a ButtonActionField as a table row. LoadContentView builds the labels, the button and the
 * bottom rule with auto layout. OnBindField fills them from the bound field, and
 * OnFieldPropertyChanged refreshes only the control whose property changed. A click goes back to
 * the field through PerformAction, which decides whether the action runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	/// <summary>
	/// Row view for a ButtonActionField, built in code: title and description on the left, the
	/// button on the right.
	/// </summary>
	[Register("ButtonActionFieldView")]
	public class ButtonActionFieldView : BaseFieldView
	{
		/// <summary>
		/// Fixed button width. The title and description get whatever width is left between the
		/// 20-point left margin and a point 10 points before the button.
		/// </summary>
		const float ButtonWidth = 170;

		public ButtonActionFieldView()
		{
		}

		public ButtonActionFieldView(IntPtr handle) : base(handle)
		{
		}

		public static ButtonActionFieldView Create()
		{
			return new ButtonActionFieldView();
		}

		public NSTextField TextFieldDescription { get; private set; }

		public BNSButton ButtonAction { get; private set; }

		/// <summary>
		/// There is no interface file: the content view and its controls are made here.
		/// </summary>
		protected override void LoadContentView()
		{
			// Made at the current bounds. The controls inside are placed only by the constraints
			// added below, which is why TranslatesAutoresizingMaskIntoConstraints is off on each
			// of them.
			var contentView = new NSView(Bounds);

			TextFieldTitle = new NSLabel {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = NSFont.BoldSystemFontOfSize(13f),
				BackgroundColor = NSColor.Clear
			};
			contentView.AddSubview(TextFieldTitle);

			TextFieldDescription = new NSLabel {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = PlatformUtils.DefaultFont(),
				TextColor = NSColor.FromWhite(0.4f, 1f),
				BackgroundColor = NSColor.Clear
			};
			contentView.AddSubview(TextFieldDescription);

			ButtonAction = new BNSButton { TranslatesAutoresizingMaskIntoConstraints = false };
			ButtonAction.Clicked += OnButtonActionClicked;
			contentView.AddSubview(ButtonAction);
			// The button is pinned to 170 by 30 points, and the constraints below centre it
			// vertically 20 points from the right edge.
			ButtonAction.AddConstraints(ConstraintFactory.StaticSize(ButtonAction, ButtonWidth, 30));

			ViewBottomLine = new CABackgroundColorView {
				TranslatesAutoresizingMaskIntoConstraints = false,
				BackgroundColor = NSColor.FromWhite(0f, 0.1f)
			};
			contentView.AddSubview(ViewBottomLine);
			// A half-point rule at 10% black, stretched edge to edge along the bottom of the row.
			ViewBottomLine.AddConstraint(ConstraintFactory.StaticHeight(ViewBottomLine, 0.5f));

			// Vertical chain: the title sits 15 points below the top, and the description 5 below
			// the title and 10 above the bottom, so the row's height follows the two texts.
			contentView.AddConstraints(
				ConstraintFactory.CenterY(ButtonAction, contentView),
				ConstraintFactory.PaddingRight(ButtonAction, contentView, 20),
				ConstraintFactory.PaddingLeft(TextFieldTitle, contentView, 20),
				ConstraintFactory.PaddingTop(TextFieldTitle, contentView, 15),
				NSLayoutConstraint.Create(TextFieldTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ButtonAction, NSLayoutAttribute.Left, 1, -10),
				ConstraintFactory.PaddingLeft(TextFieldDescription, contentView, 20),
				NSLayoutConstraint.Create(TextFieldDescription, NSLayoutAttribute.Top, NSLayoutRelation.Equal, TextFieldTitle, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(TextFieldDescription, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ButtonAction, NSLayoutAttribute.Left, 1, -10),
				ConstraintFactory.PaddingBottom(TextFieldDescription, contentView, 10),
				ConstraintFactory.PaddingLeft(ViewBottomLine, contentView, 0),
				ConstraintFactory.PaddingRight(ViewBottomLine, contentView, 0),
				ConstraintFactory.PaddingBottom(ViewBottomLine, contentView, 0));

			ContentView = contentView;
		}

		protected override void OnBindField()
		{
			base.OnBindField();
			UpdateDescription();
			UpdateButton();
		}

		protected override void OnFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnFieldPropertyChanged(sender, e);
			// With no field bound there is nothing to read, and the update methods would
			// dereference null.
			if (Field == null)
				return;
			if (e.PropertyName == ButtonActionField.DescriptionProperty) {
				UpdateDescription();
			}
			if (e.PropertyName == ButtonActionField.ButtonTitleProperty) {
				UpdateButton();
			}
		}

		private void UpdateDescription()
		{
			// Hard cast: a bound field of any other type throws InvalidCastException, and a null
			// description shows as empty.
			TextFieldDescription.StringValue = ((ButtonActionField)Field).Description ?? string.Empty;
		}

		private void UpdateButton()
		{
			var field = (ButtonActionField)Field;
			// The old content is cleared before UpdateRoundBorder redraws the button with the
			// current title and tint.
			ButtonAction.Clear();
			ButtonAction.UpdateRoundBorder(field.ButtonTitle ?? string.Empty, field.TintColor, 5f);
			// Any format other than Enabled greys the button out; PerformAction checks the same
			// condition again before running the action.
			ButtonAction.Enabled = field.Format == ViewModelField.FieldFormat.Enabled;
		}

		private void OnButtonActionClicked(object sender, NSEvent e)
		{
			var field = Field as ButtonActionField;
			if (field != null) {
				// The `as` cast lets a click with no ButtonActionField bound pass silently.
				field.PerformAction();
			}
		}
	}
}
