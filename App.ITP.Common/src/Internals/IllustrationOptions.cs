/*
 * Holds one set of illustration settings: percentage, minimum-charge and document-ID trios for the
 * cap and legal star tiers and for goodwill, a long list of report and workings document IDs, two
 * flags, the chosen goodwill planning option and the optional extra groups. An instance is either
 * left at defaults by the public constructor and filled through setters, or copied field by field
 * from an Options object by the internal constructor. Equals and GetHashCode compare every stored
 * property by value, so two separately built instances with the same settings compare equal.
 * SelectedPlanningOption converts between the stored option string and the enum by position in
 * PossiblePlanningOptionsOnGoodwill.
 */
using AF.Common;
using Lib.Common.OptionsTool;
using System;
using System.Linq;

namespace App.ITP.Common.Internals
{
    public class IllustrationOptions
    {
        /// <summary>
        /// Member order must match the index order of PossiblePlanningOptionsOnGoodwill, because
        /// SelectedPlanningOption maps enum members to array positions 0, 1 and 2.
        /// </summary>
        public enum PlanningOptionsOnGoodwill
        {
            SellGoodwillToNewLimitedCompany,
            DeferGainToRealiseInAFutureSale,
            AdvancedPlanning
        }

        /// <summary>
        /// Copied from the Options flag of the same name; it takes part in both equality and
        /// hashing.
        /// </summary>
        public bool StandingOrderOrDirectDebit { get; set; }

        /// <summary>
        /// Each tier below is a trio filled from one Options entry: Value gives the percentage,
        /// Value2 the minimum charge and AssociatedDocumentID the document ID, which stays 0 when
        /// that entry has no ID.
        /// </summary>
        public double FiveStarCapPercentages { get; set; }
        public double FiveStarCapMinimumCharge { get; set; }
        public int FiveStarCapDocumentID { get; set; }

        public double FourStarCapPercentages { get; set; }
        public double FourStarCapMinimumCharge { get; set; }
        public int FourStarCapDocumentID { get; set; }

        public double ThreeStarCapPercentages { get; set; }
        public double ThreeStarCapMinimumCharge { get; set; }
        public int ThreeStarCapDocumentID { get; set; }

        public double GoodwillPercentages { get; set; }
        public double GoodwillMinimumCharge { get; set; }
        public int GoodwillDocumentId { get; set; }

        public double FiveStarLegalPercentages { get; set; }
        public double FiveStarLegalMinimumCharge { get; set; }
        public int FiveStarLegalDocumentID { get; set; }

        public double FourStarLegalPercentages { get; set; }
        public double FourStarLegalMinimumCharge { get; set; }
        public int FourStarLegalDocumentID { get; set; }

        public double ThreeStarLegalPercentages { get; set; }
        public double ThreeStarLegalMinimumCharge { get; set; }
        public int ThreeStarLegalDocumentID { get; set; }

        /// <summary>
        /// All document IDs from here to DirectDebitDocumentID are set only when the matching
        /// Options entry has an AssociatedDocumentID, so 0 marks both an absent ID and an explicit
        /// ID of 0.
        /// </summary>
        public int ShortReportDocumentID { get; set; }
        public int LiabilityTimelineDocumentID { get; set; }
        public int OptionalExtrasDocumentID { get; set; }
        public int WorkingsSelfEmployedFirstPartDocumentID { get; set; }
        public int WorkingsSelfEmployedSecondPartDocumentID { get; set; }
        public int WorkingsSelfEmployedThirdPartDocumentID { get; set; }
        public int WorkingsSalaryRouteFirstPartDocumentID { get; set; }
        public int WorkingsSalaryRouteSecondPartDocumentID { get; set; }
        public int WorkingsSalaryRouteThirdPartDocumentID { get; set; }
        public int WorkingsDividendRouteFirstPartDocumentID { get; set; }
        public int WorkingsDividendRouteSecondPartDocumentID { get; set; }
        public int WorkingsDividendRouteThirdPartDocumentID { get; set; }
        public int WorkingsYourRouteFirstPartDocumentID { get; set; }
        public int WorkingsYourRouteSecondPartDocumentID { get; set; }
        public int WorkingsYourRouteThirdPartDocumentID { get; set; }
        public int WorkingsGoodwillFirstPartDocumentID { get; set; }
        public int WorkingsGoodwillSecondPartDocumentID { get; set; }
        public int WorkingsGoodwillThirdPartDocumentID { get; set; }

