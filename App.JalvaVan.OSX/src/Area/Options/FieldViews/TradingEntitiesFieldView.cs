/*
 * Shows trading entities as a table whose cells edit TradingEntityViewModel rows in place.
 * UpdateModelToView hands the field's view model to a private table source, which keeps its Items
 * array, then attaches the source and reloads. For each cell, the source reuses or creates a cell
 * view matched to the column identifier. It gives that cell a fresh OptFieldCellViewModel whose
 * setter converts the entered value and writes it to the row.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX.AppCore;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
	[Register ("TradingEntitiesFieldView")]
	public class TradingEntitiesFieldView : OptFieldView
	{
		[Outlet] NSScrollView ScrollView { get; set; }
		[Outlet] NSTableView TableView { get; set; }

		readonly TableViewSource _source = new TableViewSource ();

		public TradingEntitiesFieldView ()
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			TableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
		}

		public override void UpdateModelToView ()
		{
			base.UpdateModelToView ();

			// The source is updated before the outlet check, so it is current whenever the table
			// is attached.
			_source.ViewModel = (TradingEntitiesFieldViewModel)ViewModel;

			if (TableView == null)
				return;

			TableView.Source = _source;
			TableView.ReloadData ();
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
			/// Array taken from ViewModel.Items when ViewModel is set; the table reads only this
			/// array, so setting ViewModel again is what picks up a replaced Items array.
			/// </summary>
			TradingEntityViewModel[] _items;
			TradingEntitiesFieldViewModel _viewModel;

			const string BusinessTypeCol = "BusinessType";
			const string BaseFigureCol = "BaseFigure";
			const string LimitedCoCol = "LimitedCo";
			const string FPADocumentCol = "FPADocument";
			const string AuditCol = "Audit";
			const string MinimumFeeCol = "MinimumFee";
			const string FPATextCol = "FPAText";

			public TradingEntitiesFieldViewModel ViewModel {
				get { return _viewModel; }
				set {
					_viewModel = value;
					// A null view model leaves the table with zero rows.
					_items = _viewModel?.Items;
				}
			}

			public override int GetRowCount (NSTableView tableView)
			{
				return _items != null ? _items.Length : 0;
			}

			public override float GetRowHeight (NSTableView tableView, int row)
			{
				// The table asks only for rows below GetRowCount, so the index stays within
				// _items.
				return _items [row].RowHeight;
			}

			public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
			{
				// MakeView returns a recycled cell for this column identifier or null; new cells
				// below get the same identifier so they can be reused later.
				var cellView = (OptFieldCellView)tableView.MakeView (tableColumn.Identifier, this);
				var item = _items [row];

				switch (tableColumn.Identifier) {
				case BusinessTypeCol:
					if (cellView == null)
						cellView = new OptTextFieldCellView {
							Identifier = tableColumn.Identifier
						};
					// The business type name is display only and gets no setter.
					cellView.ViewModel = new OptFieldCellViewModel (item.Name) { IsReadOnly = true };
					break;
				case BaseFigureCol:
					if (cellView == null)
						cellView = new OptTextFieldRectCellView {
							Identifier = tableColumn.Identifier
						};
					cellView.ViewModel = new OptFieldCellViewModel (item.BaseFigure, value => item.BaseFigure = Convert.ToDouble (value), ConvertUtils.CanConvertToDouble, !item.IsEnabled);
					break;
				case LimitedCoCol:
					if (cellView == null)
						cellView = new OptCheckBoxCellView {
							Identifier = tableColumn.Identifier
						};
					cellView.ViewModel = new OptFieldCellViewModel (item.IsLimitedCompany, value => item.IsLimitedCompany = Convert.ToBoolean (value), item.IsEnabled);
					break;
				case FPADocumentCol:
					if (cellView == null)
						cellView = new OptPopupSelectDocumentCellView {
							Identifier = tableColumn.Identifier,
							IsWordFile = true
						};
					// The row name is passed as the label of the document picker.
					cellView.ViewModel = new OptFieldCellViewModel (item.FPADocumentID, value => item.FPADocumentID = Convert.ToInt32 (value), item.IsEnabled) {
						Label = item.Name
					};
					break;
				case AuditCol:
					if (cellView == null)
						cellView = new OptCheckBoxCellView {
							Identifier = tableColumn.Identifier
						};
					cellView.ViewModel = new OptFieldCellViewModel (item.IsAuditRequired, value => item.IsAuditRequired = Convert.ToBoolean (value), item.IsEnabled);
					break;
				case MinimumFeeCol:
					if (cellView == null)
						cellView = new OptTextFieldRectCellView {
							Identifier = tableColumn.Identifier
						};
					cellView.ViewModel = new OptFieldCellViewModel (item.MinimumFee, value => item.MinimumFee = Convert.ToDouble (value), ConvertUtils.CanConvertToDouble, !item.IsEnabled);
					break;
				case FPATextCol:
					if (cellView == null)
						cellView = new OptTextFieldRectCellView {
							Identifier = tableColumn.Identifier
						};
					// FPA text needs no conversion, so no check is passed and the value is cast to
					// string.
					cellView.ViewModel = new OptFieldCellViewModel (item.FPAText, value => item.FPAText = (string)value, null, !item.IsEnabled);
					break;
				default:
					// A column not listed gets no view.
					return null;
				}

				return cellView;
			}
		}
	}
}
