/*
 * Holds a lookup table's rows as item view models and turns any row edit, addition or removal into
 * a value-change notification on itself. The constructor wraps each model item, copies the
 * control's enabled and read-only flags into it, and subscribes to both the items and the
 * collection. The collection handler keeps the item subscriptions in step as rows come and go.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Lib.OSX.WeakSubscription;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class LookupTablesControlViewModel : OptFieldViewModel, IKnowRowHeightField
	{
		ObservableCollection<LookupTableItemViewModel> _items;
		/// <summary>
		/// Kept in a field so the same delegate instance can later be removed with -=.
		/// </summary>
		PropertyChangedEventHandler _itemPropertyChangedHandler;

		public LookupTablesControlViewModel (IEnumerable<LookupTableItem> items, bool isEnabled, bool isReadOnly)
		{
			// With null items the constructor returns before setting flags or subscribing, and
			// Items then lazily yields an empty collection.
			if (items == null) {
				return;
			}
			
			IsEnabled = isEnabled;
			IsReadOnly = isReadOnly;

			_itemPropertyChangedHandler = Weak.WeakHandlerForPropertyChanged (OnItemPropertyChanged);

			var itemViewModels = new List<LookupTableItemViewModel> ();
			foreach (var item in items) {
				var itemViewModel = new LookupTableItemViewModel (item) {
					IsEnabled = IsEnabled,
					IsReadOnly = IsReadOnly
				};
				itemViewModel.PropertyChanged += _itemPropertyChangedHandler;
				itemViewModels.Add (itemViewModel);
			}
			
			Items = new ObservableCollection<LookupTableItemViewModel> (itemViewModels);
			Items.CollectionChanged += OnItemCollectionChanged;
		}

		public ObservableCollection<LookupTableItemViewModel> Items {
			get {
				if (_items == null) {
					_items = new ObservableCollection<LookupTableItemViewModel> ();
				}
				return _items;
			}
			set { 
				_items = value; 
			}
		}

		void OnItemCollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null) {
				foreach (LookupTableItemViewModel item in e.OldItems) {
					item.PropertyChanged -= _itemPropertyChangedHandler;
				}
			}
			if (e.NewItems != null) {
				foreach (LookupTableItemViewModel item in e.NewItems) {
					// Removing before adding stops a re-added item from being subscribed twice.
					item.PropertyChanged -= _itemPropertyChangedHandler;
					item.PropertyChanged += _itemPropertyChangedHandler;
				}
			}
			// The row count changed, so the hosting row's height must be recomputed.
			RaisePropertyChanged (() => RowHeight);
			RaiseValuePropertyChanged ();
		}

		void OnItemPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			// A row's height change is not a value change.
			if (e.PropertyName == "RowHeight") {
				return;
			}

			RaiseValuePropertyChanged ();
		}

		public float RowHeight {
			get {
				if (Items == null) {
					return 35f;
				}
				// The height is 65 for the header plus each row's height and one point of spacing;
				// for example, two rows give 65 + 2 × 71 = 207.
				return 65f + Items.Aggregate (0f, (value, item) => value + ((IKnowRowHeightField)item).RowHeight + 1);
			}
		}

		public void AddNew ()
		{
			Items.Add (new LookupTableItemViewModel (new LookupTableItem ()));
		}

		public void DeleteItem (LookupTableItemViewModel item)
		{
			Items.Remove (item);
		}
	}
}
