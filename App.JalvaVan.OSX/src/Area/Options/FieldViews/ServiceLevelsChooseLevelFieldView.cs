/*
 * Shows service levels in a table through a nested table source that reads the view model's Items
 * array. The name column gets a text cell, and every other column gets a check box. A refresh
 * turns off the source's selection handling, rebinds the source and picks the selected index from
 * the first item marked Selected. It then reloads the table, selects that row and turns selection
 * handling back on. Afterwards, a row the user selects writes SelectedIndex back to the view
 * model, and any view model property change only reloads the table.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

// ReSharper disable once CheckNamespace
namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register ("ServiceLevelsChooseLevelFieldView")]
    public class ServiceLevelsChooseLevelFieldView : OptFieldView
    {
        /// <summary>
        /// One source instance is reused for the view's lifetime; each refresh only swaps its view
        /// model.
        /// </summary>
        private readonly TableViewSource _source = new TableViewSource ();
        #region Constructors
        public ServiceLevelsChooseLevelFieldView ()
        {
        }
        #endregion

        #region Properties
        public new ServiceLevelsChooseLevelFieldViewModel ViewModel {
            get {
                return (ServiceLevelsChooseLevelFieldViewModel)base.ViewModel;
            }

            set {
                base.ViewModel = value;
            }
        }
        #endregion
        #region Methods
        public override void UpdateModelToView ()
        {
            base.UpdateModelToView ();

            // Selection handling is off here so the programmatic ReloadData and SelectRow do not
            // write back to the view model. The finally block turns it back on, including on the
            // early returns.
            _source.EnableSelectionChanged = false;
            try {
                _source.ViewModel = ViewModel;

                if ( TableView == null )
                    return;

                // With no view model the table is still bound and reloaded, so it shows zero rows.
                if ( ViewModel == null ) {
                    _source.ViewModel = null;
                    TableView.Source = _source;
                    TableView.ReloadData ();
                    return;
                }

                // SelectedIndex is reset to 0 first and then set from the first item marked
                // Selected. With items present but none marked, FindIndex gives -1, which the
                // manager's SelectedIndex clamps to 0.
                ViewModel.SelectedIndex = 0;
                if ( ViewModel.Items != null ) {
                    ViewModel.SelectedIndex = Array.FindIndex (ViewModel.Items, t => t.Selected);
                }

                TableView.Source = _source;
                TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
                TableView.ReloadData ();
                // This selects the row found above, which is 0 when no item was marked Selected.
                TableView.SelectRow (ViewModel.SelectedIndex, byExtendingSelection: false);
            } finally {
                _source.EnableSelectionChanged = true;
            }
        }

        /// <summary>
        /// This does not call the base handler. Any property change, whatever its name, reloads the
        /// table from the items array the source already holds, so a new Items array is picked up
        /// only when UpdateModelToView runs.
        /// </summary>
        protected override void OnViewModelPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            if ( TableView != null ) {
                TableView.ReloadData ();
            }
        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // This runs the first refresh once the nib's outlets are connected; before then
            // TableView is null and the refresh would return early.
            UpdateModelToView ();
        }
        #endregion

        #region Outlets
        [Outlet]
        DisableVerticalScrollView ScrollView { get; set; }

        [Outlet]
        NSTableView TableView { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (ScrollView != null) {
                ScrollView.Dispose ();
                ScrollView = null;
            }
            if (TableView != null) {
                TableView.Dispose ();
                TableView = null;
            }
        }
        #endregion
        #region Helpers
        private class TableViewSource : NSTableViewSource
        {
            private const string NameIdentifier = "name";
            private const string SelectedIdentifier = "selected";

            private ServiceLevelsChooseLevelFieldViewModel _viewModel;
            private ServiceLevelCollectionViewModel[] _items;

            public TableViewSource ()
            {
            }

            public ServiceLevelsChooseLevelFieldViewModel ViewModel {
                get {
                    return _viewModel;
                }
                set{
                    _viewModel = value;
                    // Items is cached when the view model is assigned, so the row count, cells and
                    // row heights all read that same array.
                    _items = _viewModel != null ? _viewModel.Items : null;
                }
            }
            public bool EnableSelectionChanged { get; set; }

            #region implemented abstract members of NSTableViewSource
            public override int GetRowCount (NSTableView tableView)
            {
                return _items != null ? _items.Length : 0;
            }

            public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
            {
                // The row index is taken as valid for _items, because the row count comes from the
                // same array.
                var item = _items[row];

                if (tableColumn.Identifier == NameIdentifier)
                {
                    // A cell the table already holds under the column identifier is reused;
                    // otherwise a new one is built and tagged with that identifier.
                    var cv = (OptTextFieldCellView)tableView.MakeView (tableColumn.Identifier, this);
                    if (cv == null)
                    {
                        cv = new OptTextFieldCellView {
                            Identifier = tableColumn.Identifier
                        };
                    }
                    cv.ViewModel = new OptFieldCellViewModel (_items[row].Name) {
                            IsReadOnly = true
                        };
                    return cv;
                }

                return CreateCheckBoxCell (tableView, tableColumn, item);
            }

            public override void SelectionDidChange (NSNotification notification)
            {
                if (!EnableSelectionChanged)
                {
                    return;
                }

                var tableView = notification.Object as NSTableView;
                if (tableView == null || _items == null)
                {
                    return;
                }

                var rowIndex = tableView.SelectedRow;
                // A negative SelectedRow, as when no row is selected, is ignored.
                if (rowIndex < 0 || rowIndex > _items.Length)
                {
                    return;
                }

                ViewModel.SelectedIndex = rowIndex;
            }

            public override float GetRowHeight (NSTableView tableView, int row)
            {
                // Each row's height comes from its own item, so rows can differ in height.
                return _items[row].RowHeight;
            }
            #endregion
            #region Helpers
            private OptCheckBoxCellView CreateCheckBoxCell (NSTableView tableView, NSTableColumn tableColumn, ServiceLevelCollectionViewModel item)
            {
                var cv = (OptCheckBoxCellView)tableView.MakeView (tableColumn.Identifier, this);
                if (cv == null)
                {
                    cv = new OptCheckBoxCellView
                        {
                            Identifier = tableColumn.Identifier
                        };
                }
                // The check box writes straight into the item's Selected flag through this
                // callback and returns the bool it stored. The callback does not set
                // SelectedIndex, so ticking a box and selecting a row are separate.
                cv.ViewModel = new OptFieldCellViewModel (item.Selected, value => {
                        var pValue = (bool)value;
                        item.Selected = pValue;
                        return pValue;
                    }, null, item.IsReadOnly, item.IsEnabled);
                return cv;
            }
            #endregion
        }
        #endregion
    }
}
