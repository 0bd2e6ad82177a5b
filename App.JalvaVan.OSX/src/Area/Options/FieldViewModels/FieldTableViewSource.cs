/*
 * Feeds an NSTableView of option fields, with one row for each view model in Fields. Each row's
 * runtime view-model type gives the reuse identifier. It also picks, through the factory registry
 * built in the constructor, the OptFieldView to create when no reusable view exists. The view then
 * receives the view model. A row's height comes from its view model when the view model reports
 * one, and otherwise from fixed defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MonoMac.AppKit;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using App.JalvaVan.OSX.Area.Options.FieldViews;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class FieldTableViewSource : NSTableViewSource
	{
		/// <summary>
		/// Maps a view-model type to a factory for its view.
		/// </summary>
		readonly Dictionary<Type, Func<OptFieldView>> _registerTypes;

		public FieldTableViewSource ()
		{
			// Dictionary.Add throws on a repeated key, so each type may be registered once;
			// several types may share a view, as DoubleFieldViewModel shares TextEditFieldView.
			_registerTypes = new Dictionary<Type, Func<OptFieldView>> ();
			_registerTypes.Add (typeof(CategoryLabelFieldViewModel), () => new CategoryLabelFieldView ());
			_registerTypes.Add (typeof(ReadOnlyFieldViewModel), () => new ReadOnlyFieldView ());
			_registerTypes.Add (typeof(ToggleOptionsFieldViewModel), () => new ToggleOptionsFieldView ());
			_registerTypes.Add (typeof(PopupSelectionFieldViewModel), () => new PopupSelectionFieldView ());
			_registerTypes.Add (typeof(ToggleButtonFieldViewModel), () => new ToggleButtonFieldView ());
			_registerTypes.Add (typeof(TextEditFieldViewModel), () => new TextEditFieldView ());
			_registerTypes.Add (typeof(DocumentPickerFieldViewModel), () => new DocumentPickerFieldView ());
			_registerTypes.Add (typeof(DoubleFieldViewModel), () => new TextEditFieldView ());
			_registerTypes.Add (typeof(PercentageFieldViewModel), () => new PercentageFieldView ());
			_registerTypes.Add (typeof(ServiceLevelsChooseLevelFieldViewModel), () => new ServiceLevelsChooseLevelFieldView ());
			_registerTypes.Add (typeof(ServiceLevelsEditLevelFieldViewModel), () => new ServiceLevelsEditLevelFieldView ());
			_registerTypes.Add (typeof(TradingEntitiesFieldViewModel), () => new TradingEntitiesFieldView ());
			_registerTypes.Add (typeof(BusinessTypesFieldViewModel), () => new BusinessTypesFieldView ());
			_registerTypes.Add (typeof(TurnoverRangesFieldViewModel), () => new TurnoverRangesFieldView ());
			_registerTypes.Add (typeof(AuditRiskTypesFieldViewModel), () => new AuditRiskTypesFieldView ());
			_registerTypes.Add (typeof(AccountingSystemsFieldViewModel), () => new AccountingSystemsFieldView ());
			_registerTypes.Add (typeof(CategoryManagementFieldViewModel), () => new CategoryManagementFieldView ());
			_registerTypes.Add (typeof(CategoryGroupViewModel), () => new CategoryGroupView ());
			_registerTypes.Add (typeof(CategoryOptionItemViewModel), () => new CategoryOptionItemView ());
			_registerTypes.Add (typeof(ConfirmActionFieldViewModel), () => new ConfirmActionFieldView ());
			_registerTypes.Add (typeof(LookupTablesControlViewModel), () => new LookupTablesControlView ());
			_registerTypes.Add (typeof(DetailFieldViewModel), () => new DetailFieldView ());
			_registerTypes.Add (typeof(DateOptionFieldViewModel), () => new DateOptionFieldView ());

		}

		public OptFieldViewModel[] Fields { get; set; }

		public override int GetRowCount (NSTableView tableView)
		{
			// A null Fields array gives an empty table.
			return Fields != null ? Fields.Length : 0;
		}

		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			var viewModel = Fields [row];
			// The full type name as reuse identifier keeps recycled views matched to the field
			// kind they were built for.
			var identifier = viewModel.GetType ().FullName;

			// MakeView returns null when no view with this identifier can be reused, so a new view
			// is built and tagged for later reuse.
			var view = (OptFieldView)tableView.MakeView (identifier, this);
			if (view == null) {
				view = ResolveView (viewModel);
				view.Identifier = identifier;
			}

			view.ViewModel = viewModel;
			return view;
		}

		public override float GetRowHeight (NSTableView tableView, int row)
		{
			var viewModel = Fields [row];

			// A reported height wins over the defaults; for example, a lookup table with three
			// items reports 65 + 3 × (70 + 1) = 278.
			if (viewModel is IKnowRowHeightField) {
				return ((IKnowRowHeightField)viewModel).RowHeight;
			}

			if (viewModel is CategoryLabelFieldViewModel) {
				return 60f;
			}

			return 42f;
		}

		protected virtual OptFieldView ResolveView (OptFieldViewModel viewModel)
		{
			Func<OptFieldView> result = null;
			var viewModelType = viewModel.GetType ();
			// Walks up the base types, so an unregistered subclass gets its nearest registered
			// ancestor's view; with no match down to object, the result is null.
			do {
				if (_registerTypes.TryGetValue (viewModelType, out result))
					break;
				viewModelType = viewModelType.BaseType;
			} while(viewModelType != null);

			return result != null ? result () : null;
		}
	}
}
