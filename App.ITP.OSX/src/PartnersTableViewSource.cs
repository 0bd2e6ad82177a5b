/*
 * Feeds the partner list to an NSTableView with 50-point rows, reusing or creating PartnerCellView
 * cells under the identifier "Cell". The Editabled and CanDelete flags, both true by default, are
 * passed to each cell. SelectedIndex records the chosen row, -1 meaning none. On a selection
 * change the new cell is marked selected, the previously selected cell is unmarked, and the
 * controller is told which row to choose.
 */
using System;
using App.ITP.Common.Externals;
using Lib.OSX;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace App.ITP.OSX
{
    public class PartnersTableViewSource : MonoMac.AppKit.NSTableViewSource
    {
		#region Constructors

        /// <summary>
        /// Also read in GetViewForItem, so cells that are redrawn or reused show the right
        /// selection state.
        /// </summary>
        public int SelectedIndex = -1;
        private DataEntryModeViewController _controller;
        
        public PartnersTableViewSource(DataEntryModeViewController controller) 
        {
            _controller = controller;
            
            Editabled = true;
            CanDelete = true;
        }
        
        public Partner[] Partners { get; set; }
        public bool Editabled { get; set;}
        public bool CanDelete { get; set;}

		public override int GetRowCount(NSTableView tableView)
		{
            return Partners != null ? Partners.Length : 0;
		}

		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
		{
            // Reuses a cell registered under "Cell" when the table has one; otherwise creates one
            // with that identifier and the controller wired in.
            var view = (PartnerCellView)tableView.MakeView("Cell", this);
            
            if (view == null)
            {
                view = new PartnerCellView
                {
                    Identifier = "Cell",
                    Controller = _controller
                };
            }

            // A row index past the end of Partners returns the view unpopulated.
            if (Partners.Length > row)
            {
                view.Populate(Partners[row], row, Editabled, CanDelete);
                view.SetAsSelected(row == SelectedIndex);
            }

            return view;
		}

		public override float GetRowHeight(NSTableView tableView, int row)
		{
            return 50f;
		}

		public override void SelectionDidChange(NSNotification notification)
		{
            var tableView = notification.Object as NSTableView;

            var selectedView = GetSelectedCellView(tableView);

            if (selectedView != null)
            {
                // selected new cell

                selectedView.SetAsSelected(true);

                var previousIndex = this.SelectedIndex;

                // assume the new selection index has the right value (I noticed by experience)
                this.SelectedIndex = tableView.SelectedRow;

                // The previous cell is unmarked only if its index is still within the table;
                // GetView with false does not create a view, so an off-screen row gives null and
                // is skipped.
                if (previousIndex != -1 && previousIndex < tableView.RowCount)
                {
                    // "deselect" last selected row
                    var cellView = tableView.GetView(0, previousIndex, false) as PartnerCellView;
                    if (cellView != null && cellView != selectedView)
                    {
                        cellView.SetAsSelected(false);
                    }
                }
            }

		    // access the table's selected row index
		    this.SelectedIndex = (tableView.SelectedRow == -1) ? this.SelectedIndex : tableView.SelectedRow;

            // check if row is selected
            if (this.SelectedIndex >= 0 && this.SelectedIndex < tableView.RowCount)
            {
                // If the selection was cleared, the table reports -1 and the previous index is
                // kept. Example: with SelectedIndex 2 and the selection cleared, it stays 2 and
                // ChooseDirector(2) is called again.
                _controller.ChooseDirector(this.SelectedIndex);
            }
		}

      
        /// <summary>
        /// Returns null when there is no table, no row is selected, the index is out of range, or
        /// the row's view is not a loaded PartnerCellView.
        /// </summary>
        PartnerCellView GetSelectedCellView(NSTableView tableView)
        {
            if (tableView == null)
            {
                return null;
            }

            var selectedRowIndex = tableView.SelectedRow;

            if (selectedRowIndex < 0 ||
                selectedRowIndex >= tableView.RowCount)
            {
                return null;
            }

            var cellView = tableView.GetView(0, selectedRowIndex, false) as PartnerCellView;

            return cellView;
        }

		#endregion
    }
}
