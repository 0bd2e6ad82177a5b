/*
 * Shows category management as a table whose rows are a mixed list of field view models taken from
 * VisibleFields. Each row's view type and reuse identifier are chosen from the runtime type of its
 * item, not from the column, and the item becomes that view's view model. Setting a view model, or
 * a "VisibleFields" change, takes a new copy of the list in the TableViewSource and reloads.
 * Clicking a group row toggles its expanded state instead of selecting it.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.ComponentModel;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("CategoryManagementFieldView")]
    public class CategoryManagementFieldView : OptFieldView
    {
        readonly TableViewSource _source = new TableViewSource();
        public CategoryManagementFieldView()
        {
        }

        /// <summary>
        /// Hides the base property with a typed one. The getter casts whatever base holds.
        /// </summary>
        public new FieldViewModels.CategoryManagementFieldViewModel ViewModel
        {
            get { return (FieldViewModels.CategoryManagementFieldViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            TableView.Source = _source;
        }

        /// <summary>
        /// With a null view model it returns before touching the source, so the source keeps its
        /// previous data and the table is not reloaded.
        /// </summary>
        protected override void SetViewModel(FieldViewModels.OptFieldViewModel value)
        {
            base.SetViewModel(value);
            if (ViewModel == null)
            {
                return;
            }
            _source.ViewModel = (FieldViewModels.CategoryManagementFieldViewModel)value;
            if (TableView != null)
            {
                // Skipped until the outlet is connected. The source already holds the data when
                // AwakeFromNib attaches it.
                TableView.ReloadData();
            }
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // The source keeps a copy of VisibleFields, so it must be refreshed before the reload
            // or the table would show the old rows.
            if (e.PropertyName == "VisibleFields")
            {
                _source.UpdateVisibleItem();
                if (TableView != null)
                {
                    TableView.ReloadData();
                }
            }
        }

        [Outlet]
        NSScrollView ScrollView { get; set; }

        [Outlet]
        NSTableView TableView { get; set; }

        /// <summary>
        /// Disposes the outlets and nulls them, so the reload paths skip the table.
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

        #region Inner Class

        /// <summary>
        /// Rows ignore the column. These identifiers key reusable views by row kind.
        /// </summary>
        class TableViewSource : NSTableViewSource
        {
            private const string DefaultId = "Default";
            private const string OptionGroupId = "OptionGroup";
            private const string OptionItemId = "OptionItem";
            private const string AddId = "Add";

            FieldViewModels.CategoryManagementFieldViewModel  _viewModel;
            /// <summary>
            /// A copy of VisibleFields, replaced by UpdateVisibleItem.
            /// </summary>
            FieldViewModels.OptFieldViewModel[] _visibleFields = null;

            public TableViewSource()
            {
            }

            public FieldViewModels.CategoryManagementFieldViewModel ViewModel
            {
                get
                {
                    return _viewModel;
                }
                set
                {
                    _viewModel = value;
                    UpdateVisibleItem();
                }
            }

            /// <summary>
            /// Public so the outer view can refresh the rows after a "VisibleFields" change without
            /// assigning ViewModel again.
            /// </summary>
            public void UpdateVisibleItem()
            {
                _visibleFields = _viewModel == null ? null : _viewModel.VisibleFields;
            }

            public override int GetRowCount(NSTableView tableView)
            {
                // Zero rows when no view model is set.
                return _visibleFields == null ? 0 : _visibleFields.Length;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
            {
                var item = _visibleFields[row];
                OptFieldView view;
                if (item is ExtraGroupTopViewModel)
                {
                    // ExtraGroupTopViewModel rows use the "Default" identifier and an
                    // ExtraGroupTopView.
                    view = (OptFieldView)tableView.MakeView(DefaultId, this);
                    if (view == null)
                    {
                        view = new ExtraGroupTopView()
                        {
                            Identifier = DefaultId,
                        };
                    }
                }
                else if (item is FieldViewModels.CategoryGroupViewModel)
                {
                    view = (OptFieldView)tableView.MakeView(OptionGroupId, this);
                    if (view == null)
                    {
                        view = new CategoryGroupView()
                        {
                            Identifier = OptionGroupId,
                        };
                    }
                    // Reused views keep their earlier button state, so it is set on every call.
                    // When the model restricts categories, the group's move and delete buttons are
                    // all hidden.
                    var categoryGroupView = view as CategoryGroupView;
                    categoryGroupView.ButtonMoveUpHidden = ViewModel.Model.RestrictCategories;
                    categoryGroupView.ButtonMoveDownHidden = ViewModel.Model.RestrictCategories;
                    categoryGroupView.ButtonDeleteHidden = ViewModel.Model.RestrictCategories;
                }
                else if (item is FieldViewModels.CategoryOptionItemViewModel)
                {
                    view = (OptFieldView)tableView.MakeView(OptionItemId, this);
                    if (view == null)
                    {
                        view = new CategoryOptionItemView()
                        {
                            Identifier = OptionItemId,
                        };
                    }
                    var optionItemView = view as CategoryOptionItemView;
                    // The delete button shows only while AllowYourBusiness is true.
                    optionItemView.ButtonDeleteHidden = !_viewModel.AllowYourBusiness;
                }
                else
                {
                    // Every other item type gets the add row, whose title is set once when its
                    // view is created.
                    view = (OptFieldView)tableView.MakeView(AddId, this);
                    if (view == null)
                    {
                        view = new CategoryAddNewView();
                        (view as CategoryAddNewView).UpdateTitle("Add Extra Item");
                    }
                }
                // The view model is assigned after the type-specific setup, for reused and new
                // views alike.
                view.ViewModel = item;
                return view;
            }

            public override float GetRowHeight(NSTableView tableView, int row)
            {
                var item = _visibleFields[row];
                // Items that implement IKnowRowHeightField give their own height. All other rows
                // are 42 points.
                var knowHeightModel = item as IKnowRowHeightField;
                if (knowHeightModel != null)
                {
                    return knowHeightModel.RowHeight;
                }
                return 42;
            }

            /// <summary>
            /// Returns false for every row, so the table never shows a selection. For a group row,
            /// the click instead flips IsExpanded, so a collapsed group becomes expanded.
            /// </summary>
            public override bool ShouldSelectRow(NSTableView tableView, int row)
            {
                var item = _visibleFields[row];
                var groupModel = item as FieldViewModels.CategoryGroupViewModel;
                if (groupModel != null)
                {
                    groupModel.IsExpanded = !groupModel.IsExpanded;
                }
                return false;
            }
        }

        #endregion
    }
}
