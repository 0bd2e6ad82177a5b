/*
 * Describes a priced service option. Its price is a percentage of a saved amount, rounded to the
 * nearest ten and raised to a minimum charge, and optionally has a separately computed solicitor
 * fee added. Changing Selected to a different value records the local time in SetTime.
 */
using System;

namespace App.ITP.Common.Externals
{
    public class ServiceLevel
    {
        public readonly string Name;

        public readonly float Price;

        public readonly DocumentHelper.DocumentFunction<string> GetDocument;

        internal readonly string Id;

        internal readonly float SolicitorPrice;

        private bool _selected;

        public bool Selected
        {
            get
            {
                return this._selected;
            }
            set
            {
                // SetTime moves only on an actual change, so setting the same value again keeps
                // the earlier time. The constructor's assignment counts as a change when selected
                // is true.
                bool changed = this._selected != value;
                this._selected = value;
                if (changed)
                {
                    this.SetTime = DateTime.Now;
                }
            }
        }

        internal DateTime SetTime
        {
            get;
            private set;
        }

        internal ServiceLevel()
        {
            this.Id = Guid.NewGuid().ToString();
        }

        internal ServiceLevel(string name, bool selected, float savedAmount, double minimumCharge, double percentage, DocumentHelper.DocumentFunction<string> document)
            : this()
        {
            this.Name = name;
            this.Selected = selected;
            this.GetDocument = document;
            // Example: savedAmount 12345 at 5% gives 617.25, which is 61.725 after dividing by 10,
            // rounds to 62 and becomes 620. A minimumCharge of 750 would replace it. Math.Round
            // sends midpoints to even, so 61.5 and 62.5 both give 62.
            float price = (float)Math.Round(savedAmount * (percentage / 100.0) / 10.0) * 10f;
            if (price < minimumCharge)
            {
                this.Price = (float)minimumCharge;
                return;
            }
            this.Price = price;
        }

        internal ServiceLevel(string name, bool selected, float savedAmount, double minimumCharge, double percentage, bool addSolicitor, double legalMinimumCharge, double legalPercentage, DocumentHelper.DocumentFunction<string> document)
            : this(name, selected, savedAmount, minimumCharge, percentage, document)
        {
            if (addSolicitor)
            {
                // Uses the same round-then-minimum rule with the legal rates, and the result is
                // added on top of the already minimum-adjusted Price.
                this.SolicitorPrice = (float)Math.Round(savedAmount * (legalPercentage / 100.0) / 10.0) * 10f;
                if (this.SolicitorPrice < legalMinimumCharge)
                {
                    this.SolicitorPrice = (float)legalMinimumCharge;
                }
                this.Price += this.SolicitorPrice;
            }
        }
    }
}
