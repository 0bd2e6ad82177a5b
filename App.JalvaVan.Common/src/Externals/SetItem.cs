/*
 * The shared base for set items. It stores identity, label, pricing and display format, keeps the
 * description given at construction next to the editable one, and timestamps each change of
 * Selected. Subclasses pass every value through the protected constructor, and Set reads Id and
 * Selected to answer its checks.
 */
using System;

namespace App.JalvaVan.Common.Externals
{
    public abstract class SetItem
    {
        /// <summary>
        /// The second names are the ones the screens use: Table and SetItemFormat_Edit for Enabled,
        /// SetItemFormat_Display for Disabled and SetItemFormat_Export for LabelOnly.
        /// </summary>
        public enum SetItemFormat { LabelOnly, Enabled, Disabled, Table = Enabled, SetItemFormat_Edit = Enabled, SetItemFormat_Display = Disabled, SetItemFormat_Export = LabelOnly }


        public string Id { get; private set; }
        public string Label { get; private set; }
        public string Description { get; set; } // mutable
        public int Discount { get; set; } // mutable
        public double Price { get; internal set; } // mutable
        /// <summary>
        /// Every assignment, even of the same value, refreshes the timestamp with local time from
        /// DateTime.Now; the constructor also assigns it, so SelectedDateTime starts at creation
        /// time.
        /// </summary>
        public bool Selected // mutable
        {
            get { return _selected; }
            set
            {
                _selected = value;
                _selectedDateTime = System.DateTime.Now;
            }
        }
        public SetItemFormat Format { get; set; } // mutable
        public string RelatedDocumentPath { get; set; }
        public string OriginalDescription 
        {
            get { return _originalDescription; }
        }
        /// <summary>
        /// Price is scaled by the remaining percentage: Price 200 and Discount 15 give 200 * 85 /
        /// 100 = 170. Discount is not limited here, and a Discount of 100 gives 0.
        /// </summary>
        public double ActualPrice
        {
            get
            {
                return Price * (100 - Discount) / 100;
            }
        }
        internal DateTime SelectedDateTime
        {
            get
            {
                return _selectedDateTime;
            }
        }
        internal bool FromInactiveGroup
        {
            get
            {
                return _fromInactiveGroup;
            }
            private set
            {
                _fromInactiveGroup = value;
            }
        }


        bool _selected;


        DateTime _selectedDateTime;


        /// <summary>
        /// Set once from the constructor's description and never written again, so it keeps that
        /// value after Description is edited.
        /// </summary>
        string _originalDescription;


        bool _fromInactiveGroup;


        protected SetItem(string id, string label, string description, int discount, double price, bool selected, SetItemFormat format, string relatedDocumentPath, bool fromInactiveGroup)
        {
            Id = id;
            Label = label;
            Description = description;
            _originalDescription = description;
            Discount = discount;
            Price = price;
            Selected = selected;
            Format = format;
            RelatedDocumentPath = relatedDocumentPath;
            FromInactiveGroup = fromInactiveGroup;
        }
    }
}
