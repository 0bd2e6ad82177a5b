using Lib.Common.OptionsTool.Items;

namespace Lib.Common.OptionsTool
{
    /// <summary>
    /// LHS item with possibility to add different buttons with action
    /// </summary>
    public class LHSMultipleButtonsMenuItem : LHSMenuItem
    {
        public readonly LHSMultipleButtonsMenuItemElement[] Items;

        /// <summary>
        /// Each element carries its own title, description and button action; the array is kept by
        /// reference.
        /// </summary>
        public LHSMultipleButtonsMenuItem(string title, params LHSMultipleButtonsMenuItemElement[] items) : base(title)
        {
            Items = items;
        }

        /// <summary>
        /// Convenience for a single button element, wrapped in a one-element array.
        /// </summary>
        public LHSMultipleButtonsMenuItem(string title, LHSMultipleButtonsMenuItemElement item) : this(title, new[] { item }) { }
    }
}
