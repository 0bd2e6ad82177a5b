/*
 * Builds the row view models for one options category: one CategoryOptionItemViewModel per item in
 * the category model, then an add-new row unless the group restricts categories and business items
 * are not allowed. All item rows share one set of move, delete and edit commands and one bundle
 * predicate, created in UpdateItems before any row is made. Each change to row order or membership
 * is written back to Model.Items by UpdateOptions, which raises the value-changed notification.
 * The override chains that notification into RaiseParentValueChanged. While an edit popup is open,
 * that method persists through the current options controller and rebinds ExtraGroup, Model and
 * the rows to the returned options.
 */
using App.JalvaVan.Common;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.ModifyOptionsMode;
using App.JalvaVan.OSX.Area.Options.FieldViews;
using Lib.OSX;
using MonoMac.AppKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using App.JalvaVan.Common;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	using Options = App.JalvaVan.Common.Externals.Options;

	public class CategoryGroupViewModel : OptFieldViewModel, IKnowRowHeightField
	{
		/// <summary>
		/// Property name passed to RaisePropertyChanged whenever IsExpanded is set.
		/// </summary>
		public const string IsExpandedProperty = "IsExpanded";
		private bool _isYourTaxItem;
		private bool _allowYourBusiness;
		/// <summary>
		/// Popup for the item being edited; non-null while one is open, and its Tag holds the
		/// edited row so RaiseParentValueChanged can persist and rebuild its page.
		/// </summary>
		private PopupFieldListViewController _editPopup;
		private ICommand _moveItemUp;
		private ICommand _moveItemDown;
		private ICommand _editItem;
		private ICommand _deleteItem;
		/// <summary>
		/// Handed to every row as IsBundleItemProvider; it points at IsBundledItem.
		/// </summary>
		private Func<CategoryOptionItemViewModel, bool> _isBundleItem;
		/// <summary>
		/// Add-new row; AddItem inserts new items at its index, so it stays after them.
		/// </summary>
		private CategoryAddNewViewModel _addNewViewModel;

		public CategoryGroupViewModel(
			WeakReference<CategoryManagementFieldViewModel> weakParent, 
			OptionsExtraCategory category, 
			OptionsExtraGroup extraGroup,
			bool isYourTaxItem,
			bool allowYourBusiness,
			IModifyOptionsModeController controller,
			Options options,
			bool editable)
		{
			Controller = controller;

			Model = category;

			ExtraGroup = extraGroup;

			Label = category.Title;

			Options = options;

			IsEnabled = editable;
			
			IsReadOnly = !editable;

			_isYourTaxItem = isYourTaxItem;
			_allowYourBusiness = allowYourBusiness;

			// Runs last because it reads Model, ExtraGroup, Options, IsEnabled, IsReadOnly and
			// _allowYourBusiness, all set above.
			UpdateItems();
		}

		public OptFieldViewModel[] Items { get; private set; }

		public OptionsExtraGroup ExtraGroup { get; private set; }

		/// <summary>
		/// The expanded state is not stored here but read from and written to CategoryManagement
		/// under Model.Id; the setter then notifies IsExpandedProperty.
		/// </summary>
		public bool IsExpanded { 
			get { return CategoryManagement.GetValue(Model.Id);}
			set { 
				CategoryManagement.SetValue(Model.Id, value); 
				RaisePropertyChanged (IsExpandedProperty);
			}
		}

		public OptionsExtraCategory Model { get; private set; }

		public Options Options { get; private set; }

		public IModifyOptionsModeController Controller { get; private set; }

		/// <summary>
		/// Goes through the IsExpanded setter, so the change is stored and notified, and returns
		/// the new state: false becomes true and true is returned.
		/// </summary>
		public bool ToggleExpanded()
		{
			return IsExpanded = !IsExpanded;
		}

		/// <summary>
		/// Fixed row height reported through IKnowRowHeightField.
		/// </summary>
		public float RowHeight {
			get{
				return 42f;
			}
		}

		/// <summary>
		/// Asks the controller whether this item may be changed; on refusal it shows the
		/// controller's message and detail and returns false, which stops DeleteItem and EditItem.
		/// </summary>
		bool CheckBeforeEdit(CategoryOptionItemViewModel item)
		{
			string message, detail;

			if (Controller.CheckEditExtraItem(Model, item.Model, out message, out detail) == false)
            {
                AlertHelper.ShowMessage(message, detail);
				return false;
            }

			return true;
		}

		void MoveItemDown(CategoryOptionItemViewModel item)
		{
			// Write-back and notification happen only when ViewModelUtils reports a move.
			if (ViewModelUtils.MoveDown (Items, item))
			{
				UpdateOptions ();
			}
		}

		void MoveItemUp(CategoryOptionItemViewModel item)
		{
			if (ViewModelUtils.MoveUp (Items, item))
			{
				UpdateOptions ();
			}
		}

		void DeleteItem(CategoryOptionItemViewModel item)
		{
			if (!CheckBeforeEdit (item)) {
				return;
			}

			// Items is reassigned from the Remove result; UpdateOptions then copies the remaining
			// rows' models into Model.Items.
			Items = Items.Remove (item);

			UpdateOptions ();

		}

		async void EditItem(CategoryOptionItemViewModel item)
		{ 
			if (!CheckBeforeEdit (item)) {
				return;
			}

			// No popup opens without a key window that has a content view, or while another edit
			// popup is open.
			var window = NSApplication.SharedApplication.KeyWindow;

			if (window == null || window.ContentView == null) {
				return;
			}

			if (_editPopup != null) {
				return;
			}

			_editPopup = new PopupFieldListViewController ();

			// Built with the category's bundling restriction, the group's category restriction and
			// the tax-item flag; RaiseParentValueChanged rebuilds it with the same arguments.
			_editPopup.Page = item.BuildEditPage(Model.RestrictBundling,ExtraGroup.RestrictCategories,_isYourTaxItem);

			// Each field change in the popup goes through UpdateOptions, so it is written back and
			// persisted.
			_editPopup.ValueOfFieldChanged += OnPopup_EditCategoryOptionItemViewModel_ValueOfFieldChanged;

			_editPopup.Tag = item;

			await _editPopup.ShowPopupAsync (window);

			// Unsubscribing and clearing lets the next EditItem open a popup and stops
			// RaiseParentValueChanged from persisting.
			if (_editPopup != null) {
				_editPopup.ValueOfFieldChanged -= OnPopup_EditCategoryOptionItemViewModel_ValueOfFieldChanged;
				_editPopup = null;
			}
		}

		/// <summary>
		/// With two items and the add-new row at index 2, the new row lands at index 2 and the
		/// add-new row moves to 3; without that row, insertion is at 0.
		/// </summary>
		void AddItem()
		{
			var newItem = new OptionsExtraItem () { 
				Name = "New Item"
			};

			var viewModel = CreateItem (newItem);

			var insertPos = 0;

			if (Items.Contains (_addNewViewModel)) {
				insertPos = Array.FindIndex (Items, t => t == _addNewViewModel);
			}

			Items = Items.Insert (viewModel, insertPos);

			UpdateOptions ();
		}

		void OnPopup_EditCategoryOptionItemViewModel_ValueOfFieldChanged(PopupFieldListViewController popup, OptFieldViewModel field)
		{
			UpdateOptions ();
		}

		/// <summary>
		/// Every RaiseValuePropertyChanged, including the one in UpdateOptions, also reaches
		/// RaiseParentValueChanged.
		/// </summary>
		protected override void OnRaiseValuePropertyChanged ()
		{
			base.OnRaiseValuePropertyChanged ();

			RaiseParentValueChanged ();
		}

		void RaiseParentValueChanged()
		{
			// Persisting happens only while an edit popup with a tagged row is open; moves,
			// deletes and adds alone stop here.
			if (_editPopup == null || _editPopup.Tag == null) {
				return;
			}

			CategoryOptionItemViewModel editItemViewModel = null;

			if (_editPopup != null) {
				editItemViewModel = (CategoryOptionItemViewModel)_editPopup.Tag;
				// The edited row pushes its pending changes before the controller persists.
				editItemViewModel.PreparePersistChanged ();
			}

			var controller = OptionsViewController.Current;

			var updatedOptions = controller.PersistChanges ();

			if (updatedOptions == null) {
				return;
			}
			
			// update all values in case of user updated id

			try{

				// Rows whose id is not found in the new category keep their old model.
				var newExtraGroup = updatedOptions.ExtraGroups.FirstOrDefault (extraGroup => extraGroup.Id == ExtraGroup.Id);

				var newCategory = newExtraGroup.Categories.First (category => category.Id == Model.Id);

				ExtraGroup = newExtraGroup;

				Model = newCategory;

				foreach (var itemViewModel in Items.OfType<CategoryOptionItemViewModel>()) {
					var newItem = newCategory.Items.FirstOrDefault (item => item.Id == itemViewModel.Model.Id);
					if (newItem != null) {
						itemViewModel.Setup (newItem, newExtraGroup, updatedOptions);
					}
				}

				if(editItemViewModel != null){
					_editPopup.Page = editItemViewModel.BuildEditPage (Model.RestrictBundling,ExtraGroup.RestrictCategories, _isYourTaxItem);
				}

			}
			catch(Exception){
				if(_editPopup != null)
					_editPopup.Close ();				
			}
		}

		/// <summary>
		/// Backs _isBundleItem; the controller decides for each item.
		/// </summary>
		bool IsBundledItem(CategoryOptionItemViewModel item)
		{
			return Controller.CheckIsBundledExtraItem (Model, item.Model);
		}

		void UpdateItems()
		{
			// Commands and _addNewViewModel must exist before CreateItem runs, because each row
			// takes them at creation.
			_moveItemUp = CACommand<CategoryOptionItemViewModel>.Create (MoveItemUp);
			_moveItemDown = CACommand<CategoryOptionItemViewModel>.Create (MoveItemDown);	
			_editItem = CACommand<CategoryOptionItemViewModel>.Create (EditItem);
			_deleteItem = CACommand<CategoryOptionItemViewModel>.Create (DeleteItem);

			_addNewViewModel = new CategoryAddNewViewModel (CACommand.Create (AddItem)) {
				IsEnabled = IsEnabled
			};

			_isBundleItem = IsBundledItem;

			var viewModels = new List<OptFieldViewModel>();

			// A null or empty Model.Items leaves only the add-new row, if allowed, or no rows.
			if (Model.Items != null && Model.Items.Length > 0) {

				var items = Model.Items.Select (x => CreateItem (x)).ToList ();

				viewModels.AddRange(items);
			}

			// The add-new row appears when categories are unrestricted, or when they are
			// restricted but _allowYourBusiness is set.
			if (!ExtraGroup.RestrictCategories || _allowYourBusiness)
			{
				viewModels.Add(_addNewViewModel);
			}

			Items = viewModels.ToArray ();
		}

		void UpdateOptions()
		{	
			// Only item rows are taken, so the add-new row never reaches Model.Items; order
			// follows Items.
			var itemViewModles = Items.OfType<CategoryOptionItemViewModel>();

			if (itemViewModles != null) {
				Model.Items = itemViewModles.Select (x => x.Model).ToArray ();
			} else {
				Model.Items = new OptionsExtraItem[0];
			}

			RaiseValuePropertyChanged ();
		}

		/// <summary>
		/// Each row receives the shared commands and predicate and takes this group's enabled and
		/// read-only state.
		/// </summary>
		CategoryOptionItemViewModel CreateItem(OptionsExtraItem item)
		{
			return new CategoryOptionItemViewModel (item, ExtraGroup, Options) {
				MoveUpCommand = _moveItemUp,
				MoveDownCommand = _moveItemDown,
				DeleteCommand = _deleteItem,
				EditCommand = _editItem,
				IsBundleItemProvider = _isBundleItem,
				IsEnabled = IsEnabled,
				IsReadOnly = IsReadOnly,
			};
		}
	}
}
