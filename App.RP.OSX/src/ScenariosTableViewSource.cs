/*
 * Feeds a list of scenario strings into a table, with one 30-point CustomSolutionCellView per row.
 * It keeps each cell's selected look in step with the table's selection: before the selection
 * moves, the old row's cell is cleared, and after it moves, the new row's cell is marked.
 */
using System;
using System.Collections.Generic;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace App.RP.OSX
{
	public class ScenariosTableViewSource : Lib.OSX.AppCore.CATableViewSource
	{
		public ScenariosTableViewSource ()
		{
		}

		public IList<string> Scenarios { get; set; }

		public override int GetRowCount (NSTableView tableView)
		{
			// A null list shows an empty table.
			return (Scenarios != null) ? Scenarios.Count : 0;
		}

		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			// Reuses a cell registered under "Cell". A new cell gets that identifier so later
			// calls can reuse it.
			var cellView = (CustomSolutionCellView)tableView.MakeView ("Cell", this);
			if (cellView == null) {
				cellView = new CustomSolutionCellView { Identifier = "Cell" };
			}
			cellView.Populate (Scenarios [row]);
			// Reused cells are reset here, so each shows the current selection state.
			cellView.SetAsSelected (tableView.SelectedRow == row);
			return cellView;
		}

		public override float GetRowHeight (NSTableView tableView, int row)
		{
			return 30f;
		}

		public override bool SelectionShouldChange (NSTableView tableView)
		{
			int oldSelectedRow = tableView.SelectedRow;

			// SelectedRow is -1 when nothing is selected, so the range check skips the clear.
			if (oldSelectedRow >= 0 && oldSelectedRow < tableView.RowCount) {				
				// Column 0, and false means rows without a cell give null instead of creating one.
				var cellView = (CustomSolutionCellView)tableView.GetView (0, oldSelectedRow, false);
				if (cellView != null) {
					cellView.SetAsSelected (false);
				}
			}
			// The selection change is always allowed; this override only clears the old look.
			return true;
		}

		public override void SelectionDidChange (NSNotification notification)
		{
			base.SelectionDidChange (notification);

			NSTableView tableView = notification.Object as NSTableView;
			if (tableView == null) {
				return;
			}

			int newSelectedRow = tableView.SelectedRow;
			if (newSelectedRow >= 0 && newSelectedRow < tableView.RowCount) {
				var cellView = (CustomSolutionCellView)tableView.GetView (0, newSelectedRow, false);
				if (cellView != null) {
					cellView.SetAsSelected (true);
				}
			}
		}
	}
}
