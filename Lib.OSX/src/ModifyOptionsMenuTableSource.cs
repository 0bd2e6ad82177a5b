/*
 * Supplies rows for a menu list of (title, item) pairs, where a null item marks a section header.
 * The selection filter lets only item rows be selected. It also highlights the chosen row and
 * unhighlights the previous one by setting IsSelected on row views directly. SelectionDidChange
 * passes the table's selected row to any MenuSelected subscribers.
 */
using Lib.Common.OptionsTool;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.Collections.Generic;

namespace Lib.OSX
{
    public class ModifyOptionsMenuTableSource : NSTableViewSource
    {
        public delegate void MenuSelectedEvent(int index);

        /// <summary>
        /// A value of -1 means no row has been highlighted yet.
        /// </summary>
        private int _lastSelectedIndex = -1;

        public ModifyOptionsMenuTableSource()
        {
            
        }

        public event MenuSelectedEvent MenuSelected;

        public IList<Tuple<string, LHSMenuItem>> MenuItems { get; set; }

        public int Count { get { return MenuItems != null ? MenuItems.Count : 0; } }

        public NSColor TintColor { get; set;}

        public override int GetRowCount(NSTableView tableView)
        {
            return Count;
        }

        public override float GetRowHeight(NSTableView tableView, int row)
        {
            return 42f;
        }

        public override NSIndexSet GetSelectionIndexes(NSTableView tableView, NSIndexSet proposedSelectionIndexes)
        {
            if (proposedSelectionIndexes.Count > 0) {
                // Only the first proposed index is examined. Example with rows [section, A, B]:
                // proposing row 0 returns an empty set, so the click is refused. Proposing row 2
                // after row 1 highlights 2, unhighlights 1, and records 2.
                foreach (var rowIndex in proposedSelectionIndexes) {
                    var index = (int)rowIndex;
                    var menuItemTuple = MenuItems[index];
                    var menuItem = menuItemTuple.Item2;
                    if (menuItem != null) {
                        UpdateCellState(tableView, index, true);
                        if (_lastSelectedIndex > -1) {
                            UpdateCellState(tableView, _lastSelectedIndex, false);
                        }
                        _lastSelectedIndex = index;
                        return proposedSelectionIndexes;
                    }
                    break;
                }
                return new NSIndexSet();
            }
            return proposedSelectionIndexes;
        }

        public override void SelectionDidChange(NSNotification notification)
        {
            if (MenuSelected != null) {
                var tableView = notification.Object as NSTableView;
                MenuSelected(tableView.SelectedRow);
            }
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
        {
            var menuItemTuple = MenuItems[row];
            var title = menuItemTuple.Item1;
            var menuItem = menuItemTuple.Item2;
            var identifier = MenuItemRowView.CellID;
            // A recycled row is reused when available. Otherwise a new one is created.
            var itemView = tableView.MakeView(identifier, this);
            if (itemView == null) {
                itemView = new MenuItemRowView();
            }
            var itemCell = itemView as MenuItemRowView;
            itemCell.Populate(menuItem == null, title, TintColor);
            // Selection is applied again because a recycled view may still hold another row's
            // highlight.
            itemCell.IsSelected = (row == tableView.SelectedRow);
            return itemView;
        }

        private void UpdateCellState(NSTableView tableView, int index, bool selected) {
            ThreadHelper.EnsureInvokeOnMainThread(() => {
                // Passing false means rows that are off screen return null and are skipped. Those
                // rows get their state from GetViewForItem when they scroll into view.
                var itemView = tableView.GetView(0, index, false);
                if (itemView != null) {
                    var itemCell = itemView as MenuItemRowView;
                    itemCell.IsSelected = selected;
                }
            });
        }
    }
}
