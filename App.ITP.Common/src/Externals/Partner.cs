/*
 * Presents one partner's figures as labelled, enableable rows and converts them to and from the
 * InternalPartner record. The internal constructor builds each row with its label, a bracketed
 * unit suffix and, for some rows, a help hint. It then copies the record's values in and sets
 * every row's Enabled flag from one argument. GetInternalPartner reverses the mapping field by
 * field. The car flag is stored inverted in both directions, so a round trip keeps the record's
 * Inco value.
 */
using App.ITP.Common.Internals;
using Lib.Common.OptionsTool;
using System;

namespace App.ITP.Common.Externals
{
    public class Partner
    {
        /// <summary>
        /// Labelled "Profit" with a "%" suffix and filled from the record's ProfitPer.
        /// </summary>
        public readonly GenericLabelRow<int, string> Profit;

        public readonly GenericLabelRow<int, string> FirstCall;

        public readonly GenericLabelRow<int, string> RequiredIncome;

        public readonly GenericLabelRow<int, string> OtherIncome;

        public readonly GenericLabelRow<bool> SharesToSpouse;

        public readonly GenericLabelRow<int, string> SpouseOtherIncome;

        public readonly GenericLabelRow<int, string> DividendToSpouse;

        public readonly GenericLabelRow<int, string> PotentialCarBIK;

        public readonly GenericLabelRow<int, string> EstimatedRunningCosts;

        public readonly GenericLabelRow<int, string> EstimatedBusinessMileage;

        /// <summary>
        /// Boolean row whose two choices are labelled "Company" and "Personally". Its value is the
        /// negation of InternalPartner.Inco.
        /// </summary>
        public readonly GenericLabelRow<bool, string, string> CarOwned;

        /// <summary>
        /// Random GUID string set at construction. It is not written into InternalPartner, so it
        /// does not survive a conversion to the record and back.
        /// </summary>
        internal readonly string ID;

        public string Name
        {
            get;
            set;
        }

        public bool IsModified
        {
            get;
            internal set;
        }

