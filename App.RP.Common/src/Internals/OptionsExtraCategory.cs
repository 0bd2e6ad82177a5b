namespace App.RP.Common.Internals
{
    /// <summary>
    /// A titled group of optional extras offered with a quote; stored with the quote options.
    /// </summary>
    public class OptionsExtraCategory
    {
        public OptionsExtraCategory()
        {
            Items = new OptionsExtraItem[0];
        }

        /// <summary>
        /// Deep copy, so ticking an item of the copy leaves the original alone.
        /// </summary>
        public OptionsExtraCategory(OptionsExtraCategory original)
        {
            Title = original.Title;
            Order = original.Order;
            Items = new OptionsExtraItem[original.Items == null ? 0 : original.Items.Length];
            for (int i = 0; i < Items.Length; i++)
            {
                Items[i] = new OptionsExtraItem(original.Items[i]);
            }
        }

        public string Title { get; set; }
        public int Order { get; set; }
        public OptionsExtraItem[] Items { get; set; }
    }
}
