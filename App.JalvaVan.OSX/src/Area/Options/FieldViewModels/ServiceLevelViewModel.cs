/*
 * Holds the view models that edit service levels, which are grouped into named collections.
 * ServiceLevelsManagerViewModel wraps each OptionsServiceLevelCollection in a
 * ServiceLevelCollectionViewModel, and that wraps each OptionsServiceLevel in a
 * ServiceLevelViewModel whose setters write straight into the model. The choose-level field
 * listens to every collection's Selected flag and clears the other flags. The edit-level field
 * follows the manager's SelectedItem and shows that collection's levels. Its add, delete and move
 * calls go through the selected collection, which keeps its Items array and Model.ServiceLevels in
 * the same order. Each field sums its children's row heights so the table can size its rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using App.JalvaVan.Common.Externals;
using Lib.OSX.AppCore;
using Lib.OSX.WeakSubscription;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    /// <summary>
    /// One service level row. It keeps no state apart from the model reference, so every read and
    /// write goes straight to the OptionsServiceLevel.
    /// </summary>
    public class ServiceLevelViewModel : OptFieldViewModel, IKnowRowHeightField
    {
        public ServiceLevelViewModel(OptionsServiceLevel model)
        {
            Model = model;
        }

        public string Name
        {
            get { return Model.Name; }
            set
            {
                // An unchanged value returns early, so setting what the view already shows raises
                // no PropertyChanged. Otherwise the edit-level field would turn that notification
                // into a value change.
                if (value == Model.Name)
                    return;
                Model.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public int BundledDiscountPercentage
        {
            get { return Model.BundledDiscountPercentage; }
            set
            {
                if (value == Model.BundledDiscountPercentage)
                    return;
                Model.BundledDiscountPercentage = value;
                RaisePropertyChanged("BundledDiscountPercentage");
            }
        }

        public int RelatedDocumentId
        {
            get { return Model.RelatedDocumentId; }
            set
            {
                if (value == Model.RelatedDocumentId)
                    return;
                Model.RelatedDocumentId = value;
                RaisePropertyChanged("RelatedDocumentId");
            }
        }

        public bool AllowItemSelection
        {
            get { return Model.AllowItemSelection; }
            set
            {
                // Bool properties compare with Equals, which has the same effect as == here.
                if (value.Equals(Model.AllowItemSelection))
                    return;
                Model.AllowItemSelection = value;
                RaisePropertyChanged("AllowItemSelection");
            }
        }

        public bool ZeroBaseFigure
        {
            get { return Model.ZeroBaseFigure; }
            set
            {
                if (value.Equals(Model.ZeroBaseFigure))
                    return;
                Model.ZeroBaseFigure = value;
                RaisePropertyChanged("ZeroBaseFigure");
            }
        }

        public OptionsServiceLevel Model { get; set; }

        public float RowHeight
        {
            // This fixed height is what the edit-level field adds, plus 1 per row, into its own
            // RowHeight.
            get { return 70f; }
        }
    }

    /// <summary>
    /// One named collection of levels. Items and Model.ServiceLevels are parallel arrays, and every
    /// mutating method below must leave them in the same order.
    /// </summary>
    public class ServiceLevelCollectionViewModel : OptFieldViewModel, IKnowRowHeightField
    {
        public ServiceLevelCollectionViewModel(OptionsServiceLevelCollection model, bool editable)
        {
            Model = model;
            IsEnabled = editable;
            IsReadOnly = !editable;
            // Each child gets the collection's IsEnabled value once, at construction.
            Items = Model.ServiceLevels.Select(x => new ServiceLevelViewModel(x) {IsEnabled = IsEnabled}).ToArray();
        }

        public OptionsServiceLevelCollection Model { get; private set; }

        public ServiceLevelViewModel[] Items { get; private set; }

        public string Name
        {
            get { return Model.Name; }
        }

        /// <summary>
        /// The choose-level field compares incoming property names against this constant to detect
        /// selection changes.
        /// </summary>
        public const string SelectedProperty = "Selected";

        public bool Selected
        {
            get { return Model.Selected; }
            set
            {
                if (Model.Selected == value)
                    return;
                Model.Selected = value;
                RaisePropertyChanged(SelectedProperty);
            }
        }

        public float RowHeight
        {
            get { return 50f; }
        }

        /// <summary>
        /// Appends a level named "New Service Level" to Items, then rebuilds the model array from
        /// the view models so both match. For example, 2 items become 3, and Model.ServiceLevels
        /// holds the same 3 models in the same order.
        /// </summary>
        public void AddNew()
        {
            Items = ViewModelUtils.AddNew(Items,
                                          new ServiceLevelViewModel(new OptionsServiceLevel()
                                                                        {Name = "New Service Level"}));
            Model.ServiceLevels = Items.Select(x => x.Model).ToArray();
        }

        /// <summary>
        /// Returns false for an empty list or for an item that is not present. Absence is detected
        /// because filtering leaves the length unchanged. For example, deleting B from [A,B,C]
        /// gives length 2, which is not 3, so Items becomes [A,C], the model becomes [a,c] and the
        /// method returns true.
        /// </summary>
        public bool DeleteItem(ServiceLevelViewModel item)
        {
            if (Items == null || Items.Length == 0)
                return false;
            var newItems = Items.Where(x => x != item).ToArray();
            if (newItems.Length == Items.Length)
                return false;
            Items = newItems;
            Model.ServiceLevels = newItems.Select(x => x.Model).ToArray();
            return true;
        }

        /// <summary>
        /// The move is applied to Model.ServiceLevels only after it succeeds on Items. A refused
        /// move therefore changes neither array.
        /// </summary>
        public bool MoveItemDown(ServiceLevelViewModel item)
        {
            if (!ViewModelUtils.MoveDown(Items, item, Int32.MaxValue))
                return false;
            ViewModelUtils.MoveDown(Model.ServiceLevels, item.Model, Int32.MaxValue);
            return true;
        }

        public bool MoveItemUp(ServiceLevelViewModel item)
        {
            if (!ViewModelUtils.MoveUp(Items, item, Int32.MinValue))
                return false;
            ViewModelUtils.MoveUp(Model.ServiceLevels, item.Model, Int32.MinValue);
            return true;
        }
    }

    /// <summary>
    /// Lets the user pick one collection. It keeps the collections' Selected flags exclusive and
    /// forwards the index to the shared manager.
    /// </summary>
    public class ServiceLevelsChooseLevelFieldViewModel : OptFieldViewModel, IKnowRowHeightField
    {
        private readonly ServiceLevelsManagerViewModel _manager;
        private readonly ServiceLevelCollectionViewModel[] _items;
        /// <summary>
        /// A single stored delegate is shared by all collections, so the handler can be detached
        /// and reattached by the same reference.
        /// </summary>
        private readonly PropertyChangedEventHandler _viewModelsPropertyChangedHandler;


        public ServiceLevelsChooseLevelFieldViewModel(ServiceLevelsManagerViewModel manager)
        {
            _manager = manager;
            _items = _manager.Items;
            if (_items != null)
            {
                _viewModelsPropertyChangedHandler = Weak.WeakHandlerForPropertyChanged(OnServiceLevelCollectionViewModelPropertyChanged);
                foreach (var item in _items)
                {
                    item.PropertyChanged += _viewModelsPropertyChangedHandler;
                }
            }
        }

        public float RowHeight
        {
            get
            {
                if (_manager.Items == null)
                    return 50f;
                // Adds 50 to each collection's height plus 1 per collection. For example, 3
                // collections of 50 give 50 + 3 × 51 = 203.
                return 50f + _manager.Items.Aggregate(0f, (value, item) => value + item.RowHeight + 1f);
            }
        }

        /// <summary>
        /// Runs for any Selected change, true or false, so deselecting one collection also clears
        /// all the others. The handler is detached around each write so that the resulting Selected
        /// notification does not re-enter this method.
        /// </summary>
        private void OnServiceLevelCollectionViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != ServiceLevelCollectionViewModel.SelectedProperty)
                return;
            var selectedItem = sender as ServiceLevelCollectionViewModel;
            if (selectedItem == null)
                return;
            foreach (var collectionViewModel in _manager.Items)
            {
                if (collectionViewModel == selectedItem)
                    continue;
                collectionViewModel.PropertyChanged -= _viewModelsPropertyChangedHandler; //unsubscribe
                collectionViewModel.Selected = false;
                collectionViewModel.PropertyChanged += _viewModelsPropertyChangedHandler; //subscribe
            }
            // Raised once, after every other flag has been cleared.
            RaiseValuePropertyChanged(); // update ui
        }

        public int SelectedIndex
        {
            // The manager clamps the index, so reading this back can return a value other than the
            // one set.
            get { return _manager.SelectedIndex; }
            set { _manager.SelectedIndex = value; }
        }

        public ServiceLevelCollectionViewModel[] Items
        {
            get { return _items; }
        }
    }

    /// <summary>
    /// Shows and edits the levels of the manager's currently selected collection, and follows the
    /// selection as it changes.
    /// </summary>
    public class ServiceLevelsEditLevelFieldViewModel : OptFieldViewModel, IKnowRowHeightField
    {
        public ServiceLevelsEditLevelFieldViewModel(ServiceLevelsManagerViewModel manager, bool allowYourBusiness)
        {
            _childPropertyChangedHandler = Weak.WeakHandlerForPropertyChanged(OnChildPropertyChanged);
            _manager = manager;
            // Changing the manager's SelectedIndex raises SelectedItem, which swaps the collection
            // shown here.
            _manager.WeakSubcribe(OnManagerPropertyChanged);
            SelectionViewModel = _manager.SelectedItem;
            // True only when a collection is selected and its model has RestrictServiceLevels set.
            // This property raises no notification of its own.
            IsYourTax = _manager.SelectedItem != null && _manager.SelectedItem.Model.RestrictServiceLevels;
            AllowYourBussiness = allowYourBusiness;            
        }
        private void OnManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ServiceLevelsManagerViewModel.SelectedItemProperty)
            {
                // IsYourTax is updated before the selection, so listeners to the Items
                // notification that follows already see the new value.
                IsYourTax = _manager.SelectedItem != null && _manager.SelectedItem.Model.RestrictServiceLevels;
                SelectionViewModel = _manager.SelectedItem;
            }
        }

        public float RowHeight
        {
            get
            {
                if (_items == null)
                    return 50f;
                // Each level is 70 high plus 1. For example, 2 levels give 50 + 2 × 71 = 192.
                return 50f + _items.Aggregate(0f, (value, item) => value + item.RowHeight + 1f);
            }
        }

        private readonly ServiceLevelsManagerViewModel _manager;

        private ServiceLevelCollectionViewModel _selectionViewModel;

        private ServiceLevelCollectionViewModel SelectionViewModel
        {
            get { return _selectionViewModel; }
            set
            {
                // There is no equality check, so assigning the same collection again still
                // reassigns Items and re-raises its notifications.
                _selectionViewModel = value;
                if (_selectionViewModel != null)
                {
                    Items = _selectionViewModel.Items;
                }
                else
                {
                    Items = null;
                }
            }
        }

        public bool IsYourTax { get; set; }
        public bool AllowYourBussiness { get; set; }


        public const string ItemsProperty = "Items";

        private ServiceLevelViewModel[] _items;

        public ServiceLevelViewModel[] Items
        {
            get { return _items; }
            private set
            {
                // The order is detach from the old array, store, attach to the new array, then
                // notify. RowHeight is raised too so the table resizes the row.
                SubscribeItemsPropertyChanged(false);
                _items = value;
                SubscribeItemsPropertyChanged(true);
                RaisePropertyChanged(ItemsProperty);
                RaisePropertyChanged((IKnowRowHeightField field) => field.RowHeight);
            }
        }

        private void SubscribeItemsPropertyChanged(bool enable)
        {
            if (_items == null)
                return;
            foreach (var level in _items)
            {
                // Removing first means a level is never subscribed twice. With enable false, the
                // handler is only removed.
                level.PropertyChanged -= _childPropertyChangedHandler;
                if (enable)
                    level.PropertyChanged += _childPropertyChangedHandler;
            }                
        }
        private readonly PropertyChangedEventHandler _childPropertyChangedHandler;

        private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // RowHeight notifications are skipped. Any other change from a level is reported as a
            // delayed value change of this field.
            if (e.PropertyName == "RowHeight")
                return;
            DelayedRaiseValuePropertyChanged();
        }

        /// <summary>
        /// Does nothing without a selected collection or when the item is not found. The collection
        /// builds a new array on delete, so this normally takes the setter path, which moves
        /// subscriptions to the remaining levels.
        /// </summary>
        public void DeleteItem(ServiceLevelViewModel item)
        {
            if (_selectionViewModel == null)
                return;
            if (!_selectionViewModel.DeleteItem(item))
                return;
            var newItems = _selectionViewModel.Items;
            // If the array reference is unchanged, only the Items notification is re-raised and
            // the existing subscriptions stay.
            if (newItems == Items)
            {
                RaisePropertyChanged(ItemsProperty);
            }
            else
            {
                Items = newItems;
            }
            RaiseValuePropertyChanged();
        }

        public void MoveItemDown(ServiceLevelViewModel item)
        {
            if (_selectionViewModel == null)
                return;
            if (!_selectionViewModel.MoveItemDown(item))
                return;
            var newItems = _selectionViewModel.Items;
            if (newItems == Items)
            {
                RaisePropertyChanged(ItemsProperty);
            }
            else
            {
                Items = newItems;
            }
            RaiseValuePropertyChanged();
        }

        /// <summary>
        /// Unlike MoveItemDown, the value-changed notification at the end is raised whether or not
        /// the move succeeded.
        /// </summary>
        public void MoveItemUp(ServiceLevelViewModel item)
        {
            if (_selectionViewModel == null)
                return;
            if (_selectionViewModel.MoveItemUp(item))
            {
                var newItems = _selectionViewModel.Items;
                if (newItems == Items)
                {
                    RaisePropertyChanged(ItemsProperty);
                }
                else
                {
                    Items = newItems;
                }
            }
            RaiseValuePropertyChanged();
        }

        public void AddNew()
        {
            if (_selectionViewModel == null)
                return;
            _selectionViewModel.AddNew();
            // The Items setter subscribes to the new level. No value-changed notification is
            // raised here.
            Items = _selectionViewModel.Items;
        }
    }

    /// <summary>
    /// Owns all collections and the selected index that the choose and edit fields share.
    /// </summary>
    public class ServiceLevelsManagerViewModel : NotifyPropertyChanged
    {
        public ServiceLevelsManagerViewModel(IEnumerable<OptionsServiceLevelCollection> serviceLevels, bool editable)
        {
            // A null or empty input leaves Items null, so SelectedItem stays null.
            if (serviceLevels != null && serviceLevels.ToArray().Length > 0)
            {
                Items = serviceLevels.Select(x => new ServiceLevelCollectionViewModel(x, editable)).ToArray();
            }
            // Runs the clamping setter and raises the index and item notifications before anyone
            // has subscribed.
            SelectedIndex = 0;
        }

        public ServiceLevelCollectionViewModel[] Items { get; private set; }

        public ServiceLevelCollectionViewModel SelectedItem
        {
            // While Items is non-null, the setter keeps _selectedIndex within its bounds.
            get { return Items == null ? null : Items[_selectedIndex]; }
        }

        public const string SelectedItemProperty = "SelectedItem";
        private int _selectedIndex;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (Items == null)
                {
                    _selectedIndex = 0;
                }
                else
                {
                    // For example, with 3 items, a value of 5 becomes 2 and a value of -1 becomes
                    // 0. Both notifications are raised even when the index does not change.
                    _selectedIndex = Math.Max(0, Math.Min(value, Items.Length - 1));
                }
                RaisePropertyChanged("SelectedIndex");
                RaisePropertyChanged(SelectedItemProperty);
            }
        }

        /// <summary>
        /// Adds only to the selected collection, and raises no notification here.
        /// </summary>
        public void AddNew()
        {
            var selectedItem = SelectedItem;
            if (selectedItem == null)
                return;
            selectedItem.AddNew();
        }
    }
}
