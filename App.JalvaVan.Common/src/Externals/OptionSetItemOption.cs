/*
 * Represents a node in a tree of selectable options, where each option may hold child options;
 * SelectedId reports the chain of ids from this node down to a selected leaf.
 */
using System.Linq;

namespace App.JalvaVan.Common.Externals
{
    public class OptionSetItemOption
    {
        public string Id { get; private set; }
        public string Title { get; private set; }
        public bool Selected { get; set; }
        public OptionSetItemOption[] Items { get; private set; }

        public OptionSetItemOption(string id, string title, bool selected, params OptionSetItemOption[] items)
        {
            Id = id;
            Title = title;
            Selected = selected;
            Items = items;
        }

        /// <summary>
        /// A leaf yields its own id when selected. A parent ignores its own Selected flag and
        /// prepends its id to the result of the first child that yields anything, so later selected
        /// siblings are skipped. Example: A has children B (unselected) and C, and C's child D is
        /// selected; the result is [A, C, D].
        /// </summary>
        internal string[] SelectedId
        {
            get
            {
                //Get all selected Ids, including child Id's
                var selectedIds = new System.Collections.Generic.List<string>();
                if ((Items == null || Items.Length == 0) && Selected)
                {
                    selectedIds.Add(Id);
                }
                else if (Items != null && Items.Length > 0)
                {
                    foreach (var i in Items)
                    {
                        var childSelectedIds = i.SelectedId;
                        if (childSelectedIds.Length <= 0) continue;
                        selectedIds.Add(Id);
                        selectedIds.AddRange(childSelectedIds);
                        break;
                    }
                }
                return selectedIds.ToArray();
            }
        }
    }
}
