/*
 * Holds a project's service levels and extra categories, compares instances by field values and by
 * extra items matched on Id, and prices them. Items in restricted-bundling categories always
 * count, while selected items elsewhere count only once a service level is chosen, taking that
 * level's bundled discount. DiscountedAmount applies the quote's discount to Price, and
 * UpfrontPayment takes a percentage share of that discounted amount.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.Common.Internals
{
    public class YourTaxInternal : OtherProject
    {
        public OptionsServiceLevel[] ServiceLevels { internal get; set; }
        public OptionsExtraCategory[] ExtraCategories { get; set; }
        public string SelectedServiceLevelId { get; set; }

        public YourTaxInternal()
        {
        }

        internal YourTaxInternal(string id, string description, ProjectType projectType, OptionsServiceLevel[] serviceLevels,
            OptionsExtraCategory[] extraCategories, string selectedServiceLevelId, bool monthlyNotUpFront, bool selected, bool started)
        {
            Id = id;
            Description = description;
            Type = (int)projectType;
            ServiceLevels = (OptionsServiceLevel[]) Application.DeepCopy(serviceLevels);
            ExtraCategories = (OptionsExtraCategory[]) Application.DeepCopy(extraCategories);
            SelectedServiceLevelId = selectedServiceLevelId;
            MonthlyNotUpFront = monthlyNotUpFront;
            Selected = selected;
            Started = started;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;

            var a = (YourTaxInternal)obj;

            // Total item counts must match first, so the loop below only needs to look up each of
            // this instance's items in the other one. Service levels are not compared.
            var result =
                a.Id == Id &&
                a.Description == Description &&
                a.Type == Type &&
                a.MonthlyNotUpFront == MonthlyNotUpFront &&
                a.Started == Started &&
                a.Selected == Selected &&
                a.SelectedServiceLevelId == SelectedServiceLevelId &&
                a.ExtraCategories.SelectMany(c => c.Items).Count() == ExtraCategories.SelectMany(c => c.Items).Count();

            if (result)
            {
                foreach (var item in ExtraCategories.SelectMany(c => c.Items))
                {
                    // Single throws if the other instance holds more than one item with this Id.
                    if (!a.ExtraCategories.SelectMany(c => c.Items).Any(i => i.Id == item.Id) ||
                        !a.ExtraCategories.SelectMany(c => c.Items).Single(i => i.Id == item.Id).Equals(item))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override double Price(QuoteOptions quoteOptions)
        {
            // Restricted categories sum every item whatever its Selected flag, with no service
            // level and zero discount. Other categories add only selected items. Single throws if
            // no service level has the selected Id.
            return 
                ExtraCategories.Where(c => c.RestrictBundling).SelectMany(c => c.Items).Sum(i => i.FinalPrice(null, 0, string.Empty)) + 
                (string.IsNullOrEmpty(SelectedServiceLevelId) 
                    ? 0 
                    : ExtraCategories.Where(c => !c.RestrictBundling).SelectMany(c => c.Items).Where(i => i.Selected)
                        .Sum(i => i.FinalPrice(SelectedServiceLevelId, ServiceLevels.Single(l => l.Id == SelectedServiceLevelId).BundledDiscountPercentage, string.Empty)));
        }

        internal double DiscountedAmount(QuoteOptions quoteOptions)
        {
            // Example: a price of 200 with a 10 percent discount gives 200 * 90 / 100 = 180.
            return Price(quoteOptions) * (100 - quoteOptions.YourTaxDiscountPercentage) / 100d;
        }

        internal double UpfrontPayment(QuoteOptions quoteOptions)
        {
            // Example: a discounted amount of 180 with 25 percent paid upfront gives 180 * 0.25 =
            // 45.
            return DiscountedAmount(quoteOptions) * (quoteOptions.YourTaxDiscountPercentageOfFeePaidUpfront / 100d);
        }
    }
}
