/*
 * Holds an editable list of extra rows and exposes the add, move, delete and expand/collapse
 * actions as delegates, so a view can call them without reaching the private methods. Each edit
 * copies Rows into a list, changes that list and assigns a new array, so an array a caller read
 * earlier is not changed in place. A new section starts with no rows and expanded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.RP.Common.Externals
{
    public class OptionalExtraSection
    {
        public OptionalExtraSection()
        {
            AddRowProvider = () => DoAddRowProvider();
            MoveRowProvider = (row, index) => DoMoveRow(row, index);
            DeleteRowProvider = row => DoDeleteRowProvider(row);
            ToggleExpandProvider = () => DoToggleExpandProvider();
            Rows = new OptionalExtraRow[0];
            IsExpanded = true;
        }

        public string Title { get; set; }
        public OptionalExtraRow[] Rows { get; internal set; }

        public Action AddRowProvider { get; private set; }
        public Action<OptionalExtraRow, int> MoveRowProvider { get; private set; }
        public Action<OptionalExtraRow> DeleteRowProvider { get; private set; }
        public Action ToggleExpandProvider { get; private set; }

        public bool IsExpanded { get; private set; }

        private void DoAddRowProvider()
        {
            var tempRows = Rows.ToList();
            tempRows.Add(new OptionalExtraRow{ Title = "New Extra Item", Price = 0 });
            Rows = tempRows.ToArray();
        }

        private void DoMoveRow(OptionalExtraRow row, int newIndex)
        {
            var tempRows = Rows.ToList();
            // IndexOf compares by reference, because OptionalExtraRow does not override Equals.
            var currentIndex = tempRows.IndexOf(row);
            // Only a target index from 0 to Length-1 moves the row; for any other index the order
            // stays the same, though Rows is still replaced. For example, rows a, b, c with a
            // moved to 2 give b, c, a.
            if (newIndex >= 0 && newIndex < Rows.Length)
            {
                tempRows.RemoveAt(currentIndex);
                tempRows.Insert(newIndex, row);
            }
            Rows = tempRows.ToArray();
        }

        private void DoDeleteRowProvider(OptionalExtraRow row)
        {
            var tempRows = Rows.ToList();
            // Remove drops only the first matching reference, and a row that is absent leaves the
            // contents unchanged.
            tempRows.Remove(row);
            Rows = tempRows.ToArray();
        }

        private void DoToggleExpandProvider()
        {
            IsExpanded = !IsExpanded;
        }
    }
}
