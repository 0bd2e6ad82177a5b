/*
 * Defines the base row of the options lists: a label with display flags, an optional tag and
 * document ID, and a unique ID. Every constructor chains down to LabelRow(string), which sets
 * Enabled true, Bold false and a fresh GUID.
 */
using System;

namespace Lib.Common.OptionsTool
{
    public class LabelRow
    {
        public string Label { get; set; }
        public bool Enabled { get; set; }
        public bool Bold { get; set; }
        public string ID { get; set; }
        public bool Editable { get; set; }
        public int? AssociatedDocumentID { get; set; }
        public object Tag { get; set; }
        public LabelRow()
            :this(string.Empty)
        {
        }

        public LabelRow(string label)
        {
            this.Label = label;
            this.Enabled = true;
            this.Bold = false;
            // CheckAndSaveValues matches incoming rows to existing ones by this ID, so a copy of a
            // row must keep it to be recognised.
            this.ID = Guid.NewGuid().ToString();
        }
        public LabelRow(string label, bool enabled, bool bold)
            : this(label)
        {
            this.Enabled = enabled;
            this.Bold = bold;
            this.Editable = false;
        }
        public LabelRow(string label, bool enabled, bool bold, object tag)
            : this(label, enabled, bold)
        {
            this.Tag = tag;
        }
        public LabelRow(string label, bool enabled, bool bold, bool editable)
            : this(label, enabled, bold)
        {
            this.Editable = editable;
        }
        public LabelRow(string label, bool enabled, bool bold, bool editable, object tag)
            : this(label, enabled, bold, editable)
        {
            this.Tag = tag;
        }
    }
}
