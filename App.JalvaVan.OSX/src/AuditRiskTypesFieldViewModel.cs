/*
 * Backs the options field that lists audit risk types: each risk type in Common.Externals.Options
 * is wrapped in an AuditRiskTypeViewModel. Adding, deleting or moving rebuilds Items and writes
 * the models back to the options. A child change other than RowHeight goes through
 * DelayedRaiseValuePropertyChanged. Structural changes raise the value change and the RowHeight
 * change directly.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lib.OSX;
using Lib.OSX.WeakSubscription;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using App.JalvaVan.OSX.Area.Options;

namespace App.JalvaVan.OSX
{
	public class AuditRiskTypesFieldViewModel : 
        OptFieldViewModel, App.JalvaVan.OSX.IKnowRowHeightField
	{
		/// <summary>
		/// UpdateOptions overwrites AuditRiskTypes on this shared object with the models of Items,
		/// in Items order.
		/// </summary>
		private Common.Externals.Options _options;

		public AuditRiskTypeViewModel[] Items { get; private set; }

		public AuditRiskTypesFieldViewModel(Common.Externals.Options options, bool editable)
		{
			_options = options;

			var dtoItems = options.AuditRiskTypes;
			// With no risk types, Items stays null and IsEnabled and IsReadOnly keep their
			// defaults.
			if(dtoItems == null) {
				return;
			}

			IsEnabled = editable;
			IsReadOnly = !editable;

			var handler = Weak.WeakHandlerForPropertyChanged(OnChildItemPropertyChanged);

			Items = dtoItems.Select(dtoItem => new AuditRiskTypeViewModel(dtoItem) { IsEnabled = IsEnabled, IsReadOnly = IsReadOnly }).ToArray();
			foreach(var child in Items) {
				child.PropertyChanged += handler;
			}
		}

		void OnChildItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A child that only changes its height does not count as a change of this field's
			// value.
			if(e.PropertyName == "RowHeight") {
				return;
			}

			// Child edits use the delayed variant, whereas UpdateOptions raises the value change
			// directly.
			DelayedRaiseValuePropertyChanged();
		}

		public float RowHeight {
			get { 
				if(Items == null) {
					return 50f;
				}
				// Height is a 50-point base plus each child's height and one point of spacing;
				// three children of 30 give 50 + 3 × 31 = 143.
				return 50f + Items.Aggregate(0.0f, (value, item) => value + item.RowHeight + 1f); 
			}
		}

		public void DeleteItem(AuditRiskTypeViewModel item) {
			// The guard checks the options list, not Items.
			if(_options.AuditRiskTypes == null || item == null) {
				return;
			}
			Items = ViewModelUtils.Remove(Items, item);
			UpdateOptions();
		}

		public void MoveItemDown(AuditRiskTypeViewModel item) {
			if(ViewModelUtils.MoveDown(Items, item)) {
				UpdateOptions();
			}
		}

		public void MoveItemUp(AuditRiskTypeViewModel item) {
			if(ViewModelUtils.MoveUp(Items, item)) {
				UpdateOptions();
			}
		}

		public void AddNew() {
			// Adds an empty audit risk type to the end, with the same change handler and state as the others.
			var newItem = new AuditRiskTypeViewModel(new Common.Externals.OptionsAuditRiskType()) { IsEnabled = IsEnabled, IsReadOnly = IsReadOnly };
			newItem.PropertyChanged += Weak.WeakHandlerForPropertyChanged(OnChildItemPropertyChanged);
			Items = ViewModelUtils.AddNew(Items, newItem);
			UpdateOptions();
		}

		void UpdateOptions() {
			_options.AuditRiskTypes = Items.Select(x => x.Model).ToArray();
			RaiseValuePropertyChanged();

			// Raised through IKnowRowHeightField so that listeners read the height again after the
			// item count changes.
			RaisePropertyChanged<IKnowRowHeightField, float>(f => f.RowHeight);
		}

	}
}
