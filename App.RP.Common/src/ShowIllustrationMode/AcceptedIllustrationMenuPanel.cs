/*
 * Builds the text for the "Illustration Accepted" menu button from an optional acceptance date,
 * and marks the panel selected only when a real date is given.
 */
using System;


namespace App.RP.Common.ShowIllustrationMode
{

    public class AcceptedIllustrationMenuPanel
    {
        public string PanelDescription { get; private set; }
        public string ButtonTitle { get; private set; }
        public string ButtonDescription { get; private set; }

        public DateTime? Date { get; set; }
        public bool Selected { get; set; }

        public bool Enabled { get; internal set; }


        public AcceptedIllustrationMenuPanel(DateTime? date)
        {
            // DateTime.MinValue counts as no date, so it shows "Not accepted yet" instead of a
            // year-0001 date. Any other date is shown as day, full month name and year.
            Date = date != null && date != DateTime.MinValue ? date : null;
            Selected = Date.HasValue;
            ButtonDescription = !Date.HasValue ? "Not accepted yet" : Date.Value.ToString("dd MMMM yyyy");

            ButtonTitle = "Illustration Accepted";
            PanelDescription = "Accepting this illustration will prevent any changes to it";
        }

    }

}
