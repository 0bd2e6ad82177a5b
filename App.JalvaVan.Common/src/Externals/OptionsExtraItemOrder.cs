/*
 * Pairs an extra category id with an integer Order value.
 */
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsExtraItemOrder
    {
        public string ExtraCategoryId { get; set; }
        public int Order { get; set; }
    }
}
