/*
 * Backs the options field that lists accounting systems: each accounting system in
 * Common.Externals.Options is wrapped in an AccountingSystemViewModel. Every add, delete or move
 * rebuilds the Items array, and UpdateOptions writes the models back to the options. A change in a
 * child, other than RowHeight, is reported as a change of this field's value. EditItem opens a
 * popup over the key window. Each change made in that popup persists the options through the
 * current OptionsViewController, then finds the saved system by Id and gives the popup a fresh
 * view model for it. The popup closes if that lookup fails.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using Lib.OSX;
using Lib.OSX.WeakSubscription;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class AccountingSystemsFieldViewModel : OptFieldViewModel, App.JalvaVan.OSX.IKnowRowHeightField
	{
        /// <summary>
        /// UpdateOptions overwrites AccountingSystems on this shared object with the models of
        /// Items, in Items order.
        /// </summary>
        readonly Common.Externals.Options _options;

        AccountingSystemViewModel[] _items;
	    public AccountingSystemViewModel[] Items
	    {
	        get { return _items; }
            set { _items = value; }
	    }

        public AccountingSystemsFieldViewModel(Common.Externals.Options options, bool editable)
	    {
	        _options = options;

            var items = options.AccountingSystems;
            // With no accounting systems the constructor stops here, so Items stays null and
            // IsEnabled and IsReadOnly keep their defaults; RowHeight and AddNew both handle that
            // null Items.
            if(items == null) {
                return ;
            }

            IsEnabled = editable;
            IsReadOnly = !editable;

            Items = items.Select(s => new AccountingSystemViewModel(s) { IsEnabled = IsEnabled, IsReadOnly = IsReadOnly })
                .ToArray();

            // A single handler from Weak.WeakHandlerForPropertyChanged is created once and
            // attached to every child.
            var handler = Weak.WeakHandlerForPropertyChanged(OnChildItemPropertyChanged);
            foreach(var child in Items) {
                child.PropertyChanged += handler;
            }
	    }

        void OnChildItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // A child that only changes its height does not count as a change of this field's
            // value.
            if(e.PropertyName == "RowHeight") {
                return ;
            }
            
            RaiseValuePropertyChanged();
        }

        public float RowHeight {
            get { 
                if(Items == null) {
                    return 50f;
                }
                // Height is a 50-point base plus each child's height and one point of spacing; for
                // children of 40 and 60 the result is 50 + 41 + 61 = 152.
                return 50f + Items.Aggregate(0.0f, (value, item) => value + item.RowHeight + 1f); 
            }
        }

        public void DeleteItem(AccountingSystemViewModel item) {
            // The guard checks the options list, not Items.
            if(_options.AccountingSystems == null || item == null) {
                return ;
            }
            Items = ViewModelUtils.Remove(Items, item);
            UpdateOptions();
        }

        public void MoveItemDown(AccountingSystemViewModel item) {
            if(ViewModelUtils.MoveDown(Items, item)) {
                UpdateOptions();
            }
        }

        public void MoveItemUp(AccountingSystemViewModel item) {
            if(ViewModelUtils.MoveUp(Items, item)) {
                UpdateOptions();
            }
        }

        FieldViews.AccountingDescriptionPopupViewController _editDescriptionsPopup;
        public async void EditItem(AccountingSystemViewModel item) {
            // Only one popup can be open at a time, so a second click does nothing. The field is
            // cleared once ShowAsync's task completes, which happens when the popup's Close runs.
            if(_editDescriptionsPopup != null) {
                return ;
            }

            var window = MonoMac.AppKit.NSApplication.SharedApplication.KeyWindow;
            // The popup covers the key window's content view, so without a key window or content
            // view nothing is shown.
            if(window == null || window.ContentView == null) {
                return ;
            }

            _editDescriptionsPopup = new FieldViews.AccountingDescriptionPopupViewController();

            // The popup gets its own AccountingSystemViewModel over the item's model, subscribed
            // to OnPopupEditDescriptionPropertyChanged, rather than the row's view model.
            SetPopupEditDescriptionModel(item.Model);

            await _editDescriptionsPopup.ShowAsync(window);
            _editDescriptionsPopup = null;
        }

        /// <summary>
        /// Created items get the same change handler and state as those built in the constructor.
        /// </summary>
        public void AddNew() {
            var dtoItem = new Common.Externals.OptionsAccountingSystem() { Name = "New System" };
            var vm = new AccountingSystemViewModel(dtoItem) { IsEnabled = IsEnabled, IsReadOnly = IsReadOnly };
            vm.PropertyChanged += Weak.WeakHandlerForPropertyChanged(OnChildItemPropertyChanged);
            if(Items == null) {
                Items = new AccountingSystemViewModel[] { vm };
            }
            else {
                Items = ViewModelUtils.AddNew(Items, vm);
            }
            UpdateOptions();
        }

        void UpdateOptions() {
            _options.AccountingSystems = Items.Select(x => x.Model).ToArray();
            RaiseValuePropertyChanged();

            // Raised through IKnowRowHeightField so that listeners read the height again after the
            // item count changes.
            RaisePropertyChanged<IKnowRowHeightField, float>(f => f.RowHeight);
        }

        void CloseEditDescriptionsPopup() {
            _editDescriptionsPopup.Close();
            _editDescriptionsPopup = null;
        }

        void OnPopupEditDescriptionPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(_editDescriptionsPopup == null) {
                return;
            }

            var ctrl = OptionsViewController.Current;
            if(ctrl == null) {
                return ;
            }

            // Every change inside the popup persists the options at once; a null result or a
            // result with no accounting systems closes the popup.
            var freshOptions = ctrl.PersistChanges();
            if(freshOptions == null || freshOptions.AccountingSystems == null) {
                CloseEditDescriptionsPopup();
                return ;
            }

            var currentItem = _editDescriptionsPopup.ViewModel;
            Common.Externals.OptionsAccountingSystem found = null;
            // The edited system is looked up by Id in the returned options. If it is gone, the
            // popup closes; otherwise the popup is rebound to the returned object, so later edits
            // apply to it.
            foreach(var item in freshOptions.AccountingSystems) {
                if(item.Id == currentItem.Model.Id) {
                    found = item;
                    break;
                }
            }
            if(found == null) {
                CloseEditDescriptionsPopup();
                return ;
            }
            SetPopupEditDescriptionModel(found);
        }

        void SetPopupEditDescriptionModel(Common.Externals.OptionsAccountingSystem model) {
            var vm = new AccountingSystemViewModel(model);
            // This subscription links the new view model's changes back to
            // OnPopupEditDescriptionPropertyChanged, which closes the persist-and-rebind loop.
            Weak.WeakSubcribe(vm, OnPopupEditDescriptionPropertyChanged);
            _editDescriptionsPopup.ViewModel = vm;
        }
	}
}
