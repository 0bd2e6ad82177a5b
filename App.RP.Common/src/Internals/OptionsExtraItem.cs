namespace App.RP.Common.Internals
{
    /// <summary>
    /// One priced optional extra; Selected is set when the client takes it on the proposal.
    /// </summary>
    public class OptionsExtraItem
    {
        public OptionsExtraItem()
        {
        }

        public OptionsExtraItem(OptionsExtraItem original)
        {
            Title = original.Title;
            Price = original.Price;
            Order = original.Order;
            Selected = original.Selected;
        }

        public string Title { get; set; }
        public double Price { get; set; }
        public int Order { get; set; }
        public bool Selected { get; set; }
    }
}
