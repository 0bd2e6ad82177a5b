/*
 * Builds and edits the list of categories in one options group, backing each category with a
 * CategoryGroupViewModel and keeping a flat VisibleFields list for display. The constructor wraps
 * every category in Model.Categories, gives each the shared edit, move, delete commands, and
 * subscribes a shared change handler. Add, move, delete and edit all finish in UpdateOptions,
 * which writes the current order back into Model.Categories, raises the value change and rebuilds
 * VisibleFields. The flat list holds the optional add row, each group and, for expanded groups,
 * their items. Its row height is summed from those fields.
 */
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.ModifyOptionsMode;
using App.JalvaVan.OSX.Area.Options.FieldViews;
using Lib.OSX;
using MonoMac.AppKit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using MonoMac.CoreGraphics;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels {
	/// <summary>
	/// Category management field view model.
	/// </summary>
	public class CategoryManagementFieldViewModel : OptFieldViewModel, IKnowRowHeightField {
		#region Constants

		/// <summary>
		/// The visible fields property.
		/// </summary>
		public const string VisibleFieldsProperty = "VisibleFields";

		#endregion

		#region Fields
		OptFieldViewModel[] _visibleFields;
		CACommand<CategoryGroupViewModel> _editItemCommand;
		CACommand<CategoryGroupViewModel> _moveItemUpCommand;
		CACommand<CategoryGroupViewModel> _moveItemDownCommand;
		CACommand<CategoryGroupViewModel> _deleteItemCommand;
		PropertyChangedEventHandler _onItemPropertyChangedHandler;
		WeakReference<CategoryManagementFieldViewModel> _weakThiz;
		private bool _isYourTaxItem;
		private bool _allowYourBusiness;
		private ExtraGroupTopViewModel _addTopViewModel;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryManagementFieldViewModel"/> class.
		/// </summary>
		/// <param name="group">Group.</param>
		/// <param name="controller">Controller.</param>
		/// <param name="options">Options.</param>
		public CategoryManagementFieldViewModel (OptionsExtraGroup group, IModifyOptionsModeController controller, App.JalvaVan.Common.Externals.Options options, bool isYourTaxItem, bool allowYourBusiness, bool editable) {
			// The editable flag sets both IsEnabled and IsReadOnly, and IsEnabled is then passed
			// on to the add row and to every item view model.
			Controller = controller;
			AllowYourBusiness = allowYourBusiness;
			IsEnabled = editable;
			IsReadOnly = !editable;

			Model = group;
			Options = options;
			_isYourTaxItem = isYourTaxItem;
			_allowYourBusiness = allowYourBusiness;

			// View models for categories
			if (Model == null || Model.Categories == null)
				return;

			_editItemCommand = CACommand<CategoryGroupViewModel>.Create (EditItem);
			_moveItemUpCommand = CACommand<CategoryGroupViewModel>.Create (MoveItemUp);
			_moveItemDownCommand = CACommand<CategoryGroupViewModel>.Create (MoveItemDown);
			_deleteItemCommand = CACommand<CategoryGroupViewModel>.Create (DeleteItem);

			// Item view models get a weak reference to this object, and the change handler holds
			// only a weak reference, so their subscriptions do not keep this view model alive.
			_weakThiz = new WeakReference<CategoryManagementFieldViewModel> (this);
			_onItemPropertyChangedHandler = CreatePropertyChangedHandler (new WeakReference(this));

			var list = new List<CategoryGroupViewModel> ();
			foreach (var extraCategory in Model.Categories) {
				var vm = CreateViewModel (extraCategory);
				list.Add (vm);
			}
			CategoryGroups = list.ToArray ();
			// The add row is given AddCommand, which is only shown when the model does not
			// restrict categories.
			_addTopViewModel = new ExtraGroupTopViewModel (AddCommand, Model) { IsEnabled = IsEnabled };

			UpdateVisibleFields ();
		}
		#endregion

		#region Public Members
		/// <summary>
		/// Gets or sets the model.
		/// </summary>
		/// <value>The model.</value>
		public OptionsExtraGroup Model { get; set; }

		public bool AllowYourBusiness { get; set; }

		/// <summary>
		/// Gets the category groups.
		/// </summary>
		/// <value>The category groups.</value>
		public CategoryGroupViewModel[] CategoryGroups { get; private set; }
		/// <summary>
		/// Gets the controller.
		/// </summary>
		/// <value>The controller.</value>
		public IModifyOptionsModeController Controller { get; private set; }

		/// <summary>
		/// Gets the options.
		/// </summary>
		/// <value>The options.</value>
		public App.JalvaVan.Common.Externals.Options Options { get; private set; }
		#endregion

		#region Private Members
		/// <summary>
		/// Creates the view model.
		/// </summary>
		/// <returns>The view model.</returns>
		/// <param name="extraCategory">Extra category.</param>
		CategoryGroupViewModel CreateViewModel (OptionsExtraCategory extraCategory) {
			// New items take the flags captured in the constructor fields, so later changes to the
			// AllowYourBusiness property do not reach them.
			var vm = new CategoryGroupViewModel (_weakThiz, extraCategory, Model, _isYourTaxItem, _allowYourBusiness, Controller, Options, IsEnabled) {
				EditCommand = _editItemCommand,
				MoveUpCommand = _moveItemUpCommand,
				MoveDownCommand = _moveItemDownCommand,
				DeleteCommand = _deleteItemCommand,
			};
			vm.PropertyChanged += _onItemPropertyChangedHandler;
			return vm;
		}
		/// <summary>
		/// Creates the property changed handler.
		/// </summary>
		/// <returns>The property changed handler.</returns>
		/// <param name="wThiz">W thiz.</param>
		static PropertyChangedEventHandler CreatePropertyChangedHandler (WeakReference wThiz) {
			// The lambda is static and captures only the weak reference. Once this view model has
			// been collected, events from items are ignored.
			return (sender, e) => {
				var thiz = wThiz.Target as CategoryManagementFieldViewModel;
				if (thiz != null)
					thiz.OnItemPropertyChanged (sender, e);
			};
		}
		/// <summary>
		/// Handler for property changed on an item
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void OnItemPropertyChanged (object sender, PropertyChangedEventArgs e) {
			// Expanding or collapsing a group only changes which rows are shown. A value change is
			// also forwarded as this field's own value change.
			if (e.PropertyName == "IsExpanded") {
				UpdateVisibleFields ();
			} else if (e.PropertyName == ValueProperty) {
				RaiseValuePropertyChanged ();
				UpdateVisibleFields ();
			}
		}
		#endregion

		#region IKnowRowHeightField implementation

		/// <summary>
		/// Gets the height of the row.
		/// </summary>
		/// <value>The height of the row.</value>
		public float RowHeight {
			get {
				// Every visible field must implement IKnowRowHeightField, or the cast below
				// throws. Each adds its height plus 1 for a spacer. For example, two fields of 30
				// give 50 + 31 + 31 = 112.
				if (_visibleFields == null)
					return 50;
				// top part + sum(items) + spacer(s)
				return 50
					+ _visibleFields.Aggregate(0f, (value, item) => value + ((IKnowRowHeightField)item).RowHeight + 1);
			}
		}

		/// <summary>
		/// Gets the visible fields.
		/// </summary>
		/// <value>The visible fields.</value>
		public OptFieldViewModel[] VisibleFields {
			get { return _visibleFields; }
			private set {
				// The check compares references. UpdateVisibleFields always builds a new array, so
				// every rebuild raises both notifications, RowHeight first.
				if (_visibleFields == value)
					return;
				_visibleFields = value;
				RaisePropertyChanged ((IKnowRowHeightField f) => f.RowHeight);
				RaisePropertyChanged (VisibleFieldsProperty);
			}
		}

		/// <summary>
		/// Updates the visible fields.
		/// </summary>
		internal void UpdateVisibleFields () {
			var visibleFields = new List<OptFieldViewModel> ();
			// When categories are restricted, the add row is left out and only the existing groups
			// and their items appear.
			if (!Model.RestrictCategories) {
				visibleFields.Add (_addTopViewModel);
			}
			foreach (var cg in CategoryGroups) {
				visibleFields.Add (cg);
				// Item rows follow their group directly, so the order of CategoryGroups sets the
				// display order.
				if (cg.IsExpanded && cg.Items != null)
					visibleFields.AddRange (cg.Items);
			}
			VisibleFields = visibleFields.ToArray ();
		}
		#endregion

		#region Command implementations
		public ICommand AddCommand {
			// Each read creates a new command bound to DoAdd.
			get { return new CACommand (DoAdd); }
		}

		void DoAdd () {
			// Create view model
			var newCategoryGroup = CreateViewModel (new OptionsExtraCategory {
				Title = "New Category"
			});

			// Insert in category groups
			CategoryGroups = CategoryGroups.AddNew (newCategoryGroup);
			// The new category exists only in CategoryGroups until UpdateOptions copies the list
			// into Model.Categories.
			UpdateOptions ();
		}
		void MoveItemUp (CategoryGroupViewModel item) {
			CategoryGroups.MoveUp (item);
			UpdateOptions ();
		}
		void MoveItemDown (CategoryGroupViewModel item) {
			CategoryGroups.MoveDown (item);
			UpdateOptions ();
		}
		void DeleteItem (CategoryGroupViewModel item) {
			CategoryGroups = CategoryGroups.Remove (item);
			UpdateOptions ();
		}
		/// <summary>
		/// Needs a key window with a content view, or nothing happens. The text field writes each
		/// new value straight into item.Model.Title. After the popup closes, the old and new titles
		/// are compared: editing "Food" to "Food and Drink" triggers UpdateOptions, while leaving
		/// it unchanged does not.
		/// </summary>
		async void EditItem (CategoryGroupViewModel item) {
			var window = NSApplication.SharedApplication.KeyWindow;
			if (window == null || window.ContentView == null)
				return;
			var oldText = item.Model.Title;
			var vc = new PopupFieldListViewController ();
			vc.Page = new OptionsPageViewModel ("Edit Category", new OptFieldViewModel [] {
				new CategoryLabelFieldViewModel("Category"),
				new TextEditFieldViewModel ("Edit Category", item.Model.Title,
					value => {
						string valueString = (string)value;
						item.Model.Title = valueString;
						return valueString;
					}
				)
			});
			await vc.ShowPopupAsync (window);
			if (item.Model.Title != oldText)
				UpdateOptions ();
		}

		#endregion

		#region Persistence
		void UpdateOptions () {
			// Model.Categories is replaced before the value change is raised, so listeners read
			// the new order and contents.
			Model.Categories = CategoryGroups.Select (x => x.Model).ToArray ();
			RaiseValuePropertyChanged ();
			UpdateVisibleFields ();
		}
		#endregion
	}
}
