/*
 * Set item that carries free text. It is built with a new GUID id, an empty description, zero
 * discount and price, selected true and the Enabled format.
 */
using Lib.Common.FlowTool;
using System;

namespace App.JalvaVan.Common.Externals
{
    public class TextSetItem : SetItem
    {
        public string Text { get; set; }

        internal TextSetItem(string label, string text)
            : base(Guid.NewGuid().ToString(), label, string.Empty, 0, 0, true, SetItem.SetItemFormat.Enabled, string.Empty, false)
        {
            this.Text = text;

        }
    }
}
