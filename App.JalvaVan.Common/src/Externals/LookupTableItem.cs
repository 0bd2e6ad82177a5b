/*
 * Holds one priced band between LowerFigure and UpperFigure, and each instance gets a fresh GUID
 * string as its Id.
 */
namespace App.JalvaVan.Common.Externals
{
    public class LookupTableItem
    {
        public string Id { get; set; }
        public int LowerFigure { get; set; }
        public int UpperFigure { get; set; }
        public double Price { get; set; }

        public LookupTableItem()
        {
            Id = System.Guid.NewGuid().ToString();
        }
        /// <summary>
        /// The figures are stored as given, with no check that lowerFigure is at most upperFigure;
        /// Equals is not overridden, so instances compare by reference.
        /// </summary>
        public LookupTableItem(int lowerFigure, int upperFigure, double price)
        {
            Id = System.Guid.NewGuid().ToString();
            LowerFigure = lowerFigure;
            UpperFigure = upperFigure;
            Price = price;
        }
    }
}