        public int GoodwillReportDocumentID { get; set; }
        public int LongReportBringInPartnerDocumentID { get; set; }
        public int LongReportNoActionDocumentID { get; set; }
        public int LongReportDocumentID { get; set; }

        public int FPADocumentID { get; set; }
        public int StandingOrderDocumentID { get; set; }
        public int DirectDebitDocumentID { get; set; }
        public bool CompareGoodwillWithSalaryOrDividend { get; set; }
        /// <summary>
        /// Each get builds a new array, so a caller that edits the returned array cannot change
        /// what later reads see; the setter throws away whatever is assigned.
        /// </summary>
        public static string[] PossiblePlanningOptionsOnGoodwill
        {
            get { return new[] { "Sell goodwill to new limited company", "Defer gain to realise in a future sale", "Advanced planning" }; }
            set { }
        }

        /// <summary>
        /// Stored as display text rather than as the enum; SelectedPlanningOption is the typed view
        /// of this value.
        /// </summary>
        public string SelectedPlanningOptionsOnGoodwill { get; set; }
        /// <summary>
        /// Null after the public constructor; the internal constructor always assigns an array.
        /// </summary>
        public OptionalExtraGroup[] OptionalExtraGroups { get; set; }


        /// <summary>
        /// Leaves numbers at 0, flags false and SelectedPlanningOptionsOnGoodwill and
        /// OptionalExtraGroups null; SelectedPlanningOption on such an instance reads
        /// SellGoodwillToNewLimitedCompany because null matches none of the option strings.
        /// </summary>
        public IllustrationOptions()
        { }

        /// <summary>
        /// Combines every property that Equals compares, in a fixed order, with the
        /// multiply-by-397-then-XOR pattern; any property added to Equals must be added here too,
        /// or equal instances could hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            // bool.GetHashCode gives 1 for true and 0 for false, so the seed is 1 or 0.
            int result = StandingOrderOrDirectDebit.GetHashCode();

            // Each step shifts the running value and mixes in the next field, so order matters;
            // for example a running value of 1 and a next ID of 5 give (1 * 397) ^ 5 = 397 ^ 5 =
            // 392. Under the default unchecked context the multiplications wrap on overflow
            // instead of throwing.
            result = (result * 397) ^ FiveStarCapPercentages.GetHashCode();
            result = (result * 397) ^ FiveStarCapMinimumCharge.GetHashCode();
            // Integer IDs are mixed in directly, since an int is its own hash.
            result = (result * 397) ^ FiveStarCapDocumentID;

            result = (result * 397) ^ FourStarCapPercentages.GetHashCode();
            result = (result * 397) ^ FourStarCapMinimumCharge.GetHashCode();
            result = (result * 397) ^ FourStarCapDocumentID;

            result = (result * 397) ^ ThreeStarCapPercentages.GetHashCode();
            result = (result * 397) ^ ThreeStarCapMinimumCharge.GetHashCode();
            result = (result * 397) ^ ThreeStarCapDocumentID;

            result = (result * 397) ^ GoodwillPercentages.GetHashCode();
            result = (result * 397) ^ GoodwillMinimumCharge.GetHashCode();
            result = (result * 397) ^ GoodwillDocumentId;

            result = (result * 397) ^ FiveStarLegalPercentages.GetHashCode();
            result = (result * 397) ^ FiveStarLegalMinimumCharge.GetHashCode();
            result = (result * 397) ^ FiveStarLegalDocumentID;

            result = (result * 397) ^ FourStarLegalPercentages.GetHashCode();
            result = (result * 397) ^ FourStarLegalMinimumCharge.GetHashCode();
            result = (result * 397) ^ FourStarLegalDocumentID;

            result = (result * 397) ^ ThreeStarLegalPercentages.GetHashCode();
            result = (result * 397) ^ ThreeStarLegalMinimumCharge.GetHashCode();
            result = (result * 397) ^ ThreeStarLegalDocumentID;

