/*
 * Supplies AppKit table content for a collection of selection item view models: a row count, a
 * cell view per row and column, and a check on proposed selections. It derives from no base class,
 * so these are plain methods rather than overrides. Each per-row call reads ViewModels by row, and
 * GetViewForItem copies IsEditing onto the item before building its view.
 */
using Lib.Common.Selection;
using Lib.OSX.AppCore;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Lib.OSX
{
    public class SelectionItemTableViewSource<TClass> where TClass : class, new()
    {
        /// <summary>
        /// Column identifiers, also used as the reuse identifiers for each column's cell views.
        /// </summary>
        public const string COLUMN_NAME_ID = "name";
        public const string COLUMN_DETAILS_ID = "details";

        /// <summary>
        /// One owner object, created with the source and passed to every MakeView call.
        /// </summary>
        private readonly NSObject _viewOwner = new NSObject();

        public SelectionItemTableViewSource(SelectionItemViewModelCollection<TClass> viewModels)
        {
            this.ViewModels = viewModels;
        }

        public SelectionItemTableViewSource()
        {
        }

        public NSObject ViewOwner
        {
            get { return _viewOwner; }
        }

        public SelectionItemViewModelCollection<TClass> ViewModels { get; set; }

        #region Implementation

        public int GetRowCount(NSTableView tableView)
        {
            return ViewModels != null ? ViewModels.Count : 0;
        }

        public NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
        {
            SelectionItemViewModel<TClass> item = ViewModels[row];
            // IsEditing is pushed to the item each time its view is built, so a change shows in a
            // row once that row's view is made again.
            item.IsEditing = IsEditing;

            // Only the name column gets the custom cell; any other column identifier is treated as
            // details.
            if (tableColumn.Identifier == COLUMN_NAME_ID)
            {
                SelectionItemNameCellView view = (SelectionItemNameCellView)tableView.MakeView(COLUMN_NAME_ID, ViewOwner);
                if (view == null)
                {
                    view = new SelectionItemNameCellView();
                    view.Identifier = COLUMN_NAME_ID;
                }

                view.BindViewModel(item);
                return view;
            }
            else
            {
                NSTableCellView view = tableView.MakeView(COLUMN_DETAILS_ID, ViewOwner) as NSTableCellView;
                if (view == null)
                {
                    // A new details cell gets a read-only text field that resizes with the cell to
                    // fill it.
                    view = new NSTableCellView();
                    view.Identifier = COLUMN_DETAILS_ID;
                    view.TextField = new NSTextField(view.Bounds) { Editable = false };
                    view.TextField.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                    view.AddSubview(view.TextField);
                }
                view.TextField.StringValue = item.Details;
                // The text field is enabled when the item is selectable or is being edited.
                ControlUtils.EnableTextField(view.TextField, item.Selectable || item.IsEditing, false);
                return view;
            }
        }

        public SelectionItemViewModel<TClass> GetSelectionItemViewModel(int row)
        {
            // A missing collection, or a row at or above Count, gives null instead of throwing.
            if (ViewModels == null || ViewModels.Count <= row)
                return null;

            return ViewModels[row];
        }

        /// <summary>
        /// Allows the selection only when every proposed row is selectable. An empty set is
        /// allowed, and a missing collection refuses every selection. For example, proposed rows
        /// {0, 2} where row 2 is not selectable return false.
        /// </summary>
        public bool ShouldRowsSelected(NSTableView tableView, NSIndexSet proposedSelectionIndexes)
        {
            if (ViewModels == null) return false;

            bool allowSelection = true;
            if (proposedSelectionIndexes.Count > 0)
            {
                foreach (uint row in proposedSelectionIndexes)
                {
                    SelectionItemViewModel<TClass> item = ViewModels[(int) row];
                    allowSelection = allowSelection && item.Selectable;
                }
            }

            return allowSelection;
        }

        public bool IsEditing { get; set; }

        #endregion
    }
}
