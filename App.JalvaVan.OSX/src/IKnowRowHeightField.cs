/*
 * Lets a field report the row height it needs when displayed.
 */
namespace App.JalvaVan.OSX
{

    public interface IKnowRowHeightField
    {
        float RowHeight { get; }
    }
}
