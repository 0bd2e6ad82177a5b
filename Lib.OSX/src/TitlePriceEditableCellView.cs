/*
 * Edits a title and a price in one row, with a currency label drawn at the right end of the price
 * field. Initialize builds the two text fields and the label, and lays them out relative to
 * ButtonsView, which is created by base.Initialize. UpdateField fills in the values, enables or
 * disables the controls, and changes one constraint so the currency label's width fits its symbol.
 * Edits only raise the field's ActionTitleChanged and ActionPriceChanged callbacks. Neither
 * handler stores the edited value in the field.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;

namespace Lib.OSX
{
	public class TitlePriceEditableCellView : BaseActionCellView
	{


		NSTextField _txtTitle;
		NSTextField _txtPrice;
		NSLabel _txtCurrency;
		/// <summary>
		/// Currency label's left-edge constraint. UpdateField rewrites its Constant to fit the
		/// symbol's text.
		/// </summary>
		NSLayoutConstraint _csCur;



		public TitlePriceEditableCellView()
        {
		}


		#region implemented abstract members of BaseCellView
		protected override float GetButtonsPaddingRight()
		{
			return 0;
		}

		protected override void Initialize(NSBackgroundView contentView)
		{
            base.Initialize(contentView);

            var font = NSFont.SystemFontOfSize(13);

			_txtTitle = new NSTextField()
			{
                TranslatesAutoresizingMaskIntoConstraints = false,
                Bezeled = true,
                BezelStyle = NSTextFieldBezelStyle.Rounded,
                Font = font
			};
            _txtTitle.Changed += HandleTxtTitleChanged;
			contentView.AddSubview(_txtTitle);
			_txtTitle.AddConstraint(ConstraintFactory.StaticHeight(_txtTitle, 25));

			_txtPrice = new NSTextField()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Bezeled = true,
                BezelStyle = NSTextFieldBezelStyle.Rounded,
                Font = font
			};
			_txtPrice.TranslatesAutoresizingMaskIntoConstraints = false;
			_txtPrice.Changed += HandleTxtPriceChanged;
			contentView.AddSubview(_txtPrice);
			_txtPrice.AddConstraint(ConstraintFactory.StaticHeight(_txtPrice, 25));
			_txtPrice.Alignment = NSTextAlignment.Left;


			_txtCurrency = new NSLabel(){
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = NSFont.SystemFontOfSize(13.0f),
				BackgroundColor = NSColor.Clear,
			};
			contentView.AddSubview(_txtCurrency);
			_txtCurrency.AddConstraint(ConstraintFactory.StaticHeight(_txtCurrency, 18));

			_csCur = NSLayoutConstraint.Create(
					_txtCurrency, 
					NSLayoutAttribute.Left, 
					NSLayoutRelation.Equal, 
					_txtPrice,
					NSLayoutAttribute.Right, 
					1, 
					-20);

			// The price field spans from 0.8 of ButtonsView's left position to 5 points short of
			// it. For example, with ButtonsView.Left at 300, it spans 240 to 295. The title runs
			// from 40 points in to 5 points before the price field.
			contentView.AddConstraints(
				ConstraintFactory.CenterY(_txtTitle, contentView),
                ConstraintFactory.CenterY(_txtPrice, contentView),
				ConstraintFactory.CenterY(_txtCurrency, contentView),
				NSLayoutConstraint.Create(_txtPrice, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ButtonsView, NSLayoutAttribute.Left, 1, -5),
				NSLayoutConstraint.Create(_txtPrice, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ButtonsView, NSLayoutAttribute.Left,  0.8f, 0),
				NSLayoutConstraint.Create(_txtCurrency, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _txtPrice, NSLayoutAttribute.Right, 1, -5),
				_csCur,
                NSLayoutConstraint.Create (_txtTitle, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _txtPrice, NSLayoutAttribute.Left, 1, -5),
				NSLayoutConstraint.Create(_txtTitle, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left, 1, 40)
			);
		}

		protected override void UpdateField()
		{
            base.UpdateField();
			_txtTitle.StringValue = TypedField.Title;
            _txtTitle.ToolTip = TypedField.Title;
			// The casts to TitlePriceEditableCellField throw InvalidCastException if the field is
			// of another type.
			_txtPrice.StringValue = NumberHelpers.Format(((TitlePriceEditableCellField)Field).Price);
			_txtCurrency.StringValue = ((TitlePriceEditableCellField)Field).CurrencySymbol;

			ControlUtils.EnableTextField(_txtTitle, TypedField.Enabled, false);
			ControlUtils.EnableTextField(_txtPrice, TypedField.Enabled, false);
			ControlUtils.EnableTextField(_txtCurrency, TypedField.Enabled, false);

			// The label's left edge is placed w+8 points left of the price field's right edge, and
			// its right edge 5 points left of it, giving a width of w+3. For example, a 10-point
			// symbol makes Constant -18.
			float w = ControlUtils.CalculateSize(_txtCurrency.StringValue).Width;

			_csCur.Constant = -(w + 8);
		}

		#endregion

		/// <summary>
		/// Only the callback receives the new title. TypedField.Title keeps its old value until
		/// someone else updates it.
		/// </summary>
		void HandleTxtTitleChanged (object sender, EventArgs e)
		{
			if (TypedField.ActionTitleChanged != null)
				TypedField.ActionTitleChanged(_txtTitle.StringValue);
		}

		void HandleTxtPriceChanged (object sender, EventArgs e)
		{
			// Parses the text on every change through DisplayUtils.ParsePrice, passing 0 as the
			// second argument, and forwards the result to ActionPriceChanged.
			var price = DisplayUtils.ParsePrice(_txtPrice.StringValue, 0);
			var tf = Field as TitlePriceEditableCellField;
			if (tf.ActionPriceChanged != null)
				tf.ActionPriceChanged(price);
		}
	}
}
