/*
 * Describes the accepted-illustration menu panel: a fixed title, an optional acceptance date,
 * selected and enabled flags, and a description fixed at construction.
 */
using System;

namespace App.ITP.Common.IllustrationMenuMode
{
    public class AcceptedIllustrationMenuPanel : IIllustrationMenuPanel
    {
        public string         ButtonTitle      { get { return "Illustration Accepted"; } }
        public readonly string ButtonDescription;
        public object         Tag              { get; set; } 
        public DateTime?      Date             { get; set; }
        public bool           Selected         { get; set; }
        public readonly bool  Enabled;

        public AcceptedIllustrationMenuPanel(DateTime? date, bool selected, bool enabled)
        {
            Date = date == null || date == DateTime.MinValue ? null : date;
            Selected = selected;
            // Shows the date only when one exists (MinValue counts as none) and selected is true;
            // later changes to Date or Selected leave this text unchanged.
            ButtonDescription = Date == null || !Selected ? "Not accepted yet" : Date.Value.ToString("dd MMMM yyyy");
            Enabled = enabled;
        }
    }
}
