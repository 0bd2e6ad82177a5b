/*
 * Menu item holding one or more LHSMenuGroup entries, item-wide collapse, add, delete and reorder
 * switches and an optional static header. Every constructor ends up at the (title, groups) form,
 * which turns all switches off; the wider forms then overwrite them. The rows-only forms wrap the
 * rows in a single group with null titles.
 */
namespace Lib.Common.OptionsTool
{
    /// <summary>
    /// An options menu item with collection of LabelRow
    /// </summary>
    public class LHSWithRowsMenuItem : LHSMenuItem
    {
        public LHSMenuGroup[] Groups { get; set; }
        public readonly bool CollapseEnabled;
        public readonly bool AddEnabled;
        public readonly bool DeleteEnabled;
        public readonly bool ReorderEnabled;
        public readonly string[] StaticHeader;
              
        public LHSWithRowsMenuItem(string title, params LHSMenuGroup[] groups) : base(title)
        {
            Groups = groups;
            CollapseEnabled = false;
            AddEnabled = false;
            DeleteEnabled = false;
            ReorderEnabled = false;
        }

        /// <summary>
        /// The cast picks the string[] LHSMenuGroup constructor; a bare null would match both the
        /// string and string[] title overloads and be ambiguous.
        /// </summary>
        public LHSWithRowsMenuItem(string title, params LabelRow[] rows) : this(title, new LHSMenuGroup[] { new LHSMenuGroup((string[])null, rows) }) { }

        #region With StaticHeader
        public LHSWithRowsMenuItem(string title, LHSMenuGroup[] groups, string[] staticHeader) : this(title, groups) { StaticHeader = staticHeader; }
        #endregion
        #region  With CollapseEnabled, AddEnabled, EditEnabled and/or ReorderEnabled

        public LHSWithRowsMenuItem(string title, LHSMenuGroup[] groups, bool collapseEnabled, bool addEnabled, bool deleteEnabled, bool reorderEnabled) : this(title, groups)
        {
            CollapseEnabled = collapseEnabled;
            AddEnabled = addEnabled;
            DeleteEnabled = deleteEnabled;
            ReorderEnabled = reorderEnabled;
        }
        #endregion
        #region  With StaticHeader & CollapseEnabled, AddEnabled, EditEnabled and/or ReorderEnabled

        /// <summary>
        /// The editEnabled argument is passed through in the deleteEnabled position.
        /// </summary>
        public LHSWithRowsMenuItem(string title, LHSMenuGroup[] groups, string[] staticHeader, bool collapseEnabled, bool addEnabled, bool editEnabled, bool reorderEnabled) : this(title, groups, collapseEnabled, addEnabled, editEnabled, reorderEnabled)
        { StaticHeader = staticHeader; }
        #endregion
        #region singletons
        public LHSWithRowsMenuItem(string title, LabelRow[] rows, bool collapseEnabled, bool addEnabled, bool deleteEnabled, bool reorderEnabled) : this(title, new LHSMenuGroup[] { new LHSMenuGroup((string[])null, rows) }, collapseEnabled, addEnabled, deleteEnabled, reorderEnabled) { }
        #endregion
    }
}