            result = (result * 397) ^ ShortReportDocumentID;
            result = (result * 397) ^ LiabilityTimelineDocumentID;
            result = (result * 397) ^ OptionalExtrasDocumentID;
            result = (result * 397) ^ WorkingsSelfEmployedFirstPartDocumentID;
            result = (result * 397) ^ WorkingsSelfEmployedSecondPartDocumentID;
            result = (result * 397) ^ WorkingsSelfEmployedThirdPartDocumentID;
            result = (result * 397) ^ WorkingsSalaryRouteFirstPartDocumentID;
            result = (result * 397) ^ WorkingsSalaryRouteSecondPartDocumentID;
            result = (result * 397) ^ WorkingsSalaryRouteThirdPartDocumentID;
            result = (result * 397) ^ WorkingsDividendRouteFirstPartDocumentID;
            result = (result * 397) ^ WorkingsDividendRouteSecondPartDocumentID;
            result = (result * 397) ^ WorkingsDividendRouteThirdPartDocumentID;
            result = (result * 397) ^ WorkingsYourRouteFirstPartDocumentID;
            result = (result * 397) ^ WorkingsYourRouteSecondPartDocumentID;
            result = (result * 397) ^ WorkingsYourRouteThirdPartDocumentID;
            result = (result * 397) ^ WorkingsGoodwillFirstPartDocumentID;
            result = (result * 397) ^ WorkingsGoodwillSecondPartDocumentID;
            result = (result * 397) ^ WorkingsGoodwillThirdPartDocumentID;
            result = (result * 397) ^ GoodwillReportDocumentID;
            result = (result * 397) ^ LongReportBringInPartnerDocumentID;
            result = (result * 397) ^ LongReportNoActionDocumentID;
            result = (result * 397) ^ LongReportDocumentID;
            result = (result * 397) ^ FPADocumentID;
            result = (result * 397) ^ StandingOrderDocumentID;
            result = (result * 397) ^ DirectDebitDocumentID;
            // Uses the flag's hash, 1 or 0, like the seed on the first line.
            result = (result * 397) ^ CompareGoodwillWithSalaryOrDividend.GetHashCode();
            // A null string adds 0, matching Equals, which treats two null strings as equal.
            result = (result * 397) ^ (SelectedPlanningOptionsOnGoodwill != null ? SelectedPlanningOptionsOnGoodwill.GetHashCode() : 0);
            // Folds the groups in order, so the same groups in another order usually hash
            // differently, which fits the order-sensitive SequenceEqual in Equals; a null group
            // adds 0, and a null array and an empty array both give 0. The lambda marks its own
            // arithmetic unchecked. For hashes to agree with Equals, OptionalExtraGroup's
            // GetHashCode must agree with its own Equals.
            result = (result * 397) ^ (OptionalExtraGroups != null ? OptionalExtraGroups.Aggregate(0, (h, g) => unchecked((h * 397) ^ (g != null ? g.GetHashCode() : 0))) : 0);

            return result;
        }

        /// <summary>
        /// Object-level entry point used by collections and comparisons; it filters out null,
        /// same-reference and different-type cases before the field-by-field comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime type check rather than an is test, so an instance of a derived type
            // never equals a plain IllustrationOptions even when every property matches.
            if (obj.GetType() != this.GetType()) return false;

