/*
 * Read-only holder for the totals panel. It has a button title and two rows, each made of a label,
 * a detail note and a numeric value, all fixed at construction, plus a settable Tag. The
 * controller fills the first row with possible tax savings and the second with price. A blank
 * label with a zero value marks a row that has nothing to show.
 */
namespace App.ITP.Common.IllustrationMenuMode
{
    public class TotalIllustrationMenuPanel : IIllustrationMenuPanel
    {
        private readonly string _buttonTitle;

        public string ButtonTitle
        {
            get
            {
                return this._buttonTitle;
            }
        }

        public readonly string FirstRowText;

        public readonly string FirstRowDetails;

        public readonly double FirstRowValue;

        public readonly string SecondRowText;

        public readonly string SecondRowDetails;

        public readonly double SecondRowValue;

        public object Tag
        {
            get;
            set;
        }

        internal TotalIllustrationMenuPanel(string title, string firstRowText, string firstRowDetails, double firstRowValue, string secondRowText, string secondRowDetails, double secondRowValue)
        {
            this._buttonTitle = title;
            this.FirstRowText = firstRowText;
            this.FirstRowDetails = firstRowDetails;
            this.FirstRowValue = firstRowValue;
            this.SecondRowText = secondRowText;
            this.SecondRowDetails = secondRowDetails;
            this.SecondRowValue = secondRowValue;
        }
    }
}
