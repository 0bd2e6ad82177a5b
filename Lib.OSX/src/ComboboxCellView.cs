/*
 * Shows a ComboboxCellField as a title label on the left and a pop-up button on the right.
 * Initialize builds the two controls, subscribes to the pop-up menu's action notification and
 * installs the layout, including one width constraint that is kept in a field. UpdateField must
 * run after Initialize, because it copies the title, options, selection and enabled flag into
 * those controls and widens the pop-up to fit its longest option. When the user picks an item, the
 * new index is written back to the field and the field's callback is invoked. Dispose removes the
 * notification observer.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Drawing;

namespace Lib.OSX
{
    public class ComboboxCellView : BaseCellView<ComboboxCellField>
    {

        NSPopUpButton _popupButton;
        NSLabel _txtTitle;
        /// <summary>
        /// Token returned by AddObserver, kept so that Dispose can unregister the same observer.
        /// </summary>
        NSObject _observe;
		/// <summary>
		/// Places the pop-up's left edge at the content view's right edge plus Constant, so a
		/// Constant of -max leaves max points for the pop-up.
		/// </summary>
		NSLayoutConstraint _constraintWidth;

        public ComboboxCellView()
        {
        }

        #region implemented abstract members of BaseCellView

        protected override void UpdateField()
        {
            _txtTitle.StringValue = TypedField.Title;
            // The items are cleared before adding, so repeated updates replace the list instead of
            // appending to it.
            _popupButton.RemoveAllItems();
            _popupButton.AddItems(TypedField.Options);
            _popupButton.SelectItem(TypedField.SelectedIndex);

            _popupButton.Enabled = TypedField.Enabled;

			// The width starts at 195, so the pop-up is never made narrower than that, and it
			// grows when an option needs more room.
			float max = 195;
			// If Options is null this loop throws NullReferenceException.
			foreach (var item in TypedField.Options)
			{
				var sz = ControlUtils.CalculateSize(item);
				// The 33 points added to the measured text make room for the pop-up's chrome. For
				// example, a 180-point option gives 213, which is more than 195, so max becomes
				// 213 and Constant becomes -213.
				var width = sz.Width + 33;

				max = Math.Max(width, max);

			}

			_constraintWidth.Constant = -max;
			NeedsUpdateConstraints = true;

        }

        protected override void Initialize(NSBackgroundView contentView)
        {
            _txtTitle = new NSLabel(){
               TranslatesAutoresizingMaskIntoConstraints = false,
               Font = DefaultFont,
            };
            contentView.AddSubview(_txtTitle);
            _popupButton = new NSPopUpButton()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,

            };

            contentView.AddSubview(_popupButton);

            _observe = NSNotificationCenter.DefaultCenter.AddObserver(NSMenu.DidSendActionNotification, ActionChangedMenu, _popupButton.Menu);
            _txtTitle.AddConstraint(ConstraintFactory.StaticHeight(_txtTitle, 25));


			// The -200 set here only applies until the first UpdateField, which replaces it with
			// -max.
			_constraintWidth = NSLayoutConstraint.Create(_popupButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, -200);

            contentView.AddConstraints(
               ConstraintFactory.CenterY(_txtTitle, contentView),
               ConstraintFactory.CenterY(_popupButton, contentView),
               ConstraintFactory.PaddingRight(_popupButton, contentView, 0),
			   _constraintWidth,
               ConstraintFactory.PaddingRight(_txtTitle, _popupButton, -5),
               ConstraintFactory.PaddingLeft(_txtTitle, contentView, 0)

            );
        }

        /// <summary>
        /// Called when the menu sends an action. It reads the pop-up's current index into the field
        /// first, so the callback and any later reads see the same value.
        /// </summary>
        void ActionChangedMenu (NSNotification nof)
        {
            TypedField.SelectedIndex = _popupButton.IndexOfSelectedItem;
            if (TypedField.SelectedIndexChanged != null)
                TypedField.SelectedIndexChanged (TypedField.SelectedIndex);
        }

        #endregion
        protected override void Dispose(bool disposing)
        {
            // Unregisters the observer before the base disposes, so the notification center no
            // longer calls ActionChangedMenu on this view.
            NSNotificationCenter.DefaultCenter.RemoveObserver (this._observe);
            base.Dispose (disposing);
        }
    }
}