        /// <summary>
        /// Sets only ID and leaves every row field null. GetInternalPartner reads all rows, so it
        /// needs a partner built by the internal constructor.
        /// </summary>
        public Partner()
        {
            this.ID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Two partners are equal when either their names or their IDs match. Names compare by
        /// string value, so two partners with null names are equal. Any non-Partner argument falls
        /// back to object reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Partner)
            {
                return ((Partner)obj).Name == this.Name || ((Partner)obj).ID == this.ID;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal Partner(string currencySymbol, InternalPartner partner, bool enabled)
        {
            // Money rows get the currency symbol as their suffix, percentage rows get "%" and the
            // mileage row gets "mile", each wrapped by ITPUtils.AddParenthesisToString.
            this.Profit = new GenericLabelRow<int, string>("Profit", ITPUtils.AddParenthesisToString("%"));
            this.FirstCall = new GenericLabelRow<int, string>("First call", ITPUtils.AddParenthesisToString(currencySymbol))
            {
                Hint = new Lib.Common.Hint("First Call", "Enter here any prior share on profit (sometimes referred to as \"salary\" or \"fixed profit share\") that the partner may receive. In other words if partners A and B share their profits out in the ratio of 90:10, but before doing so partner B receives a prior share of £20,000, then enter this amount as the \"First call\" for partner B.\n\nThis will be part of those partners’ taxable profit when the software calculates the total tax for the partnership.\n\nThis amount will NOT be used when calculating the salary or dividend if the partnership incorporates – see the \"Required Income\" help box.")
            };
            this.RequiredIncome = new GenericLabelRow<int, string>("Required income", ITPUtils.AddParenthesisToString(currencySymbol))
            {
                Hint = new Lib.Common.Hint("Required income", "Enter the amount of drawings the business owner is currently taking out of the business, including Tax and National Insurance liabilities. In other words enter the gross amount of income the individual requires to maintain his or her current standard of living.\n\nThis same figure will then be used for the total amount of gross salary and/or dividends when looking at the tax effects of incorporation.\n\nWhen the software calculates the total Tax and National Insurance costs under either the salary or dividend routes it is these amounts that will be used as the partners combined salary and dividend income.")
            };
            this.OtherIncome = new GenericLabelRow<int, string>("Other income", ITPUtils.AddParenthesisToString(currencySymbol))
            {
                Hint = new Lib.Common.Hint("Other income", "This is the total other income the business owner already has outside of the business. The software does not differentiate between different types of income, such as dividends and interest.")
            };
            this.SharesToSpouse = new GenericLabelRow<bool>("Shares to spouse")
            {
                Hint = new Lib.Common.Hint("Shares to spouse", "If the spouse is currently not involved in the business then it may be possible to bring them into the company and have a stake in the business. Click on this option if you want the software to assume that a spouse will be brought into owning the company.")
            };
            this.SpouseOtherIncome = new GenericLabelRow<int, string>("Spouse other income", ITPUtils.AddParenthesisToString(currencySymbol))
            {
                Hint = new Lib.Common.Hint("Spouse other income", "This is the total other income the spouse already has outside of the business. The software does not differentiate between different types of income, such as dividends and interest.")
            };
            this.DividendToSpouse = new GenericLabelRow<int, string>("Dividend to spouse", ITPUtils.AddParenthesisToString("%"))
            {
                Hint = new Lib.Common.Hint("Dividend to spouse", "The income allocated to an existing business owner, can be split between themselves and their spouse. This percentage box is the amount of their original share of profits that is to be allocated to their spouse, by way of a dividend.")
            };
            this.PotentialCarBIK = new GenericLabelRow<int, string>("Potential car BIK", ITPUtils.AddParenthesisToString(currencySymbol));
            this.EstimatedRunningCosts = new GenericLabelRow<int, string>("Estimated running costs", ITPUtils.AddParenthesisToString(currencySymbol));
            this.EstimatedBusinessMileage = new GenericLabelRow<int, string>("Estimated business mileage", ITPUtils.AddParenthesisToString("mile"));
            this.CarOwned = new GenericLabelRow<bool, string, string>("Car owned company", "Company", "Personally");
            // Inverted mapping. For example, Inco = true gives CarOwned = false, and
            // GetInternalPartner negates that back to Inco = true.
            this.CarOwned.Value = !partner.Inco;
            this.DividendToSpouse.Value = partner.SpDiv;
            this.EstimatedBusinessMileage.Value = partner.BMile;
            this.EstimatedRunningCosts.Value = partner.RunCost;
            this.FirstCall.Value = partner.FProfit;
            this.IsModified = partner.IsModified;
            this.Name = partner.Name;
            this.OtherIncome.Value = partner.OIncome;
            this.PotentialCarBIK.Value = partner.CarBik;
            this.Profit.Value = partner.ProfitPer;
            this.RequiredIncome.Value = partner.RIncome;
            this.SharesToSpouse.Value = partner.Spshares;
            this.SpouseOtherIncome.Value = partner.SpIncome;
            // This constructor does not chain to the parameterless one, so it assigns its own
            // fresh ID. Two partners built from the same record therefore differ in ID and compare
            // equal only through Name.
            this.ID = Guid.NewGuid().ToString();
            // All eleven rows get the same Enabled value, so the partner's rows are enabled or
            // disabled together.
            this.CarOwned.Enabled = enabled;
            this.DividendToSpouse.Enabled = enabled;
            this.EstimatedBusinessMileage.Enabled = enabled;
            this.EstimatedRunningCosts.Enabled = enabled;
            this.FirstCall.Enabled = enabled;
            this.OtherIncome.Enabled = enabled;
            this.PotentialCarBIK.Enabled = enabled;
            this.Profit.Enabled = enabled;
            this.RequiredIncome.Enabled = enabled;
            this.SharesToSpouse.Enabled = enabled;
            this.SpouseOtherIncome.Enabled = enabled;
        }

        /// <summary>
        /// Builds a new InternalPartner from the rows' current values, negating CarOwned back into
        /// Inco. ID is not carried over.
        /// </summary>
        internal static InternalPartner GetInternalPartner(Partner partner)
        {
            return new InternalPartner
            {
                Inco = !partner.CarOwned.Value,
                SpDiv = partner.DividendToSpouse.Value,
                BMile = partner.EstimatedBusinessMileage.Value,
                RunCost = partner.EstimatedRunningCosts.Value,
                FProfit = partner.FirstCall.Value,
                IsModified = partner.IsModified,
                Name = partner.Name,
                OIncome = partner.OtherIncome.Value,
                CarBik = partner.PotentialCarBIK.Value,
                ProfitPer = partner.Profit.Value,
                RIncome = partner.RequiredIncome.Value,
                Spshares = partner.SharesToSpouse.Value,
                SpIncome = partner.SpouseOtherIncome.Value
            };
        }
    }
}
