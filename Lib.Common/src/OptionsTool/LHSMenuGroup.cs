/*
 * Describes a group of label rows for a side menu, with titles, a stick-to-top flag, add, delete
 * and reorder switches, an insert callback and a collapsed flag. The switches and callback are
 * readonly and so fixed by the constructor, while Rows, Titles and CollapsedOrExpanded stay
 * settable. Single-title constructors wrap the title in a one-element array and chain to the array
 * forms.
 */
using System;

namespace Lib.Common.OptionsTool
{
    public class LHSMenuGroup
    {
        public LabelRow[] Rows { get; set; }
        public readonly bool ShouldStickToTop;
        public readonly bool AddEnabled;
        public readonly bool DeleteEnabled;
        public readonly bool ReorderEnabled;
        public readonly Func<LabelRow> InsertAction;
        public string[] Titles { get; set; }
        public bool CollapsedOrExpanded { get; set; }

        /// <summary>
        /// Leaves everything at defaults: Rows and Titles null, every flag false and no insert
        /// callback.
        /// </summary>
        public LHSMenuGroup() { }

        public LHSMenuGroup(string[] titles, LabelRow[] rows, bool shouldStickToTop)
        {
            Titles = titles;
            Rows = rows;
            ShouldStickToTop = shouldStickToTop;
        }

        public LHSMenuGroup(string[] titles, LabelRow[] rows) : this(titles, rows, false) { }
        public LHSMenuGroup(string[] title, LabelRow[] rows, bool shouldStickToTop, bool addEnabled, bool deleteEnabled, bool reorderEnabled, bool collapsedOrExpanded, Func<LabelRow> insertAction) :
            this(title, rows, shouldStickToTop)
        {
            AddEnabled = addEnabled;
            DeleteEnabled = deleteEnabled;
            ReorderEnabled = reorderEnabled;
            InsertAction = insertAction;
            CollapsedOrExpanded = collapsedOrExpanded;
        }

        #region singletons
        public LHSMenuGroup(string title, params LabelRow[] rows) : this(new string[] { title }, rows) { }
        public LHSMenuGroup(string title, LabelRow[] rows, bool shouldStickToTop) : this(new string[] { title }, rows, shouldStickToTop) { }
        public LHSMenuGroup(string title, LabelRow[] rows, bool shouldStickToTop, bool addEnabled, bool deleteEnabled, bool reorderEnabled, bool collapsedOrExpanded, Func<LabelRow> insertAction) :
            this(new string[] { title }, rows, shouldStickToTop, addEnabled, deleteEnabled, reorderEnabled, collapsedOrExpanded, insertAction)
        { }
        #endregion
        /// <summary>
        /// Copies references: the new group shares the same Rows and Titles arrays and InsertAction
        /// delegate, so changing an array element shows in both groups, while reassigning a
        /// property on one does not affect the other.
        /// </summary>
        public LHSMenuGroup(LHSMenuGroup original)
        {
            Titles = original.Titles;
            Rows = original.Rows;
            ShouldStickToTop = original.ShouldStickToTop;
            AddEnabled = original.AddEnabled;
            DeleteEnabled = original.DeleteEnabled;
            ReorderEnabled = original.ReorderEnabled;
            InsertAction = original.InsertAction;
            CollapsedOrExpanded = original.CollapsedOrExpanded;
        }
    }
}
