/*
 * Edits one accounting system option. Name and RelatedDocumentId read and write straight through
 * to Model. The accounting descriptions are wrapped in an observable collection of row view
 * models. Adding, removing or reordering rows fires CollectionChanged, which rewires item handlers
 * and copies the rows' models back into Model.AccountingDescriptions as a new array. A property
 * change inside any row raises a delayed value change on this field, except a RowHeight
 * notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using MonoMac.Foundation;
using App.JalvaVan.Common.Externals;
using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class AccountingSystemViewModel : OptFieldViewModel, IKnowRowHeightField
	{
		private readonly NotifyCollectionChangedEventHandler _onAccountingDescriptionsCollectionChangedHandler;
		private readonly PropertyChangedEventHandler _onAccountingDescriptionItemPropertyChangedHandler;

		public AccountingSystemViewModel (OptionsAccountingSystem model)
		{
			Model = model;
			// The handlers are built once and kept, so the same delegate instances go on the
			// collection and on every initial item.
			_onAccountingDescriptionsCollectionChangedHandler = Lib.OSX.WeakSubscription.Weak.WeakHandlerForCollectionChanged (OnAccountingDescriptionsCollectionChanged);
			_onAccountingDescriptionItemPropertyChangedHandler = Lib.OSX.WeakSubscription.Weak.WeakHandlerForPropertyChanged (OnAccountingDescriptionItemPropertyChanged);
			// With no model, construction stops here, and HeaderButtons and AccountingDescriptions
			// stay null.
			if (Model == null)
				return;
			HeaderButtons = new [] {
				new HeaderButtonViewModel (ButtonTypeEnum.New, this, (@field) => ((AccountingSystemViewModel)@field).AddNew ())
			};
			var dtoItems = Model.AccountingDescriptions;
			// A model without descriptions still gets an empty collection, so AddNew and the
			// collection handler work from the start.
			if (dtoItems == null) {
				AccountingDescriptions = new ObservableCollection<AccountingDescriptionViewModel> ();
				AccountingDescriptions.CollectionChanged += _onAccountingDescriptionsCollectionChangedHandler;
				return;
			}
			// Items are subscribed before the collection is built and its handler attached, so
			// filling it raises no CollectionChanged and Model is not rewritten during
			// construction.
			var items = new List<AccountingDescriptionViewModel> (dtoItems.Length);
			foreach (var dtoItem in dtoItems) {
				var item = new AccountingDescriptionViewModel (dtoItem);
				item.PropertyChanged += _onAccountingDescriptionItemPropertyChangedHandler;
				items.Add (item);
			}
			AccountingDescriptions = new ObservableCollection<AccountingDescriptionViewModel> (items);
			AccountingDescriptions.CollectionChanged += _onAccountingDescriptionsCollectionChangedHandler;
		}

		public OptionsAccountingSystem Model { get; private set; }

		public string Name {
			get { return Model.Name; }
			set {
				if (value == Model.Name)
					return;
				
				Model.Name = value;
				RaiseValuePropertyChanged ();
			}
		}

		public int RelatedDocumentId {
			get { return Model.RelatedDocumentId; }
			set {
				if (value == Model.RelatedDocumentId)
					return;
				
				Model.RelatedDocumentId = value;
				RaiseValuePropertyChanged ();
			}
		}

		public ObservableCollection<AccountingDescriptionViewModel> AccountingDescriptions { get; private set; }

		public HeaderButtonViewModel[] HeaderButtons { get; set; }

		private void OnAccountingDescriptionsCollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null) {
				foreach (AccountingDescriptionViewModel oldItem in e.OldItems) {
					oldItem.PropertyChanged -= OnAccountingDescriptionItemPropertyChanged;
				}
			}
			if (e.NewItems != null) {
				foreach (AccountingDescriptionViewModel newItem in e.NewItems) {
					// Removing before adding means an item listed again ends up with one
					// subscription of this handler.
					newItem.PropertyChanged -= OnAccountingDescriptionItemPropertyChanged;
					newItem.PropertyChanged += OnAccountingDescriptionItemPropertyChanged;
				}
			}
			// This runs for every kind of change, including reorders, so the order of Model's
			// array follows the collection.
			UpdateAccountingDescriptions ();
		}

		private void OnAccountingDescriptionItemPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			// A row height notification is about layout only and does not count as an edit of the
			// value.
			if (e.PropertyName == nameof(RowHeight)) //AccountingDescriptionViewModel.RowHeight
				return;

			DelayedRaiseValuePropertyChanged ();
		}

		public float RowHeight => 32.0f;

		public void DeleteItem (AccountingDescriptionViewModel item)
		{
			AccountingDescriptions.Remove (item);
			UpdateAccountingDescriptions ();
		}

		public void MoveItemDown (AccountingDescriptionViewModel item)
		{
			ViewModelUtils.MoveDown (AccountingDescriptions, item);
		}

		public void MoveItemUp (AccountingDescriptionViewModel item)
		{
			ViewModelUtils.MoveUp (AccountingDescriptions, item);
		}

		public void AddNew ()
		{
			// The new row wraps a fresh, empty OptionsAccountingDescription; the CollectionChanged
			// handler subscribes it and writes it into Model.
			AccountingDescriptions.Add (new AccountingDescriptionViewModel (new OptionsAccountingDescription ()));
		}

		private void UpdateAccountingDescriptions ()
		{
			// Builds a new array from the rows' models in display order, e.g. rows A, B, C give
			// [A.Model, B.Model, C.Model].
			Model.AccountingDescriptions = AccountingDescriptions.Select (x => x.Model).ToArray ();
			DelayedRaiseValuePropertyChanged ();
		}
	}
}
