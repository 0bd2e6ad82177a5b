/*
 * Wraps SelectionItem values in SelectionItemViewModel objects and keeps two lists: every view
 * model, and the ones passing the current name filter. Enumeration, the indexer and Count expose
 * only the filtered list, and the tick queries read it too, while ResetTicks covers all items. Add
 * and Reset run new items through the same filter, and Filter rebuilds the visible list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lib.Common.Selection;



namespace Lib.OSX
{
	public class SelectionItemViewModelCollection<TClass> : IReadOnlyList<SelectionItemViewModel<TClass>>
	    where  TClass : class, new ()
	{
		private List<SelectionItemViewModel<TClass>> _viewModels;
		private List<SelectionItemViewModel<TClass>> _filteredViewModels;
		private string _filterText;
		private bool _showAll;

		public SelectionItemViewModelCollection ()
		{
			Reset (null, true);
		}

		public SelectionItemViewModelCollection (IEnumerable<SelectionItem<TClass>> items)
		{
			Reset (items, true);
		}

		public void Reset (IEnumerable<SelectionItem<TClass>> items, bool resetFilter = true)
		{
			_viewModels = null;
			_filteredViewModels = null;

			_viewModels = new List<SelectionItemViewModel<TClass>> ();

			// With resetFilter true, or with no filter text to keep, the filter is cleared and
			// showAll returns to true. For example, after Filter(null, false), a call to
			// Reset(items, false) still shows every item.
			if (resetFilter || _filterText == null) {
				_filterText = null;
				_showAll = true;
			}

			if (items == null) {
				_filteredViewModels = new List<SelectionItemViewModel<TClass>> ();
				return;
			}

			if (resetFilter || _filterText == null) {
				foreach (var item in items) {
					_viewModels.Add (new SelectionItemViewModel<TClass> (item));       
				}
					
				_filteredViewModels = new List<SelectionItemViewModel<TClass>> (_viewModels);
				_filterText = null;

			} else {
				// Keeps the current filter text and tests each new item against it as it is added.
				_filteredViewModels = new List<SelectionItemViewModel<TClass>> ();
				foreach (var item in items) {
					var viewModel = new SelectionItemViewModel<TClass> (item);
					_viewModels.Add (viewModel);

					if (Filter (viewModel)) {
						_filteredViewModels.Add (viewModel);
					}
				}
			}

		}

		public void Add (SelectionItem<TClass> item)
		{
			var viewModel = new SelectionItemViewModel<TClass> (item);
			_viewModels.Add (viewModel);

			// A new item joins the visible list only if it passes the current filter.
			if (Filter (viewModel)) {
				_filteredViewModels.Add (viewModel);
			}
		}

		public void RemoveRange (IEnumerable<SelectionItemViewModel<TClass>> viewModels)
		{
			foreach (var viewModel in viewModels) {
				// Only items found in the full list are removed from the filtered list, so unknown
				// view models are skipped.
				if (_viewModels.Remove (viewModel)) {
					_filteredViewModels.Remove (viewModel);
				}
			}
		}

		public void Remove (SelectionItemViewModel<TClass> viewModel)
		{
			if (_viewModels.Remove (viewModel)) {
				_filteredViewModels.Remove (viewModel);
			}
		}


		public void ResetTicks ()
		{
			// Clears ticks on every item, including ones the current filter hides.
			foreach (var viewModel in _viewModels) {
				viewModel.IsTicked = false;
			}
		}

		/// <summary>
		/// The tick queries look only at filtered items, so ticked items hidden by the filter are
		/// not returned or counted.
		/// </summary>
		public SelectionItemViewModel<TClass>[] GetTiskedViewModels ()
		{
			return _filteredViewModels.Where (x => x.IsTicked).ToArray ();
		}

		public bool AnyTicked ()
		{
			return _filteredViewModels.Any (x => x.IsTicked);
		}

		public bool SingleTicked ()
		{
			int ticks = 0;
			foreach (var item in _filteredViewModels) {
				if (item.IsTicked) {
					ticks++;
					// Stops at the second tick instead of counting the rest.
					if (ticks > 1) {
						return false;
					}
				}
			}
			return ticks == 1;
		}

		public int TickedCount ()
		{
			return _filteredViewModels.Count (x => x.IsTicked);
		}

		#region IReadOnlyList implementation

		public IEnumerator<SelectionItemViewModel<TClass>> GetEnumerator ()
		{
			return _filteredViewModels.GetEnumerator ();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return ((System.Collections.IEnumerable)_filteredViewModels).GetEnumerator ();
		}

		public SelectionItemViewModel<TClass> this [int index] {
			get {
				// An index at or past Count yields null instead of throwing; a negative index
				// still reaches List and throws.
				if (index < Count) {
					return _filteredViewModels [index];
				}
				return null;
			}
		}

		public int Count {
			get {
				return _filteredViewModels.Count;
			}
		}
		#endregion

		private bool Filter (SelectionItemViewModel<TClass> item)
		{
			// With no filter text, showAll alone decides whether every item shows or none does.
			if (string.IsNullOrEmpty (_filterText)) {
				return _showAll;
			}

			// Case-insensitive substring match: filter text "App" is lowered to "app" and matches
			// the name "Apple".
			return item.Name.ToLower ().Contains (_filterText);
		}

		public void Filter (string text, bool showAll)
		{
			_filterText = text?.ToLower ();
			_showAll = showAll;
			// Rebuilt from the full list each time, so successive filters do not compound.
			_filteredViewModels = _viewModels.Where (Filter).ToList ();
		}
	}
}
