/*
 * Data for a combo box row: a title inherited from BaseCellField, a list of options, the selected
 * index and a callback for when the selection changes.
 */
using System;

namespace Lib.OSX
{
    public class ComboboxCellField : BaseCellField
    {
        public ComboboxCellField()
        {
        }
        public String[] Options { get; set; }
        public int SelectedIndex { get; set; }
        public Action<int> SelectedIndexChanged { get; set; }

    }
}
