/*
 * Shows a combobox field as a row holding its title, the selected option's text and a ">" button
 * that opens a popup list of the field's options. Initialize builds and constrains the views, and
 * UpdateField later copies the field's title, selected option and enabled state into them, so
 * Initialize must run first. Choosing a popup item writes its index back to the field, updates the
 * value label and raises the field's SelectedIndexChanged callback.
 */
using System;
using System.Linq;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Lib.OSX
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name.
	/// </summary>
	[Register ("ComboboxPopupCellView")]
	public class ComboboxPopupCellView : BaseCellView<ComboboxCellField>
	{
		private NSLabel _lbTitle;
		private NSLabel _lbValue;

		private NSButton _btnPicker;
		
		public ComboboxPopupCellView ()
		{
		}

		protected override void UpdateField ()
		{
			_lbTitle.StringValue = TypedField.Title;
			// SelectedIndex must be a valid index into Options, or this lookup throws.
			_lbValue.StringValue = TypedField.Options [TypedField.SelectedIndex];

			_btnPicker.Enabled = Field.Enabled;
		}

		protected override void Initialize (NSBackgroundView contentView)
		{
			_lbTitle = new NSLabel () {
				TranslatesAutoresizingMaskIntoConstraints = false,
			};
			_lbTitle.Font = DefaultFont;
			contentView.AddSubview (_lbTitle);

			_lbValue = new NSLabel () {
				TranslatesAutoresizingMaskIntoConstraints = false,
			};
			_lbValue.Font = DefaultFont;
			contentView.AddSubview (_lbValue);


			_btnPicker = new NSButton () {
				TranslatesAutoresizingMaskIntoConstraints = false,
				BezelStyle = NSBezelStyle.RegularSquare,
				Bordered = true,
				Title = ">",
			};

			_btnPicker.Cell.SetButtonType (NSButtonType.MomentaryPushIn);

			// The selector string must match the Action attribute on ButtonClick, or the click
			// reaches no method.
			_btnPicker.Action = new Selector ("ButtonClick:");
			_btnPicker.Target = this;
			contentView.AddSubview (_btnPicker);



			_btnPicker.AddConstraint (ConstraintFactory.StaticHeight (_btnPicker, 30));

			_lbTitle.AddConstraint (ConstraintFactory.StaticHeight (_lbTitle, 25));
			_lbTitle.AddConstraint (ConstraintFactory.StaticHeight (_lbTitle, 25));

			// All three views are centred vertically and chained horizontally from the button at
			// the right edge, through the value label, to the title.
			contentView.AddConstraints (new [] {
				ConstraintFactory.CenterY (_btnPicker, contentView),
				ConstraintFactory.PaddingRight (_btnPicker, contentView, 0),

				ConstraintFactory.CenterY (_lbValue, contentView),
				ConstraintFactory.PaddingRight (_lbValue, _btnPicker, 35),

				ConstraintFactory.PaddingLeft (_lbTitle, contentView, 0),
				ConstraintFactory.PaddingRight (_lbTitle, _lbValue, 10),

				ConstraintFactory.CenterY (_lbTitle, contentView),
			});
		}

		[Action ("ButtonClick:")]
		public async void ButtonClick (NSObject sender)
		{
			// The key window is the fallback when the cell is not in a window; with neither, the
			// click does nothing.
			var window = this.Window;
			if (window == null) {
				window = NSApplication.SharedApplication.KeyWindow;
			}

			if (window == null) {
				return;
			}
			
			// Each item stores its option index as its value, so Options ["A","B"] yields (A,0)
			// and (B,1), and picking B sets SelectedIndex to 1.
			var items = TypedField.Options.Select ((o, i) => new PopupListItem (o, i, null)).ToArray ();
			var controller = new PopupListSelectorViewController () {
				Title = TypedField.Title,
				Items = items,
			};

			var c = controller;

			c.SetHeaderColor (TypedField.TintColor);

			var item = await c.ShowAsync (window);
			// A null result leaves the label, the index and the callback untouched.
			if (item != null) {
				_lbValue.StringValue = item.Text;
				TypedField.SelectedIndex = (int)item.Value;

				if (TypedField.SelectedIndexChanged != null) {
					TypedField.SelectedIndexChanged (TypedField.SelectedIndex);
				}
			}
		}
	}
}