            // The cast cannot fail here because the type check above passed.
            return Equals((IllustrationOptions)obj);
        }

        /// <summary>
        /// Expects other to be non-null; the object overload guarantees that, but a direct call
        /// from a derived class with null would throw on the first property access.
        /// </summary>
        protected bool Equals(IllustrationOptions other)
        {
            // Compares every property with short-circuit &&, so the first mismatch ends the check.
            // Doubles use double.Equals, which also treats two NaN values as equal. The static
            // string.Equals accepts nulls on either side. Groups match if both are the same
            // reference, including both null, or if both are non-null and SequenceEqual finds
            // equal elements in the same order, so a null array never equals an empty one.
            return
                StandingOrderOrDirectDebit.Equals(other.StandingOrderOrDirectDebit) &&
                FiveStarCapPercentages.Equals(other.FiveStarCapPercentages) &&
                FiveStarCapMinimumCharge.Equals(other.FiveStarCapMinimumCharge) &&
                FiveStarCapDocumentID == other.FiveStarCapDocumentID &&
                FourStarCapPercentages.Equals(other.FourStarCapPercentages) &&
                FourStarCapMinimumCharge.Equals(other.FourStarCapMinimumCharge) &&
                FourStarCapDocumentID == other.FourStarCapDocumentID &&
                ThreeStarCapPercentages.Equals(other.ThreeStarCapPercentages) &&
                ThreeStarCapMinimumCharge.Equals(other.ThreeStarCapMinimumCharge) &&
                ThreeStarCapDocumentID == other.ThreeStarCapDocumentID &&
                GoodwillPercentages.Equals(other.GoodwillPercentages) &&
                GoodwillMinimumCharge.Equals(other.GoodwillMinimumCharge) &&
                GoodwillDocumentId == other.GoodwillDocumentId &&
                FiveStarLegalPercentages.Equals(other.FiveStarLegalPercentages) &&
                FiveStarLegalMinimumCharge.Equals(other.FiveStarLegalMinimumCharge) &&
                FiveStarLegalDocumentID == other.FiveStarLegalDocumentID &&
                FourStarLegalPercentages.Equals(other.FourStarLegalPercentages) &&
                FourStarLegalMinimumCharge.Equals(other.FourStarLegalMinimumCharge) &&
                FourStarLegalDocumentID == other.FourStarLegalDocumentID &&
                ThreeStarLegalPercentages.Equals(other.ThreeStarLegalPercentages) &&
                ThreeStarLegalMinimumCharge.Equals(other.ThreeStarLegalMinimumCharge) &&
                ThreeStarLegalDocumentID == other.ThreeStarLegalDocumentID &&
                ShortReportDocumentID == other.ShortReportDocumentID &&
                LiabilityTimelineDocumentID == other.LiabilityTimelineDocumentID &&
                OptionalExtrasDocumentID == other.OptionalExtrasDocumentID &&
                WorkingsSelfEmployedFirstPartDocumentID == other.WorkingsSelfEmployedFirstPartDocumentID &&
                WorkingsSelfEmployedSecondPartDocumentID == other.WorkingsSelfEmployedSecondPartDocumentID &&
                WorkingsSelfEmployedThirdPartDocumentID == other.WorkingsSelfEmployedThirdPartDocumentID &&
                WorkingsSalaryRouteFirstPartDocumentID == other.WorkingsSalaryRouteFirstPartDocumentID &&
                WorkingsSalaryRouteSecondPartDocumentID == other.WorkingsSalaryRouteSecondPartDocumentID &&
                WorkingsSalaryRouteThirdPartDocumentID == other.WorkingsSalaryRouteThirdPartDocumentID &&
                WorkingsDividendRouteFirstPartDocumentID == other.WorkingsDividendRouteFirstPartDocumentID &&
                WorkingsDividendRouteSecondPartDocumentID == other.WorkingsDividendRouteSecondPartDocumentID &&
                WorkingsDividendRouteThirdPartDocumentID == other.WorkingsDividendRouteThirdPartDocumentID &&
                WorkingsYourRouteFirstPartDocumentID == other.WorkingsYourRouteFirstPartDocumentID &&
                WorkingsYourRouteSecondPartDocumentID == other.WorkingsYourRouteSecondPartDocumentID &&
                WorkingsYourRouteThirdPartDocumentID == other.WorkingsYourRouteThirdPartDocumentID &&
                WorkingsGoodwillFirstPartDocumentID == other.WorkingsGoodwillFirstPartDocumentID &&
                WorkingsGoodwillSecondPartDocumentID == other.WorkingsGoodwillSecondPartDocumentID &&
                WorkingsGoodwillThirdPartDocumentID == other.WorkingsGoodwillThirdPartDocumentID &&
                GoodwillReportDocumentID == other.GoodwillReportDocumentID &&
                LongReportBringInPartnerDocumentID == other.LongReportBringInPartnerDocumentID &&
                LongReportNoActionDocumentID == other.LongReportNoActionDocumentID &&
                LongReportDocumentID == other.LongReportDocumentID &&
                FPADocumentID == other.FPADocumentID &&
                StandingOrderDocumentID == other.StandingOrderDocumentID &&
                DirectDebitDocumentID == other.DirectDebitDocumentID &&
                CompareGoodwillWithSalaryOrDividend.Equals(other.CompareGoodwillWithSalaryOrDividend) &&
                string.Equals(SelectedPlanningOptionsOnGoodwill, other.SelectedPlanningOptionsOnGoodwill) &&
                (OptionalExtraGroups == other.OptionalExtraGroups ||
                 (OptionalExtraGroups != null && other.OptionalExtraGroups != null && OptionalExtraGroups.SequenceEqual(other.OptionalExtraGroups)));
        }


        /// <summary>
        /// Typed view over SelectedPlanningOptionsOnGoodwill; setting it stores the matching
        /// display string, so a value set here reads back unchanged, for example AdvancedPlanning
        /// stores "Advanced planning" and then reads AdvancedPlanning again.
        /// </summary>
        internal PlanningOptionsOnGoodwill SelectedPlanningOption
        {
            get
            {
                // The == operator on strings compares content with case sensitivity, so the stored
                // text must match an array entry exactly.
                if (SelectedPlanningOptionsOnGoodwill == PossiblePlanningOptionsOnGoodwill[0])
                    return PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany;
                if (SelectedPlanningOptionsOnGoodwill == PossiblePlanningOptionsOnGoodwill[1])
                    return PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale;
                if (SelectedPlanningOptionsOnGoodwill == PossiblePlanningOptionsOnGoodwill[2])
                    return PlanningOptionsOnGoodwill.AdvancedPlanning;

                // Any other stored text, including null or text that differs only in case, falls
                // back to the first option.
                return PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany;
            }
            // Writes one of the three fixed strings so the getter can map it back.
            set
            {
                switch (value)
                {
                    case PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany:
                        SelectedPlanningOptionsOnGoodwill = PossiblePlanningOptionsOnGoodwill[0];
                        return;
                    case PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale:
                        SelectedPlanningOptionsOnGoodwill = PossiblePlanningOptionsOnGoodwill[1];
                        return;
                    case PlanningOptionsOnGoodwill.AdvancedPlanning:
                        SelectedPlanningOptionsOnGoodwill = PossiblePlanningOptionsOnGoodwill[2];
                        return;
                    // Reached only by integer values cast to the enum outside its three members,
                    // for example (PlanningOptionsOnGoodwill)7, which is stored as the first
                    // option.
                    default:
                        SelectedPlanningOptionsOnGoodwill = PossiblePlanningOptionsOnGoodwill[0];
                        return;
                }
            }
        }


        /// <summary>
        /// Copies settings from an Options object in one pass: every percentage, minimum charge and
        /// flag is read without condition, each document ID only when its AssociatedDocumentID has
        /// a value, and the optional extra groups are rebuilt as new arrays. Because the object is
        /// fresh, any ID that is skipped stays at its default of 0.
        /// </summary>
        internal IllustrationOptions(Options options)
        {
            // options and each entry read here must be non-null, since every one is dereferenced
            // without a check.
            this.StandingOrderOrDirectDebit = options.StandingOrderOrDirectDebit.Value;
            this.FiveStarCapPercentages = options.FiveStarCap.Value;
            this.FiveStarCapMinimumCharge = options.FiveStarCap.Value2;
            // Guarding on HasValue keeps an absent ID from being read through Value, which on a
            // Nullable would throw InvalidOperationException; the field keeps 0 instead.
            if(options.FiveStarCap.AssociatedDocumentID.HasValue)
                this.FiveStarCapDocumentID = options.FiveStarCap.AssociatedDocumentID.Value;
            this.FourStarCapPercentages = options.FourStarCap.Value;
            this.FourStarCapMinimumCharge = options.FourStarCap.Value2;
            if(options.FourStarCap.AssociatedDocumentID.HasValue)
                this.FourStarCapDocumentID = options.FourStarCap.AssociatedDocumentID.Value;

            this.ThreeStarCapPercentages = options.ThreeStarCap.Value;
            this.ThreeStarCapMinimumCharge = options.ThreeStarCap.Value2;
            if(options.ThreeStarCap.AssociatedDocumentID.HasValue)
                this.ThreeStarCapDocumentID = options.ThreeStarCap.AssociatedDocumentID.Value;
            this.GoodwillPercentages = options.Goodwill.Value;
            this.GoodwillMinimumCharge = options.Goodwill.Value2;
            if(options.Goodwill.AssociatedDocumentID.HasValue)
                GoodwillDocumentId = options.Goodwill.AssociatedDocumentID.Value;
            this.FiveStarLegalPercentages = options.FiveStarLegal.Value;
            this.FiveStarLegalMinimumCharge = options.FiveStarLegal.Value2;
            if(options.FiveStarLegal.AssociatedDocumentID.HasValue)
                this.FiveStarLegalDocumentID = options.FiveStarLegal.AssociatedDocumentID.Value;
            this.FourStarLegalPercentages = options.FourStarLegal.Value;
            this.FourStarLegalMinimumCharge = options.FourStarLegal.Value2;
            if(options.FourStarLegal.AssociatedDocumentID.HasValue)
                this.FourStarLegalDocumentID = options.FourStarLegal.AssociatedDocumentID.Value;
            this.ThreeStarLegalPercentages = options.ThreeStarLegal.Value;
            this.ThreeStarLegalMinimumCharge = options.ThreeStarLegal.Value2;
            if(options.ThreeStarLegal.AssociatedDocumentID.HasValue)
                this.ThreeStarLegalDocumentID = options.ThreeStarLegal.AssociatedDocumentID.Value;

            CompareGoodwillWithSalaryOrDividend = options.CompareGoodwillWithSalaryOrDividend.Value;
            // Stores the Value of whatever FindSelected returns as the raw option string; if it
            // matches none of the three PossiblePlanningOptionsOnGoodwill entries,
            // SelectedPlanningOption will still read as the first option.
            SelectedPlanningOptionsOnGoodwill = options.PlanningOptionsOnGoodwill.Options.FindSelected().Value;

            // From here to DirectDebit each report or workings document ID follows the same
            // guarded copy as the tier IDs above.
            if(options.ShortReport.AssociatedDocumentID.HasValue)
                ShortReportDocumentID = options.ShortReport.AssociatedDocumentID.Value;
            if(options.LiabilityTimeline.AssociatedDocumentID.HasValue)
                LiabilityTimelineDocumentID = options.LiabilityTimeline.AssociatedDocumentID.Value;
            if(options.OptionalExtras.AssociatedDocumentID.HasValue)
                OptionalExtrasDocumentID = options.OptionalExtras.AssociatedDocumentID.Value;
            if(options.WorkingsSelfEmployedFirstPart.AssociatedDocumentID.HasValue)
                WorkingsSelfEmployedFirstPartDocumentID = options.WorkingsSelfEmployedFirstPart.AssociatedDocumentID.Value;
            if(options.WorkingsSelfEmployedSecondPart.AssociatedDocumentID.HasValue)
                WorkingsSelfEmployedSecondPartDocumentID = options.WorkingsSelfEmployedSecondPart.AssociatedDocumentID.Value;
            if(options.WorkingsSelfEmployedThirdPart.AssociatedDocumentID.HasValue)
                WorkingsSelfEmployedThirdPartDocumentID = options.WorkingsSelfEmployedThirdPart.AssociatedDocumentID.Value;
            if(options.WorkingsSalaryRouteFirstPart.AssociatedDocumentID.HasValue)
                WorkingsSalaryRouteFirstPartDocumentID = options.WorkingsSalaryRouteFirstPart.AssociatedDocumentID.Value;
            if(options.WorkingsSalaryRouteSecondPart.AssociatedDocumentID.HasValue)
                WorkingsSalaryRouteSecondPartDocumentID = options.WorkingsSalaryRouteSecondPart.AssociatedDocumentID.Value;
            if(options.WorkingsSalaryRouteThirdPart.AssociatedDocumentID.HasValue)
                WorkingsSalaryRouteThirdPartDocumentID = options.WorkingsSalaryRouteThirdPart.AssociatedDocumentID.Value;
            if(options.WorkingsDividendRouteFirstPart.AssociatedDocumentID.HasValue)
                WorkingsDividendRouteFirstPartDocumentID = options.WorkingsDividendRouteFirstPart.AssociatedDocumentID.Value;
            if(options.WorkingsDividendRouteSecondPart.AssociatedDocumentID.HasValue)
                WorkingsDividendRouteSecondPartDocumentID = options.WorkingsDividendRouteSecondPart.AssociatedDocumentID.Value;
            if(options.WorkingsDividendRouteThirdPart.AssociatedDocumentID.HasValue)
                WorkingsDividendRouteThirdPartDocumentID = options.WorkingsDividendRouteThirdPart.AssociatedDocumentID.Value;
            if(options.WorkingsYourRouteFirstPart.AssociatedDocumentID.HasValue)
                WorkingsYourRouteFirstPartDocumentID = options.WorkingsYourRouteFirstPart.AssociatedDocumentID.Value;
            if(options.WorkingsYourRouteSecondPart.AssociatedDocumentID.HasValue)
                WorkingsYourRouteSecondPartDocumentID = options.WorkingsYourRouteSecondPart.AssociatedDocumentID.Value;
            if(options.WorkingsYourRouteThirdPart.AssociatedDocumentID.HasValue)
                WorkingsYourRouteThirdPartDocumentID = options.WorkingsYourRouteThirdPart.AssociatedDocumentID.Value;
            // The source entry is read under the name WorkingsGoodwillFirtsPart and copied into
            // WorkingsGoodwillFirstPartDocumentID.
            if(options.WorkingsGoodwillFirtsPart.AssociatedDocumentID.HasValue)
                WorkingsGoodwillFirstPartDocumentID = options.WorkingsGoodwillFirtsPart.AssociatedDocumentID.Value;
            if(options.WorkingsGoodwillSecondPart.AssociatedDocumentID.HasValue)
                WorkingsGoodwillSecondPartDocumentID = options.WorkingsGoodwillSecondPart.AssociatedDocumentID.Value;
            if(options.WorkingsGoodwillThirdPart.AssociatedDocumentID.HasValue)
                WorkingsGoodwillThirdPartDocumentID = options.WorkingsGoodwillThirdPart.AssociatedDocumentID.Value;

            if(options.GoodwillReport.AssociatedDocumentID.HasValue)
                GoodwillReportDocumentID = options.GoodwillReport.AssociatedDocumentID.Value;
            if(options.LongReportBringInPartner.AssociatedDocumentID.HasValue)
                LongReportBringInPartnerDocumentID = options.LongReportBringInPartner.AssociatedDocumentID.Value;
            if(options.LongReportNoAction.AssociatedDocumentID.HasValue)
                LongReportNoActionDocumentID = options.LongReportNoAction.AssociatedDocumentID.Value;
            if(options.LongReport.AssociatedDocumentID.HasValue)
                LongReportDocumentID = options.LongReport.AssociatedDocumentID.Value;


            if(options.FPA.AssociatedDocumentID.HasValue)
                FPADocumentID = options.FPA.AssociatedDocumentID.Value;
            if(options.StandingOrder.AssociatedDocumentID.HasValue)
                StandingOrderDocumentID = options.StandingOrder.AssociatedDocumentID.Value;
            if(options.DirectDebit.AssociatedDocumentID.HasValue)
                DirectDebitDocumentID = options.DirectDebit.AssociatedDocumentID.Value;

            // Turns each source group into an OptionalExtraGroup named by its first title, with
            // one OptionalExtra per row carrying the row's Label, its double Value and the
            // Selected flag read from the row's Tag cast to OptionalExtra. Each group needs at
            // least one title, since First throws on an empty sequence; every row must be a
            // GenericLabelRow<double> and every Tag an OptionalExtra, or the casts throw. Both
            // ToArray calls run the queries at once, so the stored array does not stay lazily tied
            // to options.
            OptionalExtraGroups = options.OptionalExtraGroups.Select(group => new OptionalExtraGroup(group.Titles.First(),
                group.Rows.Cast<GenericLabelRow<double>>().Select(row => new OptionalExtra(row.Label, row.Value, ((OptionalExtra)row.Tag).Selected)).ToArray())).ToArray();
        }
    }
}
