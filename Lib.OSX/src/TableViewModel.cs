/*
 * Holds a table title and the BaseCellField array for its rows. The parameterless constructor
 * leaves both null.
 */
namespace Lib.OSX
{
    public class TableViewModel
    {
        public TableViewModel(string title, BaseCellField[] fields)
        {
            Title = title;
            Fields = fields;
        }

		public TableViewModel()
		{
		}
        public string Title { get; set; }
        public BaseCellField[] Fields { get; set; }
    }
}
