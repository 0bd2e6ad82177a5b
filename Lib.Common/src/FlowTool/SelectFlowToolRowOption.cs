using System.Collections.Generic;

namespace Lib.Common.FlowTool
{
    /// <summary>
    /// Select list option to use with SelectFlowToolRow
    /// </summary>
    public class SelectFlowToolRowOption
    {
        /// <summary>
        /// Value to display in UI
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Whether the option is selected
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// External calculation reference
        /// </summary>
        public object Tag { get; private set; }

        /// <summary>
        /// Available option sub-selections
        /// </summary>
        public SelectFlowToolRowOption[] Options { get; private set; }

        /// <summary>
        /// Options may be null or empty; both mean a leaf option.
        /// </summary>
        public SelectFlowToolRowOption(string value, bool selected, object tag, params SelectFlowToolRowOption[] options)
        {
            this.Value = value;
            this.Selected = selected;
            this.Tag = tag;
            this.Options = options;
        }

        /// <summary>
        /// Returns a flattened array of selected options from a supplied array
        /// <param name="options">Options array to flatten into selected array</param>
        /// </summary>
        public static SelectFlowToolRowOption[] FindSelectedPath(SelectFlowToolRowOption[] options)
        {
            // Returns the selected chain of the first top-level option that has one, from root
            // down to the selected leaf; returns an empty array if nothing is selected.
            SelectFlowToolRowOption[] selectedOptions = new SelectFlowToolRowOption[0];
            foreach (SelectFlowToolRowOption option in options)
            {
                SelectFlowToolRowOption[] optionSelectedOptions = option.SelectedPath;
                if (optionSelectedOptions.Length > 0)
                {
                    selectedOptions = optionSelectedOptions;
                    break;
                }
            }
            return selectedOptions;
        }

        /// <summary>
        /// Sets the Selected property of all the entries in an array to false, except for those which are in the path of a given selected sub-option
        /// <param name="options">Options array to change</param>
        /// <param name="selected">Selected sub-option</param>
        /// </summary>
        public static void SetSelectedOption(SelectFlowToolRowOption[] options, SelectFlowToolRowOption selected)
        {
            foreach (SelectFlowToolRowOption option in options)
            {
                // Compares by reference at every depth, so exactly the given option ends up
                // selected; its parents are not marked.
                option.Selected = option == selected;
                if (option.Options != null)
                    SetSelectedOption(option.Options, selected);
            }
        }

        private SelectFlowToolRowOption[] SelectedPath
        {
            get
            {
                List<SelectFlowToolRowOption> selectedOptions = new List<SelectFlowToolRowOption>();
                // A leaf counts only if it is selected itself. A parent's own Selected flag is
                // ignored; it joins the path only when a descendant leaf is selected. For example,
                // with A > B > C and C selected, the path is [A, B, C].
                if ((this.Options == null) && this.Selected) selectedOptions.Add(this);
                else if (this.Options != null)
                {
                    if ((this.Options.Length == 0) && this.Selected) selectedOptions.Add(this);
                    else foreach (SelectFlowToolRowOption option in this.Options)
                        {
                            SelectFlowToolRowOption[] optionSelectedOptions = option.SelectedPath;
                            if (optionSelectedOptions.Length > 0)
                            {
                                selectedOptions.Add(this);
                                selectedOptions.AddRange(optionSelectedOptions);
                                // Only the first selected branch is followed.
                                break;
                            }
                        }
                }
                return selectedOptions.ToArray();
            }
        }
    }

}
