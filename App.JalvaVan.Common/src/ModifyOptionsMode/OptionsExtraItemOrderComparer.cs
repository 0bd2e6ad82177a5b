using System.Collections.Generic;
using System.Linq;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.ModifyOptionsMode
{
    /// <summary>
    /// Orders extra items by the Order they hold for one extra category in ShownInExtraCategories.
    /// An item with no entry for the category sorts as -1, like an order not yet placed.
    /// </summary>
    internal class OptionsExtraItemOrderComparer : IComparer<OptionsExtraItem>
    {
        private readonly string _extraCategoryId;

        public OptionsExtraItemOrderComparer(string extraCategoryId)
        {
            _extraCategoryId = extraCategoryId;
        }

        public int Compare(OptionsExtraItem x, OptionsExtraItem y)
        {
            return GetOrder(x).CompareTo(GetOrder(y));
        }

        private int GetOrder(OptionsExtraItem item)
        {
            var order = item == null || item.ShownInExtraCategories == null ? null : item.ShownInExtraCategories.FirstOrDefault(o => o.ExtraCategoryId == _extraCategoryId);
            return order == null ? -1 : order.Order;
        }
    }
}
