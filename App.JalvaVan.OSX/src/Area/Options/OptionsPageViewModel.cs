/*
 * One options page: a label, the field models shown on it and optional header buttons, exposed
 * through IFieldContainerViewModel.
 */
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using Lib.OSX;
using MonoMac.Foundation;

namespace App.JalvaVan.OSX.Area.Options
{
	public class OptionsPageViewModel:IFieldContainerViewModel
	{
        public OptionsPageViewModel(string label, OptFieldViewModel[] fields)
		{
            this.Label = label;
            this.Fields = fields;
		}

		public string Label { get; set; }
		public OptFieldViewModel[] Fields { get; set; }

		/// <summary>
		/// The constructor does not set this, so it stays null until assigned.
		/// </summary>
		public HeaderButtonViewModel[] HeaderButtons{
			get;
			set;
		}
	}
}
