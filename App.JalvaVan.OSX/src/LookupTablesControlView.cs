/*
 * Displays a LookupTablesControlViewModel as a nested table with an Add button. Each item is one
 * row, with columns for lower limit, upper limit, price modifier and a delete cell. The inner
 * TableViewSource builds a new cell view model for each cell, whose setter converts the entered
 * value and writes it to that row's item view model. Adding and deleting go through the control
 * view model.
 */
using System;
using System.Collections.ObjectModel;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.OSX.Area.Options;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using App.JalvaVan.OSX.Area.Options.FieldViews;

namespace App.JalvaVan.OSX
{
	[Register ("LookupTablesControlView")]
	public class LookupTablesControlView : OptFieldView
	{
		/// <summary>
		/// Created once and reused for every view model assigned later.
		/// </summary>
		readonly TableViewSource _source = new TableViewSource ();

		public LookupTablesControlView ()
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Outlets are connected only after the nib loads, so the source is attached here.
			TableView.Source = _source;
		}

		protected override void SetViewModel (OptFieldViewModel value)
		{
			base.SetViewModel (value);
			// The cast throws for any other view-model type.
			_source.ViewModel = (LookupTablesControlViewModel)value;

			// Outlets may still be null if a view model arrives before the nib has loaded.
			if (TableView != null)
				TableView.ReloadData ();

			if (ButtonAdd != null)
				ButtonAdd.Enabled = ViewModel.IsEnabled;
		}

		[Action ("AddNew:")]
		void AddNew (NSObject sender)
		{
			var sourceViewModel = _source.ViewModel;
			if (sourceViewModel != null) {
				sourceViewModel.AddNew ();
			}
		}

		[Outlet]
		NSTableColumn AddTableColumn { get; set; }

		[Outlet]
		NSButton ButtonAdd { get; set; }

		[Outlet]
		NSTableView TableView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (AddTableColumn != null) {
				AddTableColumn.Dispose ();
				AddTableColumn = null;
			}

			if (TableView != null) {
				TableView.Dispose ();
				TableView = null;
			}

			if (ButtonAdd != null) {
				ButtonAdd.Dispose ();
				ButtonAdd = null;
			}
		}

		class TableViewSource : NSTableViewSource
		{
			/// <summary>
			/// These must match the column identifiers in the interface file; for any other column,
			/// the reused view or null is returned unchanged.
			/// </summary>
			const string LowerLimitCol = "LowerLimit";
			const string UpperLimitCol = "UpperLimit";
			const string PriceModifierCol = "PriceModifier";
			const string AddCol = "Add";
			LookupTablesControlViewModel _viewModel;
			ObservableCollection<LookupTableItemViewModel> _items;

			public TableViewSource ()
			{
			}

			public LookupTablesControlViewModel ViewModel {
				get { return _viewModel; } 
				set {
					_viewModel = value;
					// Caches the item collection at assignment; row count and rows are read from
					// this cache.
					_items = _viewModel != null ? _viewModel.Items : null;
				}
			}

			public override int GetRowCount (NSTableView tableView)
			{
				return _items != null ? _items.Count : 0;
			}

			public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
			{
				var sourceViewModel = ViewModel;
				var itemViewModel = _items [row];

				var cellView = (OptFieldCellView)tableView.MakeView (tableView.Identifier, this);
				switch (tableColumn.Identifier) {
				case LowerLimitCol:
					if (cellView == null) {
						cellView = new OptTextFieldRectCellView { Identifier = tableColumn.Identifier };
					}
					cellView.ViewModel = new OptFieldCellViewModel (itemViewModel.LowerLimit,
						value => {
							var result = Convert.ToInt32 (value);
							itemViewModel.LowerLimit = result;
							return result;
						},
						ConvertUtils.CanConvertToInt, 
						itemViewModel.IsReadOnly, true);
					break;
				case UpperLimitCol:
					if (cellView == null) {
						cellView = new OptTextFieldRectCellView { Identifier = tableColumn.Identifier };
					}
					cellView.ViewModel = new OptFieldCellViewModel (itemViewModel.UpperLimit,
						value => {
							var result = Convert.ToInt32 (value);
							itemViewModel.UpperLimit = result;
							return result;
						},
						ConvertUtils.CanConvertToInt, 
						itemViewModel.IsReadOnly, true);
					break;
				case PriceModifierCol:
					if (cellView == null) {
						cellView = new OptTextFieldRectCellView { Identifier = tableColumn.Identifier };
					}
					cellView.ViewModel = new OptFieldCellViewModel (itemViewModel.PriceModifier,
						value => {
							var result = Convert.ToDouble (value);
							itemViewModel.PriceModifier = result;
							return result;
						},
						ConvertUtils.CanConvertToDouble, 
						itemViewModel.IsReadOnly, true);
					break;
				case AddCol:
					if (cellView == null) {
						cellView = new OptDeleteCellView { Identifier = tableColumn.Identifier };
					}
					// Deleting removes the item from the collection, whose change handler raises
					// the control's height and value notifications.
					cellView.ViewModel = new OptFieldCellViewModel {
						DeleteCommand = new CACommand (() => sourceViewModel.DeleteItem (itemViewModel), null), IsEnabled = itemViewModel .IsEnabled
					};
					break;
				default:
					break;
				}

				return cellView;
			}

			public override float GetRowHeight (NSTableView tableView, int row)
			{
				var item = _items [row];
				if (item is IKnowRowHeightField) {
					return ((IKnowRowHeightField)item).RowHeight; 
				}
				// Rows are LookupTableItemViewModel instances reporting 70; 42 is a fallback.
				return 42;
			}
		}
	}
}
