/*
 * Shows the business-type list as a view-based table with one row per row view model and columns
 * for name, base figure, audit flag, minimum fee, FPA text and row actions. Setting the view model
 * and every Value notification call ReloadTable, which hands the current list model to a private
 * table source and reloads the table. The source builds each cell with an OptFieldCellViewModel
 * whose setter lambda writes the edited value into the row view model. The actions column calls
 * back into the list model, whose add, move and delete methods replace Items and raise the value
 * change that brings the table back here.
 */
using System;

using App.JalvaVan.Common.Externals;

using Lib.Common;
using Lib.OSX;
using Lib.OSX.AppCore;

using MonoMac.AppKit;
using MonoMac.Foundation;

using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using System.ComponentModel;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, so the nib can create
    /// it.
    /// </summary>
    [Register("BusinessTypesFieldView")]
    public class BusinessTypesFieldView
        : OptFieldView
    {
        /// <summary>
        /// Each constant is compared with a column's Identifier in GetViewForItem to choose the
        /// cell type and the bound property.
        /// </summary>
        private const string BusinessTypeCol = "BusinessType";
        private const string BaseFigureCol = "BaseFigure";
        private const string AuditCol = "Audit";
        private const string MinimumFeeCol = "MinimumFee";
        private const string FPATextCol = "FPAText";
        private const string ActionsCol = "Actions";

        public BusinessTypesFieldView()
        {
        }
        /// <summary>
        /// The TableView outlet is only connected once the nib has loaded, so table setup waits for
        /// this override.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // without highlight (no color change when select)
            TableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
            // Reverse resizes columns starting from the last one when the table's width changes.
            TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Reverse;            
            // The source is set up once here; ReloadTable only swaps its view model.
            TableView.Source = _source;
        }
        /// <summary>
        /// The base call runs first so that ReloadTable reads the new ViewModel. If this runs
        /// before AwakeFromNib, TableView is still null: the source keeps the model and is attached
        /// later.
        /// </summary>
        protected override void SetViewModel(OptFieldViewModel value)
        {
            base.SetViewModel(value);
            ReloadTable();
        }
        /// <summary>
        /// RowHeight notifications from the list model do not reach the reload.
        /// </summary>
        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // A Value change means rows were added, moved or removed, so the table is rebuilt.
            if (e.PropertyName == "Value")
                ReloadTable();
        }
        /// <summary>
        /// A view model of any other OptFieldViewModel type makes the cast throw. A null one leaves
        /// the source with zero rows.
        /// </summary>
        void ReloadTable()
        {
            // The source keeps its own reference to Items, so it must be reassigned whenever the
            // array is replaced.
            _source.ViewModel = (BusinessTypesFieldViewModel)ViewModel;
            if (TableView != null)
                TableView.ReloadData();
        }

        /// <summary>
        /// The source is created with the view, so it exists for both AwakeFromNib and
        /// SetViewModel, whichever runs first.
        /// </summary>
        private readonly TableViewSource _source = new TableViewSource();
        /// <summary>
        /// Supplies the row count, the cell views and the row heights from the cached Items array.
        /// </summary>
        private class TableViewSource : NSTableViewSource
        {
            #region fields
            private BusinessTypesFieldViewModel _viewModel;
            private BusinessTypeViewModel[] _items;
            #endregion
            #region ViewModel
            public BusinessTypesFieldViewModel ViewModel
            {
                get { return _viewModel; }
                set
                {
                    _viewModel = value;
                    // Taken from Items at assignment time; after a later replacement this array is
                    // stale until ViewModel is set again.
                    _items = _viewModel != null ? _viewModel.Items : null;
                }
            }
            #endregion
            #region CodeGetRowCount
            /// <summary>
            /// With no view model, or a list whose options had no business types, the table shows
            /// no rows.
            /// </summary>
            public override int GetRowCount(NSTableView tableView)
            {
                return (_items != null)
                    ? _items.Length
                    : 0;
            }
            #endregion
            #region GetViewForItem
            /// <summary>
            /// A fresh cell and cell view model are built on each call. Each cell's enabled or
            /// read-only state is copied from the row at that moment.
            /// </summary>
            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
            {
                // The made view is replaced in every known column; only the identifier is used
                // from it.
                var cellView = (OptFieldCellView)tableView.MakeView(tableColumn.Identifier, this);
                // The table only asks for rows below GetRowCount, so row indexes _items within
                // range.
                var itemModel = _items[row];
                // Column identifiers must match the nib's column identifiers, or the default case
                // returns null and the cell stays empty.
                switch (tableColumn.Identifier)
                {
                    case BusinessTypeCol:
                        cellView = new OptTextFieldCellView() { Identifier = tableColumn.Identifier };
                        cellView.ViewModel = new OptFieldCellViewModel(itemModel.Name,
                            value =>
                            {
                                // Convert.ToString turns a null object into an empty string, so
                                // Name is set to "" rather than null.
                                var stringValue = Convert.ToString(value);
                                itemModel.Name = stringValue;
                                return stringValue;
                            },
                            readOnly: itemModel.IsReadOnly);
                        return cellView;

                    case BaseFigureCol:
                        cellView = new OptTextFieldRectCellView() { Identifier = tableColumn.Identifier };
                        cellView.ViewModel = new OptFieldCellViewModel(itemModel.BaseFigure,
                            value =>
                            {
                                // The edited text is parsed as a double and stored, so typing
                                // "12.5" sets BaseFigure to 12.5 and returns that number to the
                                // cell.
                                var doubleValue = Convert.ToDouble(value);
                                itemModel.BaseFigure = doubleValue;
                                return doubleValue;
                            },
                            validateFunc: ConvertUtils.CanConvertToDouble,
                            readOnly: itemModel.IsReadOnly);
                        return cellView;

                    case AuditCol:
                        cellView = new OptCheckBoxCellView() { Identifier = tableColumn.Identifier };
                        // Checkbox uses IsEnabled, not IsReadOnly, to block edits.
                        cellView.ViewModel = new OptFieldCellViewModel(itemModel.IsAuditRequired,
                            value =>
                            {
                                // Convert.ToBoolean accepts the checkbox's boxed value, so a
                                // checked box stores true in IsAuditRequired.
                                var boolValue = Convert.ToBoolean(value);
                                itemModel.IsAuditRequired = boolValue;
                                return boolValue;
                            },
                            isEnabled: itemModel.IsEnabled);
                        return cellView;

                    case MinimumFeeCol:
                        cellView = new OptTextFieldRectCellView() { Identifier = tableColumn.Identifier };
                        cellView.ViewModel = new OptFieldCellViewModel(itemModel.MinimumFee,
                            value =>
                            {
                                var doubleValue = Convert.ToDouble(value);
                                itemModel.MinimumFee = doubleValue;
                                return doubleValue;
                            },
                            validateFunc: ConvertUtils.CanConvertToDouble,
                            readOnly: itemModel.IsReadOnly);
                        return cellView;

                    case FPATextCol:
                        cellView = new OptTextFieldRectCellView() { Identifier = tableColumn.Identifier };
                        // No validator is passed, and read-only is applied
                        // afterwards from the row.
                        cellView.ViewModel = new OptFieldCellViewModel(itemModel.FPAText,
                            value =>
                            {
                                var stringValue = Convert.ToString(value);
                                itemModel.FPAText = stringValue;
                                return stringValue;
                            },
                            null,
                            readOnly: false)
                            {
                                IsReadOnly = itemModel.IsReadOnly,
                            };
                        return cellView;

                    // Move and delete replace or reorder the array held in the list model, and the
                    // resulting Value change rebuilds these cells.
                    case ActionsCol:
                        // Commands capture the list and the row so move and delete act on that
                        // row.
                        var itemSource = ViewModel;
                        // itemSource and itemModel are captured when the cell is made, so the
                        // buttons act on the list model that was current when the table was last
                        // reloaded.
                        cellView = new OptActionsVMoveDeleteCellView() { Identifier = tableColumn.Identifier };
                        cellView.ViewModel = new OptFieldCellViewModel
                        {
                            MoveUpCommand = new CACommand(() => itemSource.MoveItemUp(itemModel)),
                            MoveDownCommand = new CACommand(() => itemSource.MoveItemDown(itemModel)),
                            DeleteCommand = new CACommand(() => itemSource.DeleteItem(itemModel)),
                            IsEnabled = itemModel.IsEnabled,
                        };
                        return cellView;

                    default:
                        return null;
                }
            }
            public override float GetRowHeight(NSTableView tableView, int row)
            {
                // Every row currently reports 70, matching the list's height sum.
                return _items[row].RowHeight;
            }
            #endregion
        }

        #region NibDesigner
        /// <summary>
        /// Disposes and clears both outlets. Once TableView is null, ReloadTable still updates the
        /// source but skips ReloadData.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ScrollView != null)
            {
                ScrollView.Dispose();
                ScrollView = null;
            }
            if (TableView != null)
            {
                TableView.Dispose();
                TableView = null;
            }
        }
        /// <summary>
        /// Outlet binds the property to the connection of the same name in the nib when it loads.
        /// </summary>
        [Outlet]
        NSScrollView ScrollView { get; set; }
        [Outlet]
        NSTableView TableView { get; set; }
        #endregion
    }
}
