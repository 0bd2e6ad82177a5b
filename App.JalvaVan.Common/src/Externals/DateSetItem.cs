/*
 * Set item that carries a date. It is built with a new GUID id, an empty description and related
 * document path, zero discount and price, selected true and the Enabled format.
 */
using Lib.Common.FlowTool;
using System;

namespace App.JalvaVan.Common.Externals
{
    public class DateSetItem : SetItem
    {
        public DateTime Date { get; set; }

        public DateSetItem(string label, DateTime date)
            : base(Guid.NewGuid().ToString(), label, string.Empty, 0, 0, true, SetItem.SetItemFormat.Enabled, string.Empty, false)
        {
            this.Date = date;
        }
    }
}
