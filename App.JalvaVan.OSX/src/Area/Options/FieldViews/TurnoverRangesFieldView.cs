/*
 * Shows turnover range bands in a table with three integer columns and a delete column. The table
 * source is attached at nib load. The view reloads whenever a new field view model is set or the
 * current one reports a change named Value. Each reload hands the view model to the source again,
 * so the source re-reads Items. Integer cells write back to the band through Convert.ToInt32, and
 * the delete cell calls DeleteItem on the field view model.
 */
using System;
using System.ComponentModel;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX;
using Lib.OSX.AppCore;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
	[Register ("TurnoverRangesFieldView")]
	public class TurnoverRangesFieldView : OptFieldView
	{
		[Outlet] NSScrollView ScrollView { get; set; }
		[Outlet] NSTableView TableView { get; set; }

		readonly TableViewSource _source = new TableViewSource ();

		public TurnoverRangesFieldView ()
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			TableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
			// The source is attached once here; later reloads only swap its view model.
			TableView.Source = _source;
		}

		protected override void SetViewModel (OptFieldViewModel value)
		{
			base.SetViewModel (value);
			ReloadTable ();
		}

		protected override void OnViewModelPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnViewModelPropertyChanged (sender, e);
			// Other property changes, such as row height, don't rebuild the table.
			if (e.PropertyName != nameof(TurnoverRangesFieldViewModel.Value))
				return;
			
			ReloadTable ();
		}

		private void ReloadTable ()
		{
			// Reassigning is needed because DeleteItem and AddNew replace the Items array, and the
			// source keeps the old one until set again.
			_source.ViewModel = (TurnoverRangesFieldViewModel)ViewModel;
			// The outlet may be null before the nib loads; _source is still updated, so the table
			// picks up rows once attached.
			TableView?.ReloadData ();
		}

		void ReleaseDesignerOutlets ()
		{
			if (ScrollView != null) {
				ScrollView.Dispose ();
				ScrollView = null;
			}

			if (TableView != null) {
				TableView.Dispose ();
				TableView = null;
			}
		}

		class TableViewSource : NSTableViewSource
		{
			/// <summary>
			/// Copy of the view model's Items array, read for the row count, the heights and the
			/// cells.
			/// </summary>
			TurnoverRangeViewModel[] _items;
			TurnoverRangesFieldViewModel _viewModel;

			const string LowerLimitCol = "LowerLimit";
			const string UpperLimitCol = "UpperLimit";
			const string PriceModifierCol = "PriceModifier";
			const string ActionsCol = "Actions";

			public TurnoverRangesFieldViewModel ViewModel {
				get { return _viewModel; }
				set {
					_viewModel = value;
					_items = _viewModel?.Items;
				}
			}

			public override int GetRowCount (NSTableView tableView)
			{
				return _items != null ? _items.Length : 0;
			}

			public override float GetRowHeight (NSTableView tableView, int row)
			{
				return _items [row].RowHeight;
			}

			public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
			{
				var cellView = (OptFieldCellView)tableView.MakeView (tableColumn.Identifier, this);
				// Captured so the delete command targets the field view model that was current
				// when this cell was built.
				var sourceViewModel = ViewModel;
				var itemModel = _items [row];

				switch (tableColumn.Identifier) {
				case LowerLimitCol:
					if (cellView == null)
						cellView = new OptTextFieldCellView {
							Identifier = tableColumn.Identifier
						};
					// Each integer cell passes the band's IsReadOnly flag and CanConvertToInt, and
					// the setter stores the entry through Convert.ToInt32, e.g. "250" becomes 250.
					cellView.ViewModel = new OptFieldCellViewModel (
						itemModel.LowerLimit,
						value => itemModel.LowerLimit = Convert.ToInt32 (value),
						ConvertUtils.CanConvertToInt,
						itemModel.IsReadOnly,
						true);
					break;
				case UpperLimitCol:
					if (cellView == null)
						cellView = new OptTextFieldCellView {
							Identifier = tableColumn.Identifier
						};
					cellView.ViewModel = new OptFieldCellViewModel (
						itemModel.UpperLimit,
						value => itemModel.UpperLimit = Convert.ToInt32 (value),
						ConvertUtils.CanConvertToInt,
						itemModel.IsReadOnly,
						true);
					break;
				case PriceModifierCol:
					if (cellView == null)
						cellView = new OptTextFieldCellView {
							Identifier = tableColumn.Identifier
						};
					cellView.ViewModel = new OptFieldCellViewModel (
						itemModel.PriceModifier,
						value => itemModel.PriceModifier = Convert.ToInt32 (value),
						ConvertUtils.CanConvertToInt,
						itemModel.IsReadOnly,
						true);
					break;
				case ActionsCol:
					if (cellView == null)
						cellView = new OptDeleteCellView {
							Identifier = tableColumn.Identifier
						};
					// The delete cell is enabled from the band's IsEnabled, which the field view
					// model copies from its own.
					cellView.ViewModel = new OptFieldCellViewModel {
						DeleteCommand = new CACommand (() => sourceViewModel.DeleteItem (itemModel)),
						IsEnabled = itemModel.IsEnabled
					};
					break;
				default:
					// An unknown column identifier gets no view.
					return null;
				}

				return cellView;
			}

		}
	}
}
