/*
 * Models the row that adds a new category: a fixed row height plus an AddNew that forwards to an
 * injected command.
 */
using System.Windows.Input;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    public class CategoryAddNewViewModel : OptFieldViewModel, IKnowRowHeightField
    {
        public CategoryAddNewViewModel()
        {
        }

        public CategoryAddNewViewModel(ICommand addCommand)
        {
            AddNewCommand = addCommand;
        }

        public float RowHeight
        {
            get
            {
                return 32;
            }
        }

        public ICommand AddNewCommand { get; set; }

        /// <summary>
        /// A null parameter makes the base Execute pass this view model to the command, and nothing
        /// runs when the command is missing or refuses.
        /// </summary>
        public void AddNew(object paramenter = null)
        {
            Execute(AddNewCommand, paramenter);
        }
    }
}
