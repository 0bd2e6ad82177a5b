/*
 * Models a mortgage reference project whose price depends on the amount borrowed and the property
 * value. LoanToValue gives the borrowed-to-value percentage. Price combines that percentage with
 * fee settings read from QuoteOptions, clamps the fee between a minimum and a maximum, and
 * discounts it unless FastTrack is set.
 */
using System;
using App.JalvaVan.Common.Internals;

namespace App.JalvaVan.Common.Externals
{
    public class MortgageReference : OtherProject
    {
        public double AmountBorrowed { get; set; }
        public double ValueOfProperty { get; set; }
        public bool FastTrack { get; set; }

        public MortgageReference()
        {
        }

        internal MortgageReference(string id, string description, ProjectType projectType, double amountBorrowed, double valueOfProperty, bool fastTrack, bool monthlyNotUpFront, bool selected, bool started)
        {
            Id = id;
            Description = description;
            Type = (int)projectType;
            AmountBorrowed = amountBorrowed;
            ValueOfProperty = valueOfProperty;
            FastTrack = fastTrack;
            MonthlyNotUpFront = monthlyNotUpFront;
            Selected = selected;
            Started = started;
        }

        /// <summary>
        /// Equality compares every stored field except Order, so two copies of one project that
        /// differ only in display order still match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj) || GetType() != obj.GetType()) return false;
            var project = (MortgageReference)obj;
            return project.Id == Id
                   && project.Description == Description
                   && project.Type == Type
                   && project.AmountBorrowed == AmountBorrowed
                   && project.ValueOfProperty == ValueOfProperty
                   && project.FastTrack == FastTrack
                   && project.MonthlyNotUpFront == MonthlyNotUpFront
                   && project.Started == Started
                   && project.Selected == Selected;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a percentage only when 0 &lt; AmountBorrowed &lt; ValueOfProperty. Equal values,
        /// borrowing above the value, or non-positive inputs give 0. Example: 150000 borrowed on a
        /// 200000 property gives 75.
        /// </summary>
        public double LoanToValue()
        {
            var loanToValue = 0d;
            if (ValueOfProperty > AmountBorrowed && AmountBorrowed > 0 && ValueOfProperty > 0)
            {
                loanToValue = 100 * AmountBorrowed / ValueOfProperty;
            }
            return loanToValue > 0 ? loanToValue : 0;
        }

        /// <summary>
        /// A zero loan-to-value makes the price 0, even when a minimum fee is set. Otherwise take
        /// 0.5% of 150000, which is 750. An LTV of 75 is over a threshold of 70, so a 20%
        /// adjustment gives 900. Clamping to 500–1000 keeps 900, and a 10% standard-service
        /// discount without FastTrack gives 810.
        /// </summary>
        internal override double Price(QuoteOptions quoteOptions)
        {
            var price = 0d;
            if (LoanToValue() > 0)
                price =
                    (FastTrack ? 1 : 1 - quoteOptions.MortgageReferenceStandardServiceDiscount / 100) *
                    Math.Min(quoteOptions.MortgageReferenceMaximumFee,
                        Math.Max(quoteOptions.MortgageReferenceMinimumFee,
                            AmountBorrowed * (quoteOptions.MortgageReferencePriceAsPercentageOfLoan / 100) *
                            (1 +
                             (LoanToValue() > quoteOptions.MortgageReferenceLtvAdjustmentThreshold
                                 ? quoteOptions.MortgageReferenceLtvAdjustment / 100
                                 : 0))));
            return price > 0 ? price : 0;
        }
    }
}
