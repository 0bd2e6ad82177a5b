/*
 * Field view model that wraps an OptionsExtraGroup, exposing its Default flag as IsDefault along
 * with an add command and a fixed row height of 58.
 */
using System;
using System.Windows.Input;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

namespace App.JalvaVan.OSX
{
	public class ExtraGroupTopViewModel : OptFieldViewModel, IKnowRowHeightField
    {
        public ExtraGroupTopViewModel (ICommand addCommand, OptionsExtraGroup model) {

            this.Model = model;
            this.AddNewCommand = addCommand;
        }
        public OptionsExtraGroup Model { get; set; }

		public float RowHeight {
			get { return 58; }
		}

        public ICommand AddNewCommand {
            get;
            set;
        }


        /// <summary>
        /// Model must be set before use. The setter ignores a value that is unchanged; otherwise it
        /// writes the model and then raises both the IsDefault and the value change notifications.
        /// </summary>
        public bool IsDefault {
            get {
                return Model.Default;
            }
            set {
                if (value.Equals (Model.Default))
                    return;
                Model.Default = value;
                RaisePropertyChanged ("IsDefault");
                RaiseValuePropertyChanged ();
            }
        }
    }
}
