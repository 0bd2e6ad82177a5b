/*
 * A titled category of OptionsExtraItem entries with a bundling restriction flag, identified and
 * compared only by its Id.
 */
using System;

namespace App.JalvaVan.Common.Externals
{
    public class OptionsExtraCategory
    {
        public string Id { get; internal set; }
        public string Title { get; set; }
        public OptionsExtraItem[] Items { get; set; }
        public bool RestrictBundling { get; internal set; }


        public OptionsExtraCategory() 
        {
            Id = System.Guid.NewGuid().ToString();
        }
        /// <summary>
        /// Items keeps the array reference that was passed in, so later changes to that array show
        /// through this category.
        /// </summary>
        public OptionsExtraCategory(string title, OptionsExtraItem[] items, bool restrictBundling)
        {
            Id = System.Guid.NewGuid().ToString();
            Title = title;
            Items = items;
            RestrictBundling = restrictBundling;
        }
        public override bool Equals(Object obj)
        {
            // Check for null values and compare run-time types.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return ((OptionsExtraCategory)obj).Id == Id;
        }
        public override int GetHashCode()
        {
            return Id != null ? Id.GetHashCode() : 0;
        }
        /// <summary>
        /// Chaining runs the public constructor first, which sets a fresh GUID; the assignment
        /// below then overwrites it, so the caller's id wins.
        /// </summary>
        internal OptionsExtraCategory(string id, string title, OptionsExtraItem[] items, bool restrictBundling)
            : this(title, items, restrictBundling)
        {
            Id = id;
        }
    }
}
