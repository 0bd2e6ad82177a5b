/*
 * Wraps an accounting-description options model for binding and exposes its name and integer price
 * modifier. Each setter writes straight to the model and raises a change notification only when
 * the new value differs from the current one.
 */
using Lib.Common;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class AccountingDescriptionViewModel : OptFieldViewModel
	{
		public AccountingDescriptionViewModel (OptionsAccountingDescription model)
		{
			Model = model;
		}

		public OptionsAccountingDescription Model { get; private set; }

		public string Name {
			get {
				return Model.Name;
			}
			set {
				if (value == Model.Name) {
					return;
				}

				Model.Name = value;
				RaisePropertyChanged ("Name");
			}
		}

		public int PriceModifier {
			get {
				return Model.PriceModifier;
			}
			set {
				if (value == Model.PriceModifier) {
					return;
				}

				Model.PriceModifier = value;
				RaisePropertyChanged ("PriceModifier");
			}
		}
	}
}
