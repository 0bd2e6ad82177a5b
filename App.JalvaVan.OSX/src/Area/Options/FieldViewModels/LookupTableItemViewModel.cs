/*
 * Adapts one lookup-table row of lower figure, upper figure and price for editing, under the names
 * LowerLimit, UpperLimit and PriceModifier. Setters write through to the model and raise a
 * notification under the new name only on a real change.
 */
using Lib.Common;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class LookupTableItemViewModel : OptFieldViewModel, IKnowRowHeightField
	{
		public LookupTableItemViewModel (LookupTableItem model)
		{
			Model = model;
		}

		public LookupTableItem Model { get; private set; }

		public int LowerLimit {
			get {
				return Model.LowerFigure;
			}
			set {
				if (value == Model.LowerFigure) {
					return;
				}
				Model.LowerFigure = value;
				RaisePropertyChanged ("LowerLimit");
			}
		}

		public int UpperLimit {
			get {
				return Model.UpperFigure;
			}
			set {
				if (value == Model.UpperFigure) {
					return;
				}
				Model.UpperFigure = value;
				RaisePropertyChanged ("UpperLimit");
			}
		}

		public double PriceModifier {
			get {
				return Model.Price;
			}
			set {
				if (value == Model.Price) {
					return;
				}
				Model.Price = value;
				RaisePropertyChanged ("PriceModifier");
			}
		}

		/// <summary>
		/// Fixed height, summed by the parent control when it sizes itself.
		/// </summary>
		public float RowHeight { get { return 70; } }
	}
}
