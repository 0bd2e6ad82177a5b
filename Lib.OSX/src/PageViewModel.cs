/*
 * Holds a page title together with the ViewModelField array shown on that page.
 */
namespace Lib.OSX
{
    public class PageViewModel
    {
        public PageViewModel (string title, ViewModelField[] fields)
        {
            Title = title;
            Fields = fields;
        }

        public string Title {get;set;}
        public ViewModelField[] Fields { get; set; }

    }
}
