namespace App.RP.Common.ShowIllustrationMode
{
    /// <summary>
    /// The totals shown on the illustration screen: the potential tax saving and the price.
    /// </summary>
    public class TotalQuoteMenuPanel
    {
        public string FirstRowDetails { get; private set; }
        public double FirstRowValue { get; private set; }
        public string SecondRowDetails { get; private set; }
        public double SecondRowValue { get; private set; }

        public TotalQuoteMenuPanel(string firstRowDetails, double firstRowValue, string secondRowDetails, double secondRowValue)
        {
            FirstRowDetails = firstRowDetails;
            FirstRowValue = firstRowValue;
            SecondRowDetails = secondRowDetails;
            SecondRowValue = secondRowValue;

            // When only the second total is set, it moves up into the first row.
            if (FirstRowValue == 0 && SecondRowValue > 0)
            {
                FirstRowValue = SecondRowValue;
                FirstRowDetails = SecondRowDetails;
                SecondRowValue = 0;
                SecondRowDetails = string.Empty;
            }
        }
    }
}
