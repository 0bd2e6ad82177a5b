/*
 * Edits the turnover range bands stored on a shared Options object. Each OptionsTurnoverRange is
 * wrapped in a TurnoverRangeViewModel that copies the parent's IsEnabled and IsReadOnly. Adding or
 * deleting a band replaces the Items array, writes the bands' models back to
 * Options.TurnoverRanges, then raises a value change and a row height change. Edits inside a band
 * raise a delayed value change.
 */
using System.ComponentModel;
using System.Linq;
using MonoMac.Foundation;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class TurnoverRangesFieldViewModel : OptFieldViewModel, IKnowRowHeightField
	{
		private App.JalvaVan.Common.Externals.Options _options;

		public TurnoverRangesFieldViewModel (App.JalvaVan.Common.Externals.Options options, bool editable)
		{
			_options = options;
			IsEnabled = editable;
			// IsReadOnly is the inverse of IsEnabled, both set from the one editable flag.
			IsReadOnly = !editable;

			var items = _options.TurnoverRanges;
			if (items != null)
				Items = (from dtoItem in items
				         select new TurnoverRangeViewModel (dtoItem) {
					IsEnabled = IsEnabled,
					IsReadOnly = IsReadOnly
				}).ToArray ();
			else {
				Items = null;
			}

			// One weak handler instance serves all initial bands.
			var onChildItemPropertyChangedHandler = Lib.OSX.WeakSubscription.Weak.WeakHandlerForPropertyChanged (OnChildItemPropertyChanged);
			if (Items != null) {
				foreach (var item in Items) {
					item.PropertyChanged += onChildItemPropertyChangedHandler;
				}
			}
		}
			
		public TurnoverRangeViewModel[] Items { get; private set; }

		private void OnChildItemPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(TurnoverRangeViewModel.RowHeight))
				return;

			DelayedRaiseValuePropertyChanged ();
		}

		/// <summary>
		/// Field height is a 50-point base plus each band's height and a 1-point gap, e.g. three
		/// 32-point bands give 50 + 3 × 33 = 149; with Items null it is 50.
		/// </summary>
		public float RowHeight => Items == null ? 50.0f : 50.0f + Items.Aggregate (0.0f, (value, item) => value + item.RowHeight + 1.0f);

		public void DeleteItem (TurnoverRangeViewModel item)
		{
			// Nothing happens when the options hold no bands or no item is given.
			if (_options.TurnoverRanges == null || item == null)
				return;

			Items = ViewModelUtils.Remove (Items, item);
			UpdateOptions ();
		}

		public void AddNew ()
		{
			// New bands get the parent's IsEnabled and IsReadOnly and the property change handler,
			// as in the constructor.
			var newItem = new TurnoverRangeViewModel (new OptionsTurnoverRange ()) { IsEnabled = IsEnabled, IsReadOnly = IsReadOnly };
			newItem.PropertyChanged += Lib.OSX.WeakSubscription.Weak.WeakHandlerForPropertyChanged (OnChildItemPropertyChanged);
			Items = ViewModelUtils.AddNew (Items, newItem);
			UpdateOptions ();
		}

		private void UpdateOptions ()
		{
			// Replaces the stored array rather than editing it, keeping the current order of
			// Items.
			_options.TurnoverRanges = Items.Select (x => x.Model).ToArray ();
			RaiseValuePropertyChanged ();
			// Height depends on the band count, so it is announced after each add or delete.
			RaisePropertyChanged<IKnowRowHeightField, float> (f => f.RowHeight);
		}
	}

	/// <summary>
	/// One band row: the limits and price modifier read and write Model directly and notify under
	/// their own names only when the value changes.
	/// </summary>
	public class TurnoverRangeViewModel : OptFieldViewModel
	{
		public TurnoverRangeViewModel (OptionsTurnoverRange model)
		{
			Model = model;
		}

		public int LowerLimit {
			get { return Model.LowerLimit; }
			set {
				if (value == Model.LowerLimit)
					return;

				Model.LowerLimit = value;
				RaisePropertyChanged (nameof (LowerLimit));
			}
		}

		public int UpperLimit {
			get { return Model.UpperLimit; }
			set {
				if (value == Model.UpperLimit)
					return;

				Model.UpperLimit = value;
				RaisePropertyChanged (nameof (UpperLimit));
			}
		}

		public int PriceModifier {
			get { return Model.PriceModifier; }
			set {
				if (value == Model.PriceModifier)
					return;

				Model.PriceModifier = value;
				RaisePropertyChanged (nameof (PriceModifier));
			}
		}

		public OptionsTurnoverRange Model { get; set; }

		public float RowHeight => 32.0f;
	}
}
