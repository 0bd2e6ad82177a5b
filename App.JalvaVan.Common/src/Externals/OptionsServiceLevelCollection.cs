/*
 * A named, selectable collection of service levels with feature-code restrictions and a collection
 * type. Unlike the option types, it does not override Equals, so two instances compare by
 * reference.
 */
namespace App.JalvaVan.Common.Externals
{
    public class OptionsServiceLevelCollection
    {
        public enum CollectionTypes { YourBusiness, YourTax }


        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public bool Selected { get; set; } // mutable
        public int[] FeatureCodeRestrictions { get; internal set; }
        public int CollectionType { get; internal set; }
        public bool RestrictServiceLevels { get; internal set; }
        public OptionsServiceLevel[] ServiceLevels { get; set; } // mutable


        /// <summary>
        /// Leaves every member at its default, including a null Id and null arrays.
        /// </summary>
        public OptionsServiceLevelCollection() 
        {
        }
        internal OptionsServiceLevelCollection(string id, string name, bool selected, int[] featureCodeRestrictions, CollectionTypes collectionType, bool restrictServiceLevels, OptionsServiceLevel[] serviceLevels)
        {
            Id = id;
            Name = name;
            Selected = selected;
            FeatureCodeRestrictions = featureCodeRestrictions;
            // Stored as the enum's int value, 0 for YourBusiness and 1 for YourTax.
            CollectionType = (int)collectionType;
            RestrictServiceLevels = restrictServiceLevels;
            ServiceLevels = serviceLevels;
        }
    }
}
