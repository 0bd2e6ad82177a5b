/*
 * Groups extra-item categories under a title and a group type, with feature-code restrictions. The
 * internal constructor fills every field, while the public one leaves them all at defaults,
 * including a null Id.
 */
using System.Linq;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsExtraGroup
    {
        public enum GroupTypes { YourBusiness, YourTax }


        public int[] FeatureCodeRestrictions { get; internal set; }
        public int GroupType { get; internal set; }
        public bool RestrictCategories { get; internal set; }
        public string Id { get; internal set; }
        public string Title { get; internal set; }
        public bool Default { get; set; } // mutable
        public OptionsExtraCategory[] Categories { get; set; } // mutable


        public OptionsExtraGroup()
        {
        }
        internal OptionsExtraGroup(int[] featureCodeRestrictions, GroupTypes groupType, bool restrictCategories, string id, string title, OptionsExtraCategory[] categories)
        {
            FeatureCodeRestrictions = featureCodeRestrictions;
            // The enum is stored as its int value, 0 for YourBusiness and 1 for YourTax.
            GroupType = (int)groupType;
            RestrictCategories = restrictCategories;
            Id = id;
            Title = title;
            Categories = categories;
        }
        /// <summary>
        /// Flattens the Items of every category and returns true at the first item whose Id
        /// matches; if there are no items it returns false.
        /// </summary>
        internal bool ContainsExtraItemById(string extraItemId)
        {
            return Categories.SelectMany((c) => c.Items).Any((i) => i.Id == extraItemId);
        }
    }
}
