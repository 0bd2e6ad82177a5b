/*
 * Shows the service levels of a ServiceLevelsEditLevelFieldViewModel in an NSTableView, with one
 * editable row per level. Setting the view model re-subscribes to its PropertyChanged. An "Items"
 * change or UpdateModelToView then hands the model to the nested source and reloads the table. The
 * source builds or reuses a cell view per column and binds it to a per-cell view model whose
 * lambda writes edits back to that row's item. Row action commands call the field view model's
 * move and delete methods.
 */
using System;
using System.ComponentModel;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
	[Register ("ServiceLevelsEditLevelFieldView")]
	public class ServiceLevelsEditLevelFieldView : OptFieldView
	{
		#region Constructors		
		/// <summary>
		/// One source object lives as long as the view and only its view model is swapped, so
		/// AwakeFromNib attaches it once.
		/// </summary>
		readonly TableViewSource _source = new TableViewSource();
		
		// Called when created from unmanaged code
		public ServiceLevelsEditLevelFieldView ()
		{
		}

		public new ServiceLevelsEditLevelFieldViewModel ViewModel {
			get {
				return (ServiceLevelsEditLevelFieldViewModel)base.ViewModel;
			}
			set {
				base.ViewModel = value;
			}
		}

		protected override void SetViewModel (OptFieldViewModel value)
		{
			// Detaching from the outgoing model first keeps a replaced model from still reloading
			// this table.
			if (ViewModel != null) {
				ViewModel.PropertyChanged -= new PropertyChangedEventHandler (OnServiceLevelsManagerPropertyChanged);
			}

			base.SetViewModel (value);

			if (ViewModel != null) {
				// Removing before adding leaves exactly one handler attached even when the same
				// model is set again.
				ViewModel.PropertyChanged -= new PropertyChangedEventHandler (OnServiceLevelsManagerPropertyChanged);
				ViewModel.PropertyChanged += new PropertyChangedEventHandler (OnServiceLevelsManagerPropertyChanged);
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			TableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
			TableView.Source = _source;
		}

		public override void UpdateModelToView ()
		{
			base.UpdateModelToView ();

			UpdateTableViewSource ();
		}

		private void OnServiceLevelsManagerPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Items") {
				UpdateTableViewSource ();
			}
		}

		private void UpdateTableViewSource ()
		{
			// The source copies Items only when its ViewModel is assigned, so it must be
			// reassigned on each change. TableView is null until the nib outlets are connected.
			_source.ViewModel = ViewModel;

			if (TableView != null) {
				TableView.ReloadData ();
			}
		}

		[Outlet]
		DisableVerticalScrollView ScrollView { get; set; }

		[Outlet]
		NSTableView TableView { get; set; }

		private void ReleaseDesignerOutlets ()
		{
			if (ScrollView != null) 
			{
				ScrollView.Dispose ();
				ScrollView = null;
			}
			if (TableView != null) 
			{
				TableView.Dispose ();
				TableView = null;
			}
		}
		#endregion
		private class TableViewSource : NSTableViewSource
		{
			/// <summary>
			/// These strings must match the column identifiers in the nib; a column with any other
			/// identifier gets a null cell view.
			/// </summary>
			private const string NameColId = "Name";
			private const string AllowItemSelectionCol = "AllowItemSelection";
			private const string BundledDiscountCol = "BundledDiscount";
			private const string RelatedDocumentCol = "RelatedDocument";
			private const string ZeroBaseFigureCol = "ZeroBaseFigure";
			private const string ActionsCol = "Actions";

			/// <summary>
			/// Snapshot of the model's Items taken in the ViewModel setter; row indexes refer to
			/// this array.
			/// </summary>
			private ServiceLevelViewModel [] _items;
			private ServiceLevelsEditLevelFieldViewModel _viewModel;

			public TableViewSource()
			{
			}

			public ServiceLevelsEditLevelFieldViewModel ViewModel {
				get { return _viewModel; }
				set {
					_viewModel = value;
					_items = _viewModel.Items;
				}
			}

			/// <summary>
			/// Set each time a cell of that column is built, so the hide rules in GetViewForItem
			/// take effect only on later cell requests.
			/// </summary>
			public NSTableColumn ZeroBaseFigureColumn { get; set; }
			public NSTableColumn ActionsColumn { get; set; }
			

			public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
			{
				var item = _items [row];
				// MakeView returns a reusable view with the column's identifier, or null, in which
				// case each case creates its own cell type.
				OptFieldCellView view = (OptFieldCellView)tableView.MakeView (tableColumn.Identifier, this);

				if (ZeroBaseFigureColumn != null) {
					ZeroBaseFigureColumn.Hidden = _viewModel.IsYourTax;
				}

				if (ActionsColumn != null) {
					// For example, IsYourTax true with AllowYourBussiness false hides the column,
					// and any other combination shows it.
					ActionsColumn.Hidden = !_viewModel.AllowYourBussiness && _viewModel.IsYourTax;
				}

				switch (tableColumn.Identifier)
				{
					case NameColId:
						if(view == null) {
							view = new OptTextFieldCellView () { Identifier = tableColumn.Identifier };
						}
						// Each setter lambda stores the edited value in the row's item and returns
						// it.
						view.ViewModel = new OptFieldCellViewModel (item.Name, value => {
							var str = (string)value;
							item.Name = str;
							return str;
						}, readOnly: !item.IsEnabled);
						return view;
					case AllowItemSelectionCol:
						if(view == null) {
							view = new OptCheckBoxCellView () { Identifier = tableColumn.Identifier };
						}
						view.ViewModel = new OptFieldCellViewModel (item.AllowItemSelection, value => {
							var b = (bool)value;
							item.AllowItemSelection = b;
							return b;
						}, item.IsEnabled);
						return view;
					case BundledDiscountCol:
						if (view == null) {
							view = new OptTextFieldRectCellView() { Identifier = tableColumn.Identifier };
						}
						// The second lambda accepts only text that parses as an Int32, so "15"
						// passes while "1.5" and "" do not. The first lambda parses the text into
						// the percentage.
						view.ViewModel = new OptFieldCellViewModel (item.BundledDiscountPercentage, value =>
						{
							var p = Int32.Parse((string)value);
							item.BundledDiscountPercentage = p;
							return p;
						}, value =>
						{
							return IsIntegerString((string)value);
						}, readOnly: !item.IsEnabled);
						return view;
					case RelatedDocumentCol:
						if(view == null) {
							view = new OptPopupSelectDocumentCellView() { Identifier = tableColumn.Identifier, IsWordFile = false };
						}
						view.ViewModel = new OptFieldCellViewModel (item.RelatedDocumentId, value =>
						{
							var doc = (int)value;
							item.RelatedDocumentId = doc;
							return doc;
						}, item.IsEnabled) {
							Label = item.Name
						};
						return view;
					case ZeroBaseFigureCol:
						if(view == null) {
							view = new OptCheckBoxCellView () { Identifier = tableColumn.Identifier };
						}
						view.ViewModel = new OptFieldCellViewModel (item.ZeroBaseFigure, value => {
							var b = (bool)value;
							item.ZeroBaseFigure = b;
							return b;
						}, item.IsEnabled);
						ZeroBaseFigureColumn = tableColumn;
						return view;
					case ActionsCol:
						// Captured so the commands act on the field view model that was current
						// when the cell was built.
						var sourceViewModel = ViewModel;
						if(view == null) {
							view = new OptActionsVMoveDeleteCellView{ Identifier = tableColumn.Identifier };
						}
						view.ViewModel = new OptFieldCellViewModel {
							MoveUpCommand = new CACommand (() => {
								sourceViewModel.MoveItemUp(item);
							}),
							MoveDownCommand = new CACommand (() => {
								sourceViewModel.MoveItemDown(item);
							}),
							DeleteCommand = new CACommand (() => {
								sourceViewModel.DeleteItem(item);
							}),
							IsEnabled = item.IsEnabled
						};
						ActionsColumn = tableColumn;
						return view;
					default:
						return null;
				}
			}

			public override int GetRowCount (NSTableView tableView)
			{
				// Zero rows until a view model has been assigned.
				return _items != null ? _items.Length : 0;
			}

			public override float GetRowHeight (NSTableView tableView, int row)
			{
				// Each level supplies its own row height.
				return _items [row].RowHeight;
			}

			static bool IsIntegerString(string str)
			{
				int i;
				return Int32.TryParse (str, out i);
			}
		}
	}
}
