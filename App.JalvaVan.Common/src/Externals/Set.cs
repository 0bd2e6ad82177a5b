/*
 * A titled list of SetItem entries with an availability flag that answers lookups by Id. Each
 * Check method filters Items to one subtype and uses only the first match. Boolean items report
 * Selected; option and number items count when Selected or not Selectable.
 */
using System.Linq;

namespace App.JalvaVan.Common.Externals
{
    public class Set
    {
        public string Id { get; private set; }
        public string Title { get; private set; }
        public bool Available { get; internal set; } // mutable
        public SetItem[] Items { get; set; } // mutable

        /// <summary>
        /// params lets callers pass items inline, and a call with none gives an empty array.
        /// </summary>
        internal Set(string id, string title, bool available, params SetItem[] items)
        {
            Id = id;
            Title = title;
            Available = available;
            Items = items;
        }

        internal bool CheckBoolean(string id)
        {
            // Returns false both when no BooleanSetItem has this id and when the item is
            // unselected.
            return Items.OfType<BooleanSetItem>().Where((i) => i.Id == id).Select((i) => i.Selected).FirstOrDefault();
        }
        internal bool CheckOption(string id, out string[] path)
        {
            bool result = false;
            path = null;
            OptionSetItem optionItem = Items.OfType<OptionSetItem>().FirstOrDefault((i) => i.Id == id);
            if (optionItem != null)
            {
                path = optionItem.SelectedId;
                // path is returned whenever the item exists, even if result is false. Example:
                // Selectable false, Selected false and a one-element path give true.
                result = (path.Length > 0) && (optionItem.Selected || !optionItem.Selectable);
            }
            return result;
        }
        internal bool CheckNumber(string id, out int value)
        {
            bool result = false;
            value = 0;
            NumberSetItem numberItem = Items.OfType<NumberSetItem>().FirstOrDefault((i) => i.Id == id);
            if (numberItem != null && (numberItem.Selected || !numberItem.Selectable))
            {
                value = numberItem.Value;
                result = true;
            }
            return result;
        }
    }
}
