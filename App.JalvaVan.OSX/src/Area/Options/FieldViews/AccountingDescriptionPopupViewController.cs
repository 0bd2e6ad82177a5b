/*
 * Shows one accounting system's descriptions as an editable table in a popup that covers a
 * window's content view. ShowAsync adds the view and returns a task that completes only when Close
 * removes the view. Setting ViewModel hands the system to the nested TableViewSource, reloads the
 * table, and sets the right header buttons and the title. It also tracks the description
 * collection, so additions and removals reload the table. The table source builds name,
 * price-modifier and action cells: edits write straight into the description models, and commands
 * call the system's move and delete methods.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX.AppCore;
using Lib.OSX.WeakSubscription;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register ("AccountingDescriptionPopupViewController")]
    public class AccountingDescriptionPopupViewController : CANibViewController
    {
        /// <summary>
        /// Completed by Close. Each controller has one instance, so its ShowAsync task finishes
        /// once, and TrySetResult keeps later Close calls from throwing.
        /// </summary>
        readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();
        readonly TableViewSource _source = new TableViewSource();

        public AccountingDescriptionPopupViewController() : base(typeof(AccountingDescriptionPopupView), null)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Runs after the outlets are connected, so TableView is usable here; the columns share
            // extra width evenly.
            TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
            TableView.Source = _source;
        }

        public override void ViewDidMoveToWindow(NSView view)
        {
            base.ViewDidMoveToWindow(view);

            // The close button's action is wrapped by Weak.WeakAction; pressing it runs Close,
            // which completes the ShowAsync task.
            HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[] {
                new HeaderButtonViewModel(ButtonTypeEnum.Close, Weak.WeakAction(Close), true),
            };
        }

        public void Close()
        {
            View.RemoveFromSuperview();
            _tcs.TrySetResult(null);
        }



        public AccountingSystemViewModel ViewModel
        {
            get
            {
                return _source.ViewModel;
            }
            set
            {
                if(_source.Items != null) {
                    // Detaching from the old collection before the source switches systems stops a
                    // replaced system's description changes from reloading this table.
                    _source.Items.CollectionChanged -= OnItemsCollectionChanged;
                }

                _source.ViewModel = value;
                // The setter depends on the TableView and HeaderView outlets being connected.
                TableView.ReloadData();
                // Clears the right header buttons when no system is assigned.
                HeaderView.RightHeaderButtonViewModels = value != null ? value.HeaderButtons : null;
                Title = value != null ? value.Name : string.Empty;

                if(_source.Items != null) {
                    // Removing the handler before adding it keeps a single subscription, even when
                    // the same collection is assigned again.
                    _source.Items.CollectionChanged -= OnItemsCollectionChanged;
                    _source.Items.CollectionChanged += OnItemsCollectionChanged;
                }

            }
        }

        void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if(TableView != null) {
                TableView.ReloadData();
            }
        }

        public Task ShowAsync(NSWindow window)
        {
            // The view is sized to the window's content view and resizes with it; the returned
            // task completes on Close, not when the view appears.
            View.Frame = window.ContentView.Bounds;
            View.AutoresizingMask = ViewHelper.FillResizeMask();
            window.ContentView.AddSubview(View);
            return _tcs.Task;
        }

        public override void UpdateTitleView()
        {                       
            base.UpdateTitleView();

            if(HeaderView != null) {
                // Copies Title into the header's label only when HeaderView is connected.
                HeaderView.LabelTitle.StringValue = this.Title;
            }
        }


        [Outlet]
        HeaderButtonsView HeaderView { get; set; }

        [Outlet]
		NSTableView TableView { get; set; }

 

        void ReleaseDesignerOutlets()
        {
            if(TableView != null) {
                TableView.Dispose();
                TableView = null;
            }
            if(HeaderView != null) {
                HeaderView.Dispose();
                HeaderView = null;
            }
        }
   
        #region TableViewSource
        /// <summary>
        /// Reads rows straight from the assigned system's AccountingDescriptions collection rather
        /// than from a copy.
        /// </summary>
        class TableViewSource : NSTableViewSource
        {
            const string NameCol = "Name";
            const string PriceModifierCol = "PriceModifier";
            const string ActionsCol = "Actions";

            AccountingSystemViewModel _viewModel;
            ObservableCollection<AccountingDescriptionViewModel> _items;

            public TableViewSource()
            {
            }

            public ObservableCollection<AccountingDescriptionViewModel> Items {
                get {
                    return _items;
                }
            }

            public AccountingSystemViewModel ViewModel
            {
                get
                {
                    return _viewModel;
                }
                set
                {
                    _viewModel = value;
                    if(_viewModel != null) {
                         _items = _viewModel.AccountingDescriptions;
                    }
                    else {
                        // A null system clears the items, which gives zero rows.
                        _items = null;
                    }

                }
            }

            #region implemented abstract members of NSTableViewSource

            public override int GetRowCount(NSTableView tableView)
            {
                return _items != null ? _items.Count : 0;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
            {
                var sourceViewModel = ViewModel;
                // Row indexes come from GetRowCount, so they stay within _items.
                var itemModel = _items[row];

                // MakeView reuses a cell registered under the column identifier; a new cell with
                // that identifier is created only when none is returned.
                var vw = (OptFieldCellView)tableView.MakeView(tableColumn.Identifier, this);

                switch (tableColumn.Identifier) {
                    case NameCol:
                        if(vw == null) {
                            vw = new OptTextFieldCellView() {
                                Identifier = tableColumn.Identifier
                            };
                        }
                        // The setter lambda writes the edited text into the description model and
                        // returns the stored value.
                        vw.ViewModel = new OptFieldCellViewModel(itemModel.Name, (value) => { 
                            var result = (string)value;
                            itemModel.Name = result;
                            return result;
                        }, 
                            null,
                            false,
                            true);
                        break;
                    case PriceModifierCol:
                        if(vw == null) {
                            vw = new OptTextFieldCellView() {
                                Identifier = tableColumn.Identifier
                            };
                        }
                        // ConvertUtils.CanConvertToInt is passed as the validator, and the setter
                        // converts with Convert.ToInt32, so the input "15" stores 15 in
                        // PriceModifier.
                        vw.ViewModel = new OptFieldCellViewModel(itemModel.PriceModifier, (value) => { 
                            var result = Convert.ToInt32(value);
                            itemModel.PriceModifier = result;
                            return result;
                        }, 
                            ConvertUtils.CanConvertToInt,
                            false,
                            true);
                        break;
                    case ActionsCol:
                        if(vw == null) {
                            vw = new OptActionsVMoveDeleteCellView() {
                                Identifier = tableColumn.Identifier
                            };
                        }
                        // Each command captures this row's system and description model and calls
                        // the system's move or delete method for that description.
                        vw.ViewModel = new OptFieldCellViewModel() {
                            MoveUpCommand = new CACommand(() => sourceViewModel.MoveItemUp(itemModel)),
                            MoveDownCommand = new CACommand(() => sourceViewModel.MoveItemDown(itemModel)),
                            DeleteCommand = new CACommand(() => sourceViewModel.DeleteItem(itemModel)),
                        };
                        break;
                }
                return vw;
            }

            #endregion
            public override float GetRowHeight(NSTableView tableView, int row)
            {
                // Every row has the same fixed height, whatever its content.
                return 46;
            }
        }
        #endregion TableViewSource
    }
}
