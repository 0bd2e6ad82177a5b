/*
 * Shows the audit risk types option as a table with one row per entry in the view model's Items
 * array. The columns are name, integer value, FPA text and row actions. Setting a view model, or a
 * "Value" property change, passes it to the single TableViewSource, which keeps a copy of Items,
 * and then the table reloads. Cells are created or reused by column identifier. Edits flow back
 * through setter closures to the row's item model, while move and delete go through the field view
 * model.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using System.ComponentModel;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("AuditRiskTypesFieldView")]
    public class AuditRiskTypesFieldView : OptFieldView
    {
        /// <summary>
        /// Exists from construction, so SetViewModel can give it data before the nib outlets are
        /// set.
        /// </summary>
        readonly TableViewSource _source = new TableViewSource();
        public AuditRiskTypesFieldView()
        {
        }

        /// <summary>
        /// Hides the selection highlight, sizes columns evenly and attaches the source. Until then
        /// the table asks for no rows.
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
            // Called after base stores the value, so ReloadTable casts the new view model.
            ReloadTable();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // A "Value" change means Items may have changed, so the copy in the source is taken
            // again and the rows are rebuilt.
            if (e.PropertyName == "Value")
            {
                ReloadTable();
            }
        }

        void ReloadTable()
        {
            // The cast lets a null view model through, which leaves the table with no rows.
            _source.ViewModel = (AuditRiskTypesFieldViewModel)ViewModel;
            // The reload is skipped before the outlet is connected. The stored view model is shown
            // once the source is attached.
            if (TableView != null)
            {
                TableView.ReloadData();
            }
        }

        [Outlet]
        NSScrollView ScrollView { get; set; }

        [Outlet]
        NSTableView TableView { get; set; }

        /// <summary>
        /// Disposes the outlet wrappers and clears them, so a later reload finds no table.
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

        /// <summary>
        /// Column identifiers must match those set in the nib, because they serve both as the reuse
        /// key and as the switch labels.
        /// </summary>
        class TableViewSource : NSTableViewSource
        {
            const string NameCol = "Name";
            const string ValueCol = "Value";
            const string FPATextCol = "FPAText";
            const string ActionsCol = "Actions";

            AuditRiskTypesFieldViewModel  _viewModel;
            /// <summary>
            /// Taken from ViewModel.Items on assignment only.
            /// </summary>
            AuditRiskTypeViewModel[] _items = null;

            public TableViewSource()
            {
            }

            public AuditRiskTypesFieldViewModel ViewModel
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
                // No view model means zero rows.
                return _items == null ? 0 : _items.Length;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
            {
                // A null result means no reusable cell exists for this column yet, so each branch
                // builds one and sets its Identifier for later reuse.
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
                        // The closure stores the edited text on this row's item model and returns
                        // it to the cell.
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
                    case ValueCol:
                        if (cell == null)
                        {
                            cell = new OptTextFieldCellView()
                            {
                                Identifier = tableColumn.Identifier,
                            };
                        }
                        // Unlike the text columns, which pass null here, this column passes
                        // ConvertUtils.CanConvertToInt. The setter then converts the entry, so the
                        // text "12" stores 12 in itemModel.Value.
                        cell.ViewModel = new OptFieldCellViewModel(itemModel.Value,
                            value =>
                            {
                                var intValue = Convert.ToInt32(value);
                                itemModel.Value = intValue;
                                return intValue;
                            },
                            ConvertUtils.CanConvertToInt, itemModel.IsReadOnly, true);
                        return cell;
                    case FPATextCol:
                        if (cell == null)
                        {
                            // FPA text uses its own cell type, kept under its own identifier so it
                            // is never mixed with the plain text cells.
                            cell = new OptTextFieldRectCellView()
                            {
                                Identifier = tableColumn.Identifier,
                            };
                        }
                        // Works like the name column but writes to FPAText.
                        cell.ViewModel = new OptFieldCellViewModel(itemModel.FPAText,
                            value =>
                            {
                                var strValue = (string)value;
                                itemModel.FPAText = strValue;
                                return strValue;
                            },
                            null,
                            itemModel.IsReadOnly,
                            true);
                        return cell;
                    case ActionsCol:
                        // Captured so the commands act on the view model that built this cell,
                        // with the row's item as the argument.
                        var sourceViewModel = ViewModel;
                        if (cell == null)
                        {
                            cell = new OptActionsVMoveDeleteCellView()
                            {
                                Identifier = tableColumn.Identifier,
                            };
                        }
                        cell.ViewModel = new OptFieldCellViewModel()
                        {
                            MoveUpCommand = new Lib.OSX.CACommand(delegate () { sourceViewModel.MoveItemUp(itemModel); }),
                            MoveDownCommand = new Lib.OSX.CACommand(delegate () { sourceViewModel.MoveItemDown(itemModel); }),
                            DeleteCommand = new Lib.OSX.CACommand(delegate () { sourceViewModel.DeleteItem(itemModel); }),
                            IsEnabled = itemModel.IsEnabled,
                        };
                        return cell;
                    default:
                        // An identifier not listed here gets no view.
                        return null;
                }
            }

            public override float GetRowHeight(NSTableView tableView, int row)
            {
                // The height comes from each row's item model.
                return _items[row].RowHeight;
            }
        }
    }
}
