/*
 * Holds a labelled summary entry that can be selected or enabled, and records in local time when
 * its selection was last set.
 */
using System;

namespace App.JalvaVan.Common.Externals
{
    public class SummaryItem
    {
        public string Id { get; private set; }
        public string Label { get; private set; }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            // Every assignment restamps the time, even one that leaves the value unchanged, and
            // the constructor's assignment sets the first stamp.
            set
            {
                _selected = value;
                _selectedDateTime = DateTime.Now;
            }
        }

        public bool Enabled { get; set; }

        private DateTime _selectedDateTime;

        internal DateTime SelectedDateTime { get { return _selectedDateTime; } }

        internal SummaryItem(string id, string label, bool selected, bool enabled)
        {
            Id = id;
            Label = label;
            Selected = selected;
            Enabled = enabled;
        }
    }
}
