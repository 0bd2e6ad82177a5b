/*
 * A yes/no choice item that adds no members of its own; its constructors chain so each shorter one
 * fills in defaults before SetItem stores the values.
 */
namespace App.JalvaVan.Common.Externals
{
    public class BooleanSetItem : SetItem
    {
        /// <summary>
        /// Defaults the format to Enabled.
        /// </summary>
        internal BooleanSetItem(string id, string label, bool selected, string relatedDocumentPath) : this(id, label, selected, relatedDocumentPath, SetItemFormat.Enabled)
        {
        }
        /// <summary>
        /// Passes a null description, zero discount and price, and false for fromInactiveGroup;
        /// Set.CheckBoolean later reads Selected by Id.
        /// </summary>
        internal BooleanSetItem(string id, string label, bool selected, string relatedDocumentPath, SetItemFormat format) : this(id, label, null, 0, 0, selected, format, relatedDocumentPath, false)
        {
        }
        internal BooleanSetItem(string id, string label, string description, int discount, double price, bool selected, SetItemFormat format, string relatedDocumentPath, bool fromInactiveGroup) : base (id, label, description, discount, price, selected, format, relatedDocumentPath, fromInactiveGroup)
        {
        }
    }
}
