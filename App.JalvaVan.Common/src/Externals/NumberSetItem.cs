/*
 * An integer-valued SetItem with bounds and a Selectable flag. Set.CheckNumber reports Value only
 * when the item is Selected or not Selectable, so the defaults each constructor picks decide
 * whether the number counts.
 */
namespace App.JalvaVan.Common.Externals
{
    public class NumberSetItem : SetItem
    {
        public bool Selectable { get; private set; }
        public int MinimumValue { get; private set; }
        public int MaximumValue { get; private set; }
        public int Value { get; set; } // mutable

        /// <summary>
        /// The bounds span the whole int range, so any value fits, and CheckNumber accepts the
        /// item.
        /// </summary>
        internal NumberSetItem(string id, string label, int value, string relatedDocumentPath) : this(id, label, string.Empty, 0, 0, true, false, SetItemFormat.Enabled, int.MinValue, int.MaxValue, value, relatedDocumentPath, false) // default Selected => true, NOT Selectable
        {
        }
        /// <summary>
        /// No Id is given, so a lookup by any non-null Id skips this item; Value starts at 0 even
        /// if 0 lies outside the bounds.
        /// </summary>
        internal NumberSetItem(string label, string description, int minimumValue, int maximumValue) : this(null, label, description, 0, 0, false, false, SetItemFormat.Enabled, minimumValue, maximumValue, 0, null, false)
        {
        }
        /// <summary>
        /// Value is stored without being checked against MinimumValue and MaximumValue.
        /// </summary>
        internal NumberSetItem(string id, string label, string description, int discount, double price, bool selected, bool selectable, SetItemFormat format, int minimumValue, int maximumValue, int value, string relatedDocumentPath, bool fromInactiveGroup) : base(id, label, description, discount, price, selected, format, relatedDocumentPath, fromInactiveGroup)
        {
            Selectable = selectable;
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
            Value = value;
        }
    }
}
