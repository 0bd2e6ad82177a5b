/*
 * A table source for client selection that hands row count, row views, row lookup and the
 * view-model collection to a wrapped SelectionItemTableViewSource for ClientPage, adding only its
 * own handling of selection and editing mode.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.CoreGraphics;
using Lib.OSX.AppCore;
using Lib.Common.Pages;

namespace Lib.OSX
{
	public class ClientSelectionModeTableSource : CATableViewSource
	{
		readonly SelectionItemTableViewSource<ClientPage> _tableViewSource;

		public ClientSelectionModeTableSource()
			: this(null)
		{}

		public ClientSelectionModeTableSource(SelectionItemViewModelCollection<ClientPage> _viewModels)
		{
			_tableViewSource = new SelectionItemTableViewSource<ClientPage>(_viewModels);
		}

		public SelectionItemViewModel<ClientPage> GetClientItemViewModel(int row)
		{
			return _tableViewSource.GetSelectionItemViewModel(row);
		}

		public SelectionItemViewModelCollection<ClientPage> ViewModels
		{
			set { _tableViewSource.ViewModels = value; }
			get { return _tableViewSource.ViewModels; }
		}

		public override int GetRowCount(NSTableView tableView)
		{
			return _tableViewSource.GetRowCount(tableView);
		}

		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			return _tableViewSource.GetViewForItem(tableView, tableColumn, row);
		}

		public override NSIndexSet GetSelectionIndexes(NSTableView tableView, NSIndexSet proposedSelectionIndexes)
		{
			var shouldRowsSelected = _tableViewSource.ShouldRowsSelected(tableView, proposedSelectionIndexes);
			// The proposed selection is either accepted whole or replaced with an empty set, so a
			// partial selection is never returned.
			return shouldRowsSelected ? proposedSelectionIndexes : new NSIndexSet();
		}

		public override bool IsEditing
		{
			get { return base.IsEditing; }
			set
			{
				base.IsEditing = value;
				// The wrapped source gets the value read back from base rather than the incoming
				// value, so both hold whatever the base property ended up storing.
				_tableViewSource.IsEditing = base.IsEditing;
			}
		}
	}
}
