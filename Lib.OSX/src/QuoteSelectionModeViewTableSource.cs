/*
 * Adapts a SelectionItemTableViewSource of QuotePage rows to CATableViewSource by forwarding row
 * count, cell views, row lookup and the view-model collection to it.
 */
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using Lib.Common.Pages;

namespace Lib.OSX
{
	public class QuoteSelectionModeViewTableSource : CATableViewSource {
		private readonly SelectionItemTableViewSource<QuotePage> _tableViewSource;
	
		/// <summary>
		/// Starts with a null collection; ViewModels can be assigned later.
		/// </summary>
		public QuoteSelectionModeViewTableSource () :this(null) {}
		public QuoteSelectionModeViewTableSource(SelectionItemViewModelCollection<QuotePage> viewModels) {
			_tableViewSource = new SelectionItemTableViewSource<QuotePage>(viewModels);
		}
		
		
		public SelectionItemViewModel<QuotePage> GetQuoteItemViewModel(int row)
		{
			return _tableViewSource.GetSelectionItemViewModel(row);
		}
		
		
		public SelectionItemViewModelCollection<QuotePage> ViewModels {
			get {
				return _tableViewSource.ViewModels;
			}
			set {
				_tableViewSource.ViewModels = value;
			}
		}

		public override int GetRowCount (NSTableView tableView)
		{
			return _tableViewSource.GetRowCount(tableView);
		}
		
		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
		{			
			return _tableViewSource.GetViewForItem(tableView,tableColumn,row);
		}
		
		public override bool IsEditing {	
			get {
				return base.IsEditing;
			}
			// Reads base.IsEditing back after setting it, so the inner source always matches the
			// value the base class keeps.
			set {
				base.IsEditing = value;
				_tableViewSource.IsEditing = base.IsEditing;
			}
		}
		
	}
}
