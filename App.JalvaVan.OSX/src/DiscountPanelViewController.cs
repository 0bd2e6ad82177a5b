/*
 * Shows a SetItem's discount in a combo box and its actual price after a currency symbol. A newly
 * chosen numeric discount is written back to the item, and then the save action given to the
 * constructor is called. The selection handler is attached only while the view is in a window and
 * is detached while Populate fills the controls.
 */
using System;

using App.JalvaVan.Common.Externals;

using Lib.OSX;
using Lib.OSX.AppCore;

using MonoMac.AppKit;
using MonoMac.Foundation;

namespace App.JalvaVan.OSX
{
    [Register("DiscountPanelViewController")]
    public class DiscountPanelViewController : CANibViewController
    {
        #region Constructors

        SetItem _item;
        private readonly Action _persistChangesAction;

        public DiscountPanelViewController(Action persistChangesAction)
            : base(typeof(DiscountPanelView), null)
        {
            _persistChangesAction = persistChangesAction;
        }

        [Outlet]
        private NSComboBox ComboboxDiscount { get; set; }

        [Outlet]
        private NSTextField TextFieldActualPrice { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (ComboboxDiscount != null)
            {
                ComboboxDiscount.Dispose();
                ComboboxDiscount = null;
            }

            if (TextFieldActualPrice != null)
            {
                TextFieldActualPrice.Dispose();
                TextFieldActualPrice = null;
            }
        }

        #endregion

        /// <summary>
        /// Detaching the handler first and reattaching it last also keeps repeated Populate calls
        /// from subscribing it twice. The combo box is enabled only for a selected item in Table
        /// format.
        /// </summary>
        public void Populate(SetItem item, string currencySymbol)
        {
            _item = item;
            ComboboxDiscount.SelectionChanged -= OnComboboxDiscountSelectionChanged;
            ComboboxDiscount.Enabled = item.Selected && item.Format == SetItem.SetItemFormat.Table;
            ComboboxDiscount.StringValue = item.Discount.ToString();
            TextFieldActualPrice.StringValue = currencySymbol + " " + item.ActualPrice;
            ComboboxDiscount.SelectionChanged += OnComboboxDiscountSelectionChanged;
        }

        #region Overrides

        public override void ViewDidMoveToWindow(NSView view)
        {
            base.ViewDidMoveToWindow(view);

            ComboboxDiscount.SelectionChanged -= OnComboboxDiscountSelectionChanged;
            if (View.Window != null)
                ComboboxDiscount.SelectionChanged += OnComboboxDiscountSelectionChanged;
        }

        #endregion

        /// <summary>
        /// Ignores an unselected item, a missing selection and any entry that does not parse as an
        /// integer. Example: choosing "15" sets Discount to 15 and saves, while non-numeric text
        /// changes nothing.
        /// </summary>
        private void OnComboboxDiscountSelectionChanged(object sender, EventArgs e)
        {
            if (_item == null || !_item.Selected)
                return;

            var value = ComboboxDiscount.SelectedValue;
            if (value == null)
                return;

            var text = value.ToString();

            int n;
            if (int.TryParse(text, out n))
            {
                _item.Discount = n;
                _persistChangesAction();
            }

            value.Dispose();
       }
    }
}
