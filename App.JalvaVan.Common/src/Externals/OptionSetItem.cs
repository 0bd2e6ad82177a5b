/*
 * Item whose choices form a tree of OptionSetItemOption nodes, with a bridge to a matching tree of
 * SelectFlowToolRowOption rows. OptionsToSelectFlowToolRowOptions builds a row tree of the same
 * shape and tags each row with its source option. After the rows change,
 * SyncSelectFlowToolRowOptionsToOptions clears every Selected flag in the tree. It then copies the
 * row selections back by matching those tags. Rows are matched by tag, so the sync only affects
 * options when it is given rows built from this same Options array.
 */
using Lib.Common.FlowTool;
using System.Linq;

namespace App.JalvaVan.Common.Externals
{
    public class OptionSetItem : SetItem
    {
        public bool Selectable { get; private set; }
        public OptionSetItemOption[] Options { get; private set; }

        public SelectFlowToolRowOption[] OptionsToSelectFlowToolRowOptions()
        {
            return OptionsToSelectFlowToolRowOptions(Options);
        }
        public void SyncSelectFlowToolRowOptionsToOptions(SelectFlowToolRowOption[] rowOptions)
        {
            // The sync below only ever sets Selected to true, so clearing first is what lets an
            // option whose row is no longer selected end up false.
            ClearSelected(Options);
            SyncSelectFlowToolRowOptionsToOptions(rowOptions, Options);
        }
        private static void ClearSelected(OptionSetItemOption[] options)
        {
            foreach (var o in options)
            {
                o.Selected = false;
                if (o.Items != null) ClearSelected(o.Items);
            }
        }
        /// <summary>
        /// Returns the SelectedId array of the first top-level option whose array is non-empty, or
        /// an empty array when there is no such option.
        /// </summary>
        public string[] SelectedId
        {
            get
            {
                return Options.Select(o => o.SelectedId)
                    .Where(s => s.Length > 0)
                    .FirstOrDefault() ?? new string[0];
            }
        }
        private SelectFlowToolRowOption[] OptionsToSelectFlowToolRowOptions(OptionSetItemOption[] options)
        {
            // Each row keeps its option as Tag, and this recursion mirrors nested Items as nested
            // row Options.
            return options
                .Select(o => new SelectFlowToolRowOption(o.Title, o.Selected, o, (o.Items == null) ? null : OptionsToSelectFlowToolRowOptions(o.Items)))
                .ToArray();
        }
        private void SyncSelectFlowToolRowOptionsToOptions(SelectFlowToolRowOption[] rowOptions, OptionSetItemOption[] options)
        {
            foreach (var option in options)
            {
                // An option with no matching row keeps the false set by ClearSelected, and its
                // children are not visited.
                var rowOption = rowOptions.FirstOrDefault(r => r.Tag == option);
                if (rowOption != null && rowOption.Selected) option.Selected = true;
                // Recurses only when both the option and its row have a nested level.
                if (option.Items != null && rowOption != null && rowOption.Options != null) SyncSelectFlowToolRowOptionsToOptions(rowOption.Options, option.Items);
            }
        }

        /// <summary>
        /// Passes a null id, label and description, with selected true and selectable false.
        /// </summary>
        internal OptionSetItem(SetItem.SetItemFormat format, string relatedDocumentPath, params OptionSetItemOption[] options)
            : this(null, null, null, 0, 0, true, false, format, relatedDocumentPath, false, options)
        {

        }
        /// <summary>
        /// Selected and selectable are both false, the format is Enabled, and there is no related
        /// document path.
        /// </summary>
        internal OptionSetItem(string label, string description, params OptionSetItemOption[] options)
            : this(null, label, description, 0, 0, false, false, SetItem.SetItemFormat.Enabled, null, false, options)
        {

        }
        internal OptionSetItem(string id, string label, string description, int discount, double price, bool selected, bool selectable, SetItem.SetItemFormat format, string relatedDocumentPath, bool fromInactiveGroup, params OptionSetItemOption[] options)
            : base(id, label, description, discount, price, selected, format, relatedDocumentPath, fromInactiveGroup)
        {
            this.Selectable = selectable;
            this.Options = options;
        }
    }
}
