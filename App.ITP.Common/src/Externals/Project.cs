/*
 * Wraps an internal project as labelled, editable rows plus one Partner per internal partner, and
 * converts the edited rows back. The constructor first creates every row with its label and
 * default, then copies each stored value in, builds the partners, applies the single-owner rules,
 * and finally sets one enabled flag on all project rows. GetInternalProject reverses the copy
 * field by field, so a new field must be added to both directions to survive a round trip. Rows
 * are readonly fields; only their Value and Enabled change.
 */
using App.ITP.Common.Internals;
using Lib.Common.OptionsTool;
using System;
using System.Linq;

namespace App.ITP.Common.Externals
{
    /// <summary>
    /// Editable, UI-facing form of a business and its partners, mapped to and from an internal
    /// project.
    /// </summary>
    public class Project
    {
        /// <summary>
        /// Settable, and GetInternalProject converts whatever array is assigned here, so replacing
        /// it replaces the partners written back.
        /// </summary>
        public Partner[] Partners
        {
            get;
            set;
        }

        public string ErrorString
        {
            get;
            internal set;
        }

        public readonly GenericLabelRow<int> Turnover;

        public readonly GenericLabelRow<string> Description;

        public readonly GenericLabelRow<int> CostOfSales;

        public readonly GenericLabelRow<int> Overheads;

        public readonly GenericLabelRow<int> NetProfit;

        public readonly GenericLabelRow<int> EstimateOfGoodwill;

        public readonly GenericLabelRow<DateTime> EstimatedDateOfIncorporation;

        /// <summary>
        /// Internal rows are still copied in and out by both mappings, so their values persist even
        /// though outside callers cannot reach them.
        /// </summary>
        internal readonly GenericLabelRow<int> UsefulEconomicLife;

        internal readonly GenericLabelRow<bool> EnterpreneurReliefAvailable;

        internal readonly GenericLabelRow<bool> CommencedAfterApril;

        /// <summary>
        /// Copied from the internal project and written back unchanged, so the converted project
        /// keeps its identity.
        /// </summary>
        internal readonly string Id;

