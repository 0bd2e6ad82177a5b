/*
 * Shows the accounting systems option as a table with four columns, one row per entry in the field
 * view model's Items array. The view owns one TableViewSource. Assigning a view model, or a
 * "Value" property change, hands the view model to that source, which copies the Items reference,
 * and then the table reloads. For each cell, the source builds a new cell view model. Its setter
 * closures write edits straight back to the row's item model, and its commands call the field view
 * model's edit, move and delete methods. The source is attached in AwakeFromNib, so the table has
 * no rows until the nib has loaded.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using System.ComponentModel;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("AccountingSystemsFieldView")]
    public class AccountingSystemsFieldView : OptFieldView
    {
        /// <summary>
        /// Created with the view, not in AwakeFromNib, so SetViewModel can fill it even if it runs
        /// before the outlets are connected.
        /// </summary>
        readonly TableViewSource _source = new TableViewSource();
        public AccountingSystemsFieldView()
        {
        }

        /// <summary>
        /// Rows show no selection highlight, and the uniform style spreads width changes evenly
        /// across every column. Attaching Source is what starts the row count and cell callbacks.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            TableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
            TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;

            TableView.Source = _source;
        }

        protected override void SetViewModel(OptFieldViewModel value)
        {
            base.SetViewModel(value);
            // Reloads after base has stored the value, so the cast in ReloadTable sees the new
            // view model.
            ReloadTable();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // Only "Value" rebuilds the rows, because the source keeps a copy of Items taken when
            // its ViewModel was assigned. Other property changes leave the table as it was.
            if (e.PropertyName == "Value")
            {
                ReloadTable();
            }
        }

        void ReloadTable()
        {
            // A null view model casts without error and gives the source an empty table.
            _source.ViewModel = (AccountingSystemsFieldViewModel)ViewModel;
            // TableView is null until the outlet is connected. The source still keeps the view
            // model, so the table shows it once AwakeFromNib attaches the source.
            if (TableView != null)
            {
                TableView.ReloadData();
            }
        }

        [Outlet]
        DisableVerticalScrollView ScrollView { get; set; }

        [Outlet]
        NSTableView TableView { get; set; }

        /// <summary>
        /// Disposes the native outlet wrappers and clears them, so a later ReloadTable skips the
        /// reload.
        /// </summary>
        void ReleaseDesignerOutlets()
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

        class TableViewSource : NSTableViewSource
        {
            /// <summary>
            /// These must match the column identifiers set in the nib. The same identifier is both
            /// the cell reuse key and the switch label.
            /// </summary>
            const string NameCol = "Name";
            const string DocumentCol = "Document";
            const string DescriptionsCol = "Descriptions";
            const string ActionsCol = "Actions";

            AccountingSystemsFieldViewModel  _viewModel;
            /// <summary>
            /// A copy of the Items reference, refreshed only when ViewModel is assigned.
            /// </summary>
            AccountingSystemViewModel[] _items = null;

            public TableViewSource()
            {
            }

            public AccountingSystemsFieldViewModel ViewModel
            {
                get
                {
                    return _viewModel;
                }
                set
                {
                    _viewModel = value;
                    _items = _viewModel == null ? null : _viewModel.Items;
                }
            }

            public override int GetRowCount(NSTableView tableView)
            {
                // With no view model the table has zero rows.
                return _items == null ? 0 : _items.Length;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
            {
                // MakeView returns a reusable cell stored under the column identifier, or null if
                // there is none yet. Each case then creates its own cell type and tags it with
                // that identifier so it can be reused next time.
                var cell = (OptFieldCellView)tableView.MakeView(tableColumn.Identifier, this);
                var itemModel = _items[row];
                switch (tableColumn.Identifier)
                {
                    case NameCol:
                        if (cell == null)
                        {
                            cell = new OptTextFieldCellView()
                            {
                                Identifier = tableColumn.Identifier,
                            };
                        }
                        // The cell passes its edited value to the closure, which casts it to
                        // string, stores it on this row's item model and returns it. Read-only
                        // items pass IsReadOnly through to the cell.
                        cell.ViewModel = new OptFieldCellViewModel(itemModel.Name,
                            value =>
                            {
                                var strValue = (string)value;
                                itemModel.Name = strValue;
                                return strValue;
                            },
                            null,
                            itemModel.IsReadOnly,
                            true);
                        return cell;
                    case DocumentCol:
                        if (cell == null)
                        {
                            cell = new OptPopupSelectDocumentCellView()
                            {
                                Identifier = tableColumn.Identifier,
                                IsWordFile = false,
                            };
                        }
                        // Convert.ToInt32 accepts whatever the document popup supplies: a boxed 7
                        // or the string "7" both become 7, and null becomes 0. The label names the
                        // row, so an item named "Ledger" reads "Accounting Systems - Ledger".
                        cell.ViewModel = new OptFieldCellViewModel(itemModel.RelatedDocumentId,
                            value =>
                            {
                                var intValue = Convert.ToInt32(value);
                                itemModel.RelatedDocumentId = intValue;
                                return intValue;
                            },
                            itemModel.IsEnabled)
                        {
                            Label = "Accounting Systems - " + itemModel.Name,
                        };
                        return cell;
                    case DescriptionsCol:
                        // Copied to a local so that EditItem runs on the view model that was
                        // current when the cell was built.
                        var descriptionsViewModel = ViewModel;
                        if (cell == null)
                        {
                            cell = new OptEditDescriptionCellView()
                            {
                                Identifier = tableColumn.Identifier,
                            };
                        }
                        // This cell model has no bound value, only the edit command and the
                        // enabled state.
                        cell.ViewModel = new OptFieldCellViewModel()
                        {
                            DoCommand = new Lib.OSX.CACommand(delegate () { descriptionsViewModel.EditItem(itemModel); }),
                            IsEnabled = itemModel.IsEnabled,
                        };
                        return cell;
                    case ActionsCol:
                        // Move and delete act on the list, so they go through the field view model
                        // and are passed the row's item.
                        var actionsViewModel = ViewModel;
                        if (cell == null)
                        {
                            cell = new OptActionsVMoveDeleteCellView()
                            {
                                Identifier = tableColumn.Identifier,
                            };
                        }
                        cell.ViewModel = new OptFieldCellViewModel()
                        {
                            MoveUpCommand = new Lib.OSX.CACommand(delegate () { actionsViewModel.MoveItemUp(itemModel); }),
                            MoveDownCommand = new Lib.OSX.CACommand(delegate () { actionsViewModel.MoveItemDown(itemModel); }),
                            DeleteCommand = new Lib.OSX.CACommand(delegate () { actionsViewModel.DeleteItem(itemModel); }),
                            IsEnabled = itemModel.IsEnabled,
                        };
                        return cell;
                    default:
                        // A column whose identifier is not listed here gets no view.
                        return null;
                }
            }

            public override float GetRowHeight(NSTableView tableView, int row)
            {
                // Each item model supplies its own height, so rows can differ in height.
                return _items[row].RowHeight;
            }
        }
    }
}
