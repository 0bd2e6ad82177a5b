/*
 * Runs a client picker screen: a header bar of buttons, a client table narrowed by filter text and
 * a show-all toggle, and an add/edit form laid over the list. Begin moves to the main thread,
 * stores the item source, schema and factory, builds the header and calls RefreshItems.
 * RefreshItems loads items on a worker task into a view-model collection that the table source
 * shares. Clicks and edits go to the IClientSelectionModeController, and per-row PropertyChanged
 * handlers keep the delete button in step with the ticked rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lib.Common.Modes;
using Lib.Common.Pages;
using Lib.Common.Selection;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;

namespace Lib.OSX
{
    [Register("ClientSelectionModeViewController")]
    public class ClientSelectionModeViewController : CANibViewController, IModeController, IClientSelectionModeUserInterface, ICATableViewExtendsDelegate
    {
        /// <summary>
        /// Non-null only while the add/edit form is on screen; ShowAddEditClient uses it to refuse
        /// a second form and clears it once the form closes.
        /// </summary>
        AddEditClientViewController _editViewController;

        /// <summary>
        /// BeginImpl sets all three. Until Begin has run they are null, so RefreshItems passes null
        /// to Reset.
        /// </summary>
        Func<SelectionItem<ClientPage>> _itemFactory;
        Func<IList<SelectionItem<ClientPage>>> _itemsFunc;
        IList<SelectionSchemaItem<ClientPage>> _addEditSchema;

        /// <summary>
        /// The table source gets this same instance in the constructor, so Reset, Filter, Add and
        /// Remove here are what the table shows after its next ReloadData.
        /// </summary>
        readonly SelectionItemViewModelCollection<ClientPage> _viewModels;
        readonly ClientSelectionModeTableSource _tableSource;

        private object _State;

        #region Outlets
        [Outlet]
        NSButton ButtonDeleteSelected { get; set; }

        [Outlet]
        NSButton ButtonShowAll { get; set; }

        [Outlet]
        HeaderButtonsView HeaderView { get; set; }

        [Outlet]
        CATableView TableView { get; set; }

        [Outlet]
        NSTextField TextFieldFilterText { get; set; }
        #endregion

        void ReleaseDesignerOutlets()
        {
            if (ButtonDeleteSelected != null)
            {
                ButtonDeleteSelected.Dispose();
                ButtonDeleteSelected = null;
            }
            if (ButtonShowAll != null)
            {
                ButtonShowAll.Dispose();
                ButtonShowAll = null;
            }
            if (HeaderView != null)
            {
                HeaderView.Dispose();
                HeaderView = null;
            }
            if (TableView != null)
            {
                TableView.Dispose();
                TableView = null;
            }
            if (TextFieldFilterText != null)
            {
                TextFieldFilterText.Dispose();
                TextFieldFilterText = null;
            }
        }

        NSColor _AppTintColor;
        private bool _showOptions;
        private bool _showDashboard;
        private string _detailColumnHeader;
        private HeaderButtonViewModel _btnLogOut;
        bool _showAll;
        /// <summary>
        /// HeaderView is used on the last line, so the header outlet must be connected once the
        /// base constructor has run. InitializeViewAndModel runs here and again in AwakeFromNib;
        /// the second run only reassigns the same state.
        /// </summary>
        public ClientSelectionModeViewController(IClientSelectionModeController controller, NSColor appTintColor, string detailColumnHeader)
            : base(typeof (ClientSelectionModeView), null)
        {
            Controller = controller;
            _viewModels = new SelectionItemViewModelCollection<ClientPage>();
            _tableSource = new ClientSelectionModeTableSource(_viewModels);
            _detailColumnHeader = detailColumnHeader;
            _btnLogOut = new HeaderButtonViewModel("Lib.OSX.Resources.Power.png", typeof(ClientSelectionModeViewController).Assembly, OnButtonSignOutClicked, "Log out");
            InitializeViewAndModel();
            _AppTintColor = appTintColor;
            HeaderView.BackgroundColor = _AppTintColor;
        }

        public new ClientSelectionModeView View
        {
            get { return (ClientSelectionModeView)base.View; }
        }

        public IClientSelectionModeController Controller { get; set; }

        /// <summary>
        /// Queues BeginImpl on the main thread because it touches views; Begin returns without
        /// waiting for it.
        /// </summary>
        public void Begin(Func<IList<SelectionItem<ClientPage>>> itemsFunc, IList<SelectionSchemaItem<ClientPage>> addEditSchema, Func<SelectionItem<ClientPage>> itemFactory, bool showAll, bool showOptions, bool showDashboard, string selectClientMessage)
        {
            BeginInvokeOnMainThread(() =>
            {
                BeginImpl(itemsFunc, addEditSchema, itemFactory, showAll, showOptions, showDashboard, selectClientMessage);
            });
        }

        public void BeginImpl(Func<IList<SelectionItem<ClientPage>>> itemsFunc, IList<SelectionSchemaItem<ClientPage>> addEditSchema, Func<SelectionItem<ClientPage>> itemFactory, bool showAll, bool showOptions, bool showDashboard, string selectClientMessage)
        {
            _itemFactory = itemFactory;
            _itemsFunc = itemsFunc;
            _addEditSchema = addEditSchema;
            _showAll = showAll;

            _showOptions = showOptions;
            _showDashboard = showDashboard;
            // Example: showDashboard false and showOptions true give Options then Sync on the left
            // and Log out, Add, Edit on the right. With showDashboard true, Dashboard leads on the
            // left and Log out is left out.
            IList<HeaderButtonViewModel> leftButtons = new List<HeaderButtonViewModel>();
            IList<HeaderButtonViewModel> rightButtons = new List<HeaderButtonViewModel>();
            if (_showDashboard)
            {
                leftButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Dashboard, OnButtonMenuClicked));
            }
            else
            {
                rightButtons.Add(_btnLogOut);
            }
            if (_showOptions)
            {
                leftButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Options, OnButtonSettingsClicked));
            }

            leftButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Sync, OnButtonSyncClicked));
            HeaderView.LeftHeaderButtonViewModels = leftButtons.ToArray();

            rightButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Add, OnButtonAddClicked));
            rightButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Edit, OnButtonEditClicked));
            HeaderView.RightHeaderButtonViewModels = rightButtons.ToArray();

            RefreshItems();

            // RefreshItems is async, so this message can appear before the items arrive. If View
            // is null, the message is shown with a null window.
            if (!string.IsNullOrWhiteSpace(selectClientMessage))
            {
                NSWindow window = null;
                if (View != null)
                    window = View.Window;
                AlertHelper.ShowMessage(selectClientMessage, window);
            }

            if (TableView != null)
            {
                var columns = TableView.TableColumns();
                // Only a table with exactly two columns gets its second column renamed; any other
                // count keeps the nib titles.
                if (columns != null && columns.Length == 2)
                {
                    columns[1].Title = _detailColumnHeader;
                }
            }
        }

        /// <summary>
        /// Callers do not wait for this method. The item function runs through Task.Run; if it
        /// throws, items stays null. Handlers come off the old view models before Reset and go onto
        /// the new ones after it, so rows that were replaced stop calling back.
        /// </summary>
        async void RefreshItems()
        {
            ButtonShowAll.State = _showAll ? NSCellStateValue.On : NSCellStateValue.Off;
            IList<SelectionItem<ClientPage>> items = null;
            try
            {
                items = _itemsFunc != null ? await Task.Run(_itemsFunc) : null;
            }
            catch (Exception)
            {

            }
            SubcribeViewModelsValueChanged(false);
            _viewModels.Reset(items);
            RefreshFilterAndShowAll();
            if (TableView != null)
                TableView.ReloadData();
            SubcribeViewModelsValueChanged(true);
        }

        /// <summary>
        /// Callers must reload the table afterwards for the new filter to show.
        /// </summary>
        void RefreshFilterAndShowAll()
        {
            _viewModels.Filter(TextFieldFilterText.StringValue,_showAll);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this._State = Assembly.GetExecutingAssembly();
            TableView.BackgroundColor = NSColor.White;
            HeaderView.Title = "Choose Client";
            InitializeViewAndModel();
        }

        /// <summary>
        /// Rebuilds the right header buttons for the current edit state, sets delete-button
        /// visibility and attaches the table source.
        /// </summary>
        void InitializeViewAndModel()
        {
            SyncViewState();
            SyncStateButtonDelete();
            if (TableView != null)
                TableView.Source = _tableSource;
        }

        /// <summary>
        /// Both hookups are removed first and restored only while the view is in a window. Repeated
        /// moves therefore never stack handlers, and a view taken out of its window ignores filter
        /// edits, row clicks and tick changes.
        /// </summary>
        public override void ViewDidMoveToWindow(NSView view)
        {
            base.ViewDidMoveToWindow(view);
            TableView.ExtendsDelegate = null;
            TextFieldFilterText.Changed -= OnTextFieldFilterTextChanged;

            if (View.Window != null)
            {
                TextFieldFilterText.Changed += OnTextFieldFilterTextChanged;
                TableView.ExtendsDelegate = this;
                SubcribeViewModelsValueChanged(true);
            }
            else
            {
                SubcribeViewModelsValueChanged(false);
            }
        }

        void OnButtonMenuClicked()
        {
            Controller.ShowDashboard();
        }

        void OnButtonSignOutClicked()
        {
            Controller.Logout();
        }

        /// <summary>
        /// Detaches before it attaches, so two calls with true still leave one handler per view
        /// model. A call with true also resyncs the delete button.
        /// </summary>
        void SubcribeViewModelsValueChanged(bool value)
        {
            if (_viewModels == null)
                return;
            foreach (var itemViewModel in _viewModels)
            {
                itemViewModel.PropertyChanged -= OnViewModelRowValueChanged;
                if (value)
                    itemViewModel.PropertyChanged += OnViewModelRowValueChanged;
            }
            if (value)
                SyncStateButtonDelete();
        }

        /// <summary>
        /// A change raised with a null name, as after an edit, does not refresh the delete button.
        /// </summary>
        void OnViewModelRowValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsTicked")
                SyncStateButtonDelete();
        }

        void OnButtonSyncClicked()
        {
            ShowSynchronizing();
        }

        void OnButtonAddClicked()
        {
            ShowAddEditClient(null);
        }

        void OnButtonSettingsClicked()
        {
            ShowOptions();
        }

        /// <summary>
        /// Rows are reloaded so they pick up the new mode, and the right buttons switch between
        /// Add/Edit and Commit.
        /// </summary>
        void OnButtonEditClicked()
        {
            _tableSource.ToggleEditting();
            TableView.ReloadData();
            SyncViewState();
        }

        void ShowOptions()
        {
            if (Controller == null)
                return;
            Controller.ShowOptions();
        }

        /// <summary>
        /// Returns at once when there is no controller or a form is already open.
        /// </summary>
        async void ShowAddEditClient(SelectionItemViewModel<ClientPage> clientItemViewModel)
        {
            if (Controller == null || _editViewController != null)
                return;

            // Ends editing on the filter field so its text is committed before the form covers it.
            // The form fills the view's bounds and resizes with it.
            View.Window.EndEditingFor(TextFieldFilterText);
            _editViewController = new AddEditClientViewController(_AppTintColor);
            var editView = _editViewController.View;
            editView.TranslatesAutoresizingMaskIntoConstraints = true;
            editView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable;
            editView.RemoveFromSuperview();
            editView.Frame = View.Bounds;
            View.AddSubview(editView);
            bool isAddingNewItem = false;
            // A null view model means add: the factory supplies a new item. Otherwise the row's
            // existing item is edited.
            if (clientItemViewModel == null)
            {
                isAddingNewItem = true;
                _editViewController.Setup(_itemFactory(), _addEditSchema);
                _editViewController.Title = "New Client";
            }
            else
            {
                _editViewController.Setup(clientItemViewModel.SelectionItem, _addEditSchema);
                _editViewController.Title = "Edit Client";
            }

            // Waits for the form to report whether it was committed. Only then is the form removed
            // and the field cleared, which lets the next form open.
            bool commited = await _editViewController.WaitAsync();
            if (isAddingNewItem)
            {
                OnAddNewItemCompleted(_editViewController.SelectionItem, commited);
            }
            else
            {
                OnEditedItemCompleted(clientItemViewModel, commited);
            }
            editView.RemoveFromSuperview();
            _editViewController = null;
        }

        /// <summary>
        /// A committed edit is reported, and PropertyChanged is raised with a null name, meaning
        /// every property changed. The list reloads whether or not the edit was committed.
        /// </summary>
        void OnEditedItemCompleted(SelectionItemViewModel<ClientPage> clientItemViewModel, bool commited)
        {
            var controller = Controller;
            if (controller == null)
                return;
            if (commited)
            {
                controller.ItemEdited(clientItemViewModel.SelectionItem.Item);
                clientItemViewModel.RaisePropertyChanged(null);
            }
            RefreshItems();
        }

        /// <summary>
        /// A cancelled add changes nothing. A committed one is added locally and reported, then the
        /// whole list reloads from the item function.
        /// </summary>
        void OnAddNewItemCompleted(SelectionItem<ClientPage> selectionItem, bool commited)
        {
            var controller = Controller;
            if (controller == null || !commited)
                return;
            _viewModels.Add(selectionItem);
            controller.ItemAdded(selectionItem.Item);
            RefreshItems();
        }

        void SyncStateButtonDelete()
        {
            if (_viewModels == null || ButtonDeleteSelected == null)
                return;
            ButtonDeleteSelected.Hidden = !_viewModels.AnyTicked();
        }

        /// <summary>
        /// Rows with no view model and non-selectable rows are ignored. In edit mode a click opens
        /// the editor; otherwise the row's page goes to the controller as the selection.
        /// </summary>
        void ICATableViewExtendsDelegate.DidClickedRow(CATableView table, int row)
        {
            if (Controller == null || _tableSource == null)
                return;

            var itemViewModel = _tableSource.GetClientItemViewModel(row);
            if (itemViewModel == null)
                return;

            if (!itemViewModel.Selectable)
                return;

            if (_tableSource.IsEditing)
            {
                ShowAddEditClient(itemViewModel);
            }
            else
            {
                var MyClientPage = itemViewModel.SelectionItem.Item;
                Controller.ItemSelected(MyClientPage);
            }
        }

        /// <summary>
        /// Starts Synchronise on a worker task and returns without waiting for it.
        /// </summary>
        public void ShowSynchronizing()
        {
            var controller = Controller;
            if (controller == null)
                return;
            Task.Run(controller.Synchronise);
        }

        /// <summary>
        /// In edit mode the only button after Log out is Commit. It uses the same toggle as Edit,
        /// so pressing it leaves edit mode.
        /// </summary>
        void SyncViewState()
        {
            if (_tableSource == null)
                return;
            var editting = _tableSource.IsEditing;
            var rightButtons = new List<HeaderButtonViewModel>();
            if (!_showDashboard)
            {
                rightButtons.Add(_btnLogOut);
            }
            if (editting)
            {
                rightButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Commit, OnButtonEditClicked));
            }
            else
            {
                rightButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Add, OnButtonAddClicked));
                rightButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Edit, OnButtonEditClicked));
            }
            HeaderView.RightHeaderButtonViewModels = rightButtons.ToArray();
        }

        [Action("OnButtonDeleteClicked:")]
        void OnButtonDeleteClicked(NSObject sender)
        {
            // If a controller call throws, the loop stops there. Rows handled before it stay
            // removed, the rest stay listed, and the table still reloads.
            var selectedViewModels = _viewModels.GetTiskedViewModels();
            if (selectedViewModels.Length == 0)
                return;
            try
            {
                foreach (var itemViewModel in selectedViewModels)
                {
                    Controller.ItemDeleted(itemViewModel.SelectionItem.Item);
                    _viewModels.Remove(itemViewModel);
                }
            }
            catch (Exception)
            {
            }
            if (TableView != null)
                TableView.ReloadData();
        }

        [Action("OnButtonShowAllClicked:")]
        void OnButtonShowAllClicked(NSObject sender)
        {
            // The new flag goes to the controller, the checkbox and the filter before the reload.
            _showAll = !_showAll;
            Controller.SetShowAllValue(_showAll);
            ButtonShowAll.State = _showAll ? NSCellStateValue.On : NSCellStateValue.Off;
            if (_viewModels != null)
            {
                RefreshFilterAndShowAll();
            }
            if (TableView != null)
                TableView.ReloadData();
        }

        void OnTextFieldFilterTextChanged(object sender, EventArgs e)
        {
            if (_viewModels != null)
            {
                RefreshFilterAndShowAll();
            }
            if (TableView != null)
                TableView.ReloadData();
        }
    }
}