        /// <summary>
        /// The useful economic life and entrepreneur relief rows are internal, so they are not
        /// exposed to outside callers but still round-trip.
        /// </summary>
        internal Project(string currencySymbol, InternalProject project, string tradingEntity, bool enabled)
        {
            this.Description = new GenericLabelRow<string>("Description");
            this.Turnover = new GenericLabelRow<int>("Turnover");
            this.CostOfSales = new GenericLabelRow<int>("Cost of sales");
            this.Overheads = new GenericLabelRow<int>("Overheads");
            this.NetProfit = new GenericLabelRow<int>("Net profit");
            this.EstimateOfGoodwill = new GenericLabelRow<int>("Estimate of goodwill")
            {
                Hint = new Lib.Common.Hint("Estimate of Goodwill", "Enter an estimated value of Goodwill.\n\nThe software can calculate the approximate tax advantage of selling goodwill to the new company on incorporation, the potential cash saving by deferring the capital gains on goodwill, or other planning opportunities. The calculations and which opportunity is entirely optional. You can chose the appropriate planning solution in the options screens under the “Goodwill planning options” tab.\n\nIt is very difficult to establish a Goodwill figure without significant amount of work. Professional judgment and experience may be needed to provide an estimated value for Goodwill. This value will be used to estimate the possible tax savings and calculate the price of any planning work. If the work goes ahead then a more accurate value for Goodwill can be established and agreed with HM Revenue & Customs.")
            };
            // The default of 0 is only a placeholder until the stored UELife value is copied in
            // below.
            this.UsefulEconomicLife = new GenericLabelRow<int>("Useful economic life (years)", 0);
            // This default of now is overwritten just below by the stored incorporation date.
            this.EstimatedDateOfIncorporation = new GenericLabelRow<DateTime>("Estimated date of incorporation", DateTime.Now)
            {
                Hint = new Lib.Common.Hint("Estimated date of incorporation", "Enter here an estimated date for transferring the business to the new company.\n\nThis is the estimated date that we transfer the unincorporated business into the new company and is only used within the reports to help decide when Capital Gains Tax would become due and the timing of tax payments. It does not impact on the tax rates used. These can be selected in the options screen.")
            };
            // These false defaults are replaced by the stored ERelief and GWDate values a few
            // lines down.
            this.EnterpreneurReliefAvailable = new GenericLabelRow<bool>("Enterpreneur relief available", false);
            this.CommencedAfterApril = new GenericLabelRow<bool>("Commenced after 1 April 2002", false);
            this.Description.Value = project.Description;
            // The commencement flag is stored in GWDate, and GetInternalProject writes it back to
            // the same field, so the pairing must stay symmetric.
            this.CommencedAfterApril.Value = project.GWDate;
            this.CostOfSales.Value = project.COS;
            this.EnterpreneurReliefAvailable.Value = project.ERelief;
            this.EstimateOfGoodwill.Value = project.GWill;
            this.EstimatedDateOfIncorporation.Value = project.IncorpDate;
            this.Id = project.ID;
            this.NetProfit.Value = project.NetProfit;
            this.Overheads.Value = project.Ohds;
            this.Turnover.Value = project.Turn;
            this.UsefulEconomicLife.Value = project.UELife;
            // Partners keep the internal order, and each receives the same currency symbol and
            // enabled flag as the project.
            this.Partners = (
                from partner in project.Partners
                select new Partner(currencySymbol, partner, enabled)).ToArray<Partner>();
            // A single owner needs no split. Profit share and first call are locked, and a blank
            // name becomes the trading entity for a sole trader, otherwise "Partner 1".
            if (this.Partners.Length == 1)
            {
                // An existing name is kept; only a null or empty name is replaced.
                if (string.IsNullOrEmpty(this.Partners[0].Name))
                {
					this.Partners[0].Name = ((tradingEntity == "Sole Trader") ? tradingEntity : "Partner 1");
                }
                // These are set after the Partner is built, so a single partner's profit and first
                // call rows stay locked even when enabled is true.
                this.Partners[0].Profit.Enabled = false;
                this.Partners[0].FirstCall.Enabled = false;
            }
            // Only project rows are set here; partner rows got their enabled state through the
            // Partner constructor.
            this.Description.Enabled = enabled;
            this.CommencedAfterApril.Enabled = enabled;
            this.CostOfSales.Enabled = enabled;
            this.EnterpreneurReliefAvailable.Enabled = enabled;
            this.EstimateOfGoodwill.Enabled = enabled;
            this.EstimatedDateOfIncorporation.Enabled = enabled;
            this.NetProfit.Enabled = enabled;
            this.Overheads.Enabled = enabled;
            this.Turnover.Enabled = enabled;
            this.UsefulEconomicLife.Enabled = enabled;
        }

        /// <summary>
        /// Unlike the partner IDs, the project Id is kept across the round trip.
        /// </summary>
        internal static InternalProject GetInternalProject(Project project)
        {
            // Every field not assigned below keeps the default that InternalProject gives it.
            InternalProject internalProject = new InternalProject();
            internalProject.Description = project.Description.Value;
            internalProject.GWDate = project.CommencedAfterApril.Value;
            internalProject.COS = project.CostOfSales.Value;
            internalProject.ERelief = project.EnterpreneurReliefAvailable.Value;
            internalProject.GWill = project.EstimateOfGoodwill.Value;
            internalProject.IncorpDate = project.EstimatedDateOfIncorporation.Value;
            internalProject.ID = project.Id;
            internalProject.NetProfit = project.NetProfit.Value;
            internalProject.Ohds = project.Overheads.Value;
            internalProject.Turn = project.Turnover.Value;
            internalProject.UELife = project.UsefulEconomicLife.Value;
            // Each partner is converted by Partner.GetInternalPartner in array order, matching the
            // order used when the project was built.
            internalProject.Partners = (
                from partner in project.Partners
				select Partner.GetInternalPartner(partner)).ToArray<InternalPartner>();
            return internalProject;
        }
    }
}
