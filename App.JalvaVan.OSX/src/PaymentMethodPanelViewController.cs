/*
 * Two-row table that lets the user choose Monthly or Up Front payment and reports the choice
 * through the callback passed to the constructor. Row 0 maps to Monthly and any other selection
 * maps to UpFront. Populate selects the row for a given method with the change handler detached,
 * so a programmatic selection does not fire the callback. It then re-attaches the handler and sets
 * whether the table can be edited.
 */
using MonoMac.Foundation;
using System;
using System.CodeDom.Compiler;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
namespace App.JalvaVan.OSX
{
    [Register ("PaymentMethodPanelViewController")]
    public partial class PaymentMethodPanelViewController : CANibViewController
    {
        readonly Action<PaymentMethod> _selectionDidChangedAction;

        TableViewSource _tableSource;

        public PaymentMethodPanelViewController (Action<PaymentMethod> selectionDidChanged) : base (typeof(PaymentMethodPanelView), null) {
            _selectionDidChangedAction = selectionDidChanged;
        }
            
        public override void AwakeFromNib ()
        {            
            base.AwakeFromNib ();
            _tableSource = new TableViewSource ();            
            TableView.Source = _tableSource;
            // Every selection change is allowed, and the same rule is set again on each move to a
            // window.
            TableView.SelectionShouldChange = (tableView) => true;
        }

        public override void ViewDidMoveToWindow (NSView view)
        {
            base.ViewDidMoveToWindow (view);

            TableView.SelectionShouldChange = (tableView) => true;
            // Removing the handler first prevents double subscription, and it is re-attached only
            // while the view is in a window.
            TableView.SelectionDidChange -= TableViewSelectionDidChange;
            if (View.Window != null) {
                TableView.SelectionDidChange += TableViewSelectionDidChange;
            }
        }

        void TableViewSelectionDidChange (object sender, EventArgs e) {
            // Any row other than 0 counts as UpFront. For example, with no selection NSTableView
            // reports -1, which also yields UpFront.
            var paymentMethod = TableView.SelectedRow == 0 ? PaymentMethod.Monthly : PaymentMethod.UpFront;
            _selectionDidChangedAction (paymentMethod);
        }

        public void Populate (PaymentMethod paymentMethod, bool editable) {
            TableView.SelectionDidChange -= TableViewSelectionDidChange;
            if (paymentMethod == PaymentMethod.Monthly) {
                TableView.SelectRow(0, false);
                TableView.DeselectRow(1);
            } else {
                TableView.DeselectRow(0);
                TableView.SelectRow(1, false);
            }

            // A remove followed by an add leaves exactly one subscription, even when the view is
            // not yet in a window.
            TableView.SelectionDidChange += TableViewSelectionDidChange;
            TableView.Enabled = editable;
            TableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.SourceList;
        }

        public class TableViewSource : NSTableViewSource {
            public override int GetRowCount (NSTableView tableView) {
                // The row count is fixed at two: row 0 is Monthly and row 1 is Up Front, matching
                // the selection handler's mapping.
                return 2;
            }

            /// <summary>
            /// The column is ignored, and every row other than 0 shows "Up Front".
            /// </summary>
            public override NSObject GetObjectValue (NSTableView tableView, NSTableColumn tableColumn, int row) {
                if (row == 0) {
                    return new NSString ("Monthly");
                }
                return new NSString ("Up Front");
            }
        }


        public enum PaymentMethod {
            Monthly,
            UpFront
        }
    }
}
