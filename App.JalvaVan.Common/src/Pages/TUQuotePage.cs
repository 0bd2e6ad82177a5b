/*
 * Holds the state of one quote page on top of QuotePage. Simple values are kept as keyed Bool,
 * String, Date, Int and Double fields, while the quote options, feature codes and the three kinds
 * of other projects are stored as objects under short prefixes. Scalar properties cache their
 * value in a nullable field after the first read and write straight through SetField when set.
 * Object-valued state is loaded lazily and written back only in BeforeSerialise, and only when its
 * dirty flag is set. AfterDeserialise merges the stored special projects, mortgage references and
 * taxes into one list ordered by Order, and BeforeSerialise renumbers and splits that list again,
 * so the combined order survives a round trip. The remaining members read the quote options to
 * derive completeness checks, prices, monthly and upfront totals, a summary of started sections
 * and grouping labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AF.Common;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;
using Lib.Common;
using Lib.Common.Pages;

namespace App.JalvaVan.Common.Pages
{
    /// <summary>
    /// Overrides the two serialisation hooks of QuotePage. ClientId, TradingEntity, PageVersion and
    /// LocalDateTime are used here but not declared in this class.
    /// </summary>
    internal class TUQuotePage : QuotePage
    {
        /// <summary>
        /// Prefixes under which GetObject and SetObject keep the object-valued state. The special
        /// project, mortgage reference and tax prefixes each hold one array of just that project
        /// type.
        /// </summary>
        private const string _quoteOptionsFieldKeyPrefix = "qo";
        private const string _quoteFeatureCodesFieldKeyPrefix = "fc";
        private const string _specialProjectsFieldKeyPrefix = "sp";
        private const string _mortgageReferencesFieldKeyPrefix = "mr";
        private const string _yourTaxesFieldKeyPrefix = "yt";

        /// <summary>
        /// Keys of the single-valued fields read with GetField and written with SetField. Each key
        /// is used by exactly one property below.
        /// </summary>
        private const string _yourBusinessStartedFieldKey = "yourbusinessstarted";
        private const string _yourBusinessDescriptionFieldKey = "yourbusinessdescription";
        private const string _yourBusinessBusinessTypeIdFieldKey = "yourbusinessbusinesstypeid";
        private const string _yourBusinessYearEndFieldKey = "yourbusinessyearend";
        private const string _yourBusinessAuditRiskTypeIdFieldKey = "yourbusinessauditrisktypeid";
        private const string _yourBusinessAccountingDescriptionIdFieldKey = "yourbusinessaccountingdescriptionid";
        private const string _yourBusinessTurnoverRangeIdFieldKey = "yourbusinessturnoverrangeid";
        private const string _yourBusinessServiceLevelIdFieldKey = "yourbusinessservicelevelid";
        private const string _yourBusinessOfficeUseStateFieldKey = "yourbusinessofficeusestate";
        private const string _yourBusinessOfficeUseRunningSumFieldKey = "yourbusinessofficeuserunningsum";
        private const string _yourBusinessOfficeUseValueFieldKey = "yourbusinessofficeusevalue";
        private const string _yourBusinessOfficeUseDiscountShownProposalFieldKey = "yourbusinessofficeusediscountshownproposal";
        private const string _yourBusinessTotalFieldKey = "yourbusinesstotal";
        private const string _yourBusinessEnabledFieldKey = "yourbusinessenabled";

        private const string _proposalCompletedDateFieldKey = "proposalcompleteddate";

        private const string _quoteAcceptedDateFieldKey = "quoteaccepteddate";

        /// <summary>
        /// Joined with the prefix below to form page paths. GetPagePaths enumerates under this
        /// pair, and NewPagePath appends a fresh Guid to it.
        /// </summary>
        private const string _tuQuotePagesPath = "@/@/@/@/";
        private const string _tuQuotePagesPrefix = "tuquote";

        /// <summary>
        /// Read caches for the scalar properties. Null means the field has not been read yet in
        /// this instance. Each setter fills the cache and writes the field in the same call, so the
        /// two stay in step.
        /// </summary>
        private bool? _yourBusinessStarted;
        private string _yourBusinessDescription;
        private DateTime? _yourBusinessYearEnd;
        private string _yourBusinessBusinessTypeId;
        private string _yourBusinessAccountingDescriptionId;
        private string _yourBusinessServiceLevelId;
        private string _yourBusinessAuditRiskTypeId;
        private string _yourBusinessTurnoverRangeId;
        private int? _yourBusinessOfficeUseState;
        private bool? _yourBusinessOfficeUseRunningSum;
        private double? _yourBusinessOfficeUse;
        private bool? _yourBusinessOfficeUseDiscountShownProposal;
        private double? _yourBusinessTotal;
        private bool? _yourBusinessEnabled;

        private DateTime? _proposalCompletedDate;

        private DateTime? _quoteAcceptedDate;

        /// <summary>
        /// Loaded on the first read of QuoteOptions. The dirty flag defers writing it until
        /// BeforeSerialise.
        /// </summary>
        private QuoteOptions _quoteOptions;
        private bool _quoteOptionsDirty;

        /// <summary>
        /// Combined list of special projects, mortgage references and taxes. It is built by
        /// AfterDeserialise or SetOtherProjects, and it is written only when the flag is set.
        /// </summary>
        private OtherProject[] _otherProjects;
        private bool _otherProjectsDirty;

        private int[] _quoteFeatureCodes;
        private bool _quoteFeatureCodesDirty;

        /// <summary>
        /// Minimum number of characters GetReducedDescription keeps before it looks for whitespace
        /// to cut at.
        /// </summary>
        private const int _descriptionTextLimit = 10;

        public QuoteOptions QuoteOptions
        {
            // Passing the backing field by ref lets GetObject store what it loads, so later reads
            // skip the lookup while the cache is non-null.
            get { return _quoteOptions ?? GetObject(_quoteOptionsFieldKeyPrefix, ref _quoteOptions); }
            set
            {
                // Setting only marks the value dirty instead of writing it, so several changes
                // cost one SetObject call in BeforeSerialise.
                _quoteOptions = value;
                _quoteOptionsDirty = true;
            }
        }

        public int[] QuoteFeatureCodes
        {
            // Same lazy load as QuoteOptions. Many members below call this getter repeatedly, and
            // each call after the first returns the cached array.
            get { return _quoteFeatureCodes ?? GetObject(_quoteFeatureCodesFieldKeyPrefix, ref _quoteFeatureCodes); }
            set
            {
                _quoteFeatureCodes = value;
                _quoteFeatureCodesDirty = true;
            }
        }

        /// <summary>
        /// Never returns null. A missing list becomes an empty array, which is kept but not marked
        /// dirty, so reading alone never causes a write.
        /// </summary>
        public OtherProject[] GetOtherProjects()
        {
            if (_otherProjects == null)
                _otherProjects = new OtherProject[0];

            return _otherProjects;
        }

        /// <summary>
        /// Replaces the whole list. The array order becomes the persisted order, because
        /// BeforeSerialise numbers Order from the array index.
        /// </summary>
        public void SetOtherProjects(OtherProject[] otherProjects)
        {
            _otherProjects = otherProjects;
            _otherProjectsDirty = true;
        }

        /// <summary>
        /// The local ref variable is discarded, so every access reads the stored array again.
        /// GetSpecialProjects reads the in-memory list instead, so it sees edits not yet
        /// serialised.
        /// </summary>
        public SpecialProject[] SpecialProjects
        {
            get
            {
                SpecialProject[] value = null;
                return GetObject(_specialProjectsFieldKeyPrefix, ref value);
            }
        }

        /// <summary>
        /// Like SpecialProjects, this reads the stored mortgage reference array on every access and
        /// ignores unsaved edits.
        /// </summary>
        public MortgageReference[] MortgageReferences
        {
            get
            {
                MortgageReference[] value = null;
                return GetObject(_mortgageReferencesFieldKeyPrefix, ref value);
            }
        }

        /// <summary>
        /// Like SpecialProjects, this reads the stored tax array on every access and ignores
        /// unsaved edits.
        /// </summary>
        public YourTaxInternal[] YourTaxes
        {
            get
            {
                YourTaxInternal[] value = null;
                return GetObject(_yourTaxesFieldKeyPrefix, ref value);
            }
        }

        public bool YourBusinessStarted
        {
            get
            {
                // The assignment inside ?? stores the looked-up value, so the field is fetched
                // once. DefaultValue is given false as the fallback, and .Value unwraps the cached
                // nullable.
                return (_yourBusinessStarted ?? (_yourBusinessStarted = DefaultValue(GetField<BoolField>(_yourBusinessStartedFieldKey), f => f.Value, false))).Value;
            }
            set
            {
                _yourBusinessStarted = value;
                // Writing a new field object under the same key on every set keeps the stored page
                // in line with the cache at once. The object-valued state, by contrast, waits for
                // BeforeSerialise.
                var yourBusinessStartedField = new BoolField();
                yourBusinessStartedField.Key = _yourBusinessStartedFieldKey;
                yourBusinessStartedField.Value = value;
                SetField(yourBusinessStartedField);
            }
        }

        public string YourBusinessDescription
        {
            get
            {
                // Uses an empty string as the fallback. If the lookup still yields null, the cache
                // stays null and the next read looks the field up again.
                return _yourBusinessDescription ?? (_yourBusinessDescription = DefaultValue(GetField<StringField>(_yourBusinessDescriptionFieldKey), f => f.Value, string.Empty));
            }
            set
            {
                _yourBusinessDescription = value;
                var yourBusinessDescriptionField = new StringField();
                yourBusinessDescriptionField.Key = _yourBusinessDescriptionFieldKey;
                yourBusinessDescriptionField.Value = value;
                SetField(yourBusinessDescriptionField);
            }
        }

        public DateTime YourBusinessYearEnd
        {
            get
            {
                // DateTime.MinValue is the fallback. SectionsCompleted treats it as having no year
                // end and leaves the date out.
                return (_yourBusinessYearEnd ?? (_yourBusinessYearEnd = DefaultValue(GetField<DateField>(_yourBusinessYearEndFieldKey), f => f.Value, DateTime.MinValue))).Value;
            }
            set
            {
                _yourBusinessYearEnd = value;
                var yourBusinessDateField = new DateField();
                yourBusinessDateField.Key = _yourBusinessYearEndFieldKey;
                yourBusinessDateField.Value = value;
                SetField(yourBusinessDateField);
            }
        }

        public string YourBusinessBusinessTypeId
        {
            get
            {
                return _yourBusinessBusinessTypeId ?? (_yourBusinessBusinessTypeId = DefaultValue(GetField<StringField>(_yourBusinessBusinessTypeIdFieldKey), f => f.Value, string.Empty));
            }
            set
            {
                _yourBusinessBusinessTypeId = value;
                var yourBusinessBusinessTypeIdField = new StringField();
                yourBusinessBusinessTypeIdField.Key = _yourBusinessBusinessTypeIdFieldKey;
                yourBusinessBusinessTypeIdField.Value = value;
                SetField(yourBusinessBusinessTypeIdField);
            }
        }

        public string YourBusinessAuditRiskTypeId
        {
            get
            {
                return _yourBusinessAuditRiskTypeId ?? (_yourBusinessAuditRiskTypeId = DefaultValue(GetField<StringField>(_yourBusinessAuditRiskTypeIdFieldKey), f => f.Value, string.Empty));
            }
            set
            {
                _yourBusinessAuditRiskTypeId = value;
                var yourBusinessAuditRiskTypeIdField = new StringField();
                yourBusinessAuditRiskTypeIdField.Key = _yourBusinessAuditRiskTypeIdFieldKey;
                yourBusinessAuditRiskTypeIdField.Value = value;
                SetField(yourBusinessAuditRiskTypeIdField);
            }
        }

        public string YourBusinessAccountingDescriptionId
        {
            get
            {
                return _yourBusinessAccountingDescriptionId ?? (_yourBusinessAccountingDescriptionId = DefaultValue(GetField<StringField>(_yourBusinessAccountingDescriptionIdFieldKey), f => f.Value, string.Empty));
            }
            set
            {
                _yourBusinessAccountingDescriptionId = value;
                var yourBusinessAccountingDescriptionIdField = new StringField();
                yourBusinessAccountingDescriptionIdField.Key = _yourBusinessAccountingDescriptionIdFieldKey;
                yourBusinessAccountingDescriptionIdField.Value = value;
                SetField(yourBusinessAccountingDescriptionIdField);
            }
        }

        public string YourBusinessTurnoverRangeId
        {
            get
            {
                return _yourBusinessTurnoverRangeId ?? (_yourBusinessTurnoverRangeId = DefaultValue(GetField<StringField>(_yourBusinessTurnoverRangeIdFieldKey), f => f.Value, string.Empty));
            }
            set
            {
                _yourBusinessTurnoverRangeId = value;
                var yourBusinessTurnoverRangeIdField = new StringField();
                yourBusinessTurnoverRangeIdField.Key = _yourBusinessTurnoverRangeIdFieldKey;
                yourBusinessTurnoverRangeIdField.Value = value;
                SetField(yourBusinessTurnoverRangeIdField);
            }
        }

        public string YourBusinessServiceLevelId
        {
            get
            {
                return _yourBusinessServiceLevelId ?? (_yourBusinessServiceLevelId = DefaultValue(GetField<StringField>(_yourBusinessServiceLevelIdFieldKey), f => f.Value, string.Empty));
            }
            set
            {
                _yourBusinessServiceLevelId = value;
                var yourBusinessServiceLevelIdField = new StringField();
                yourBusinessServiceLevelIdField.Key = _yourBusinessServiceLevelIdFieldKey;
                yourBusinessServiceLevelIdField.Value = value;
                SetField(yourBusinessServiceLevelIdField);
            }
        }

        public int YourBusinessOfficeUseState
        {
            get
            {
                // The fallback is 0 when no field is stored under this key.
                return (_yourBusinessOfficeUseState ?? (_yourBusinessOfficeUseState = DefaultValue(GetField<IntField>(_yourBusinessOfficeUseStateFieldKey), f => f.Value, 0))).Value;
            }
            set
            {
                _yourBusinessOfficeUseState = value;
                var yourOfficeUseStateField = new IntField();
                yourOfficeUseStateField.Key = _yourBusinessOfficeUseStateFieldKey;
                yourOfficeUseStateField.Value = value;
                SetField(yourOfficeUseStateField);
            }
        }

        public bool YourBusinessOfficeUseRunningSum
        {
            get
            {
                return (_yourBusinessOfficeUseRunningSum ?? (_yourBusinessOfficeUseRunningSum = DefaultValue(GetField<BoolField>(_yourBusinessOfficeUseRunningSumFieldKey), f => f.Value, false))).Value;
            }
            set
            {
                _yourBusinessOfficeUseRunningSum = value;
                var yourOfficeUseRunningSumField = new BoolField();
                yourOfficeUseRunningSumField.Key = _yourBusinessOfficeUseRunningSumFieldKey;
                yourOfficeUseRunningSumField.Value = value;
                SetField(yourOfficeUseRunningSumField);
            }
        }

        public double YourBusinessOfficeUseValue
        {
            get
            {
                return (_yourBusinessOfficeUse ?? (_yourBusinessOfficeUse = DefaultValue(GetField<DoubleField>(_yourBusinessOfficeUseValueFieldKey), f => f.Value, 0.0D))).Value;
            }
            set
            {
                _yourBusinessOfficeUse = value;
                var yourOfficeUseField = new DoubleField();
                yourOfficeUseField.Key = _yourBusinessOfficeUseValueFieldKey;
                yourOfficeUseField.Value = value;
                SetField(yourOfficeUseField);
            }
        }

        public bool YourBusinessOfficeUseDiscountShownProposal
        {
            get
            {
                return (_yourBusinessOfficeUseDiscountShownProposal ?? (_yourBusinessOfficeUseDiscountShownProposal = DefaultValue(GetField<BoolField>(_yourBusinessOfficeUseDiscountShownProposalFieldKey), f => f.Value, false))).Value;
            }
            set
            {
                _yourBusinessOfficeUseDiscountShownProposal = value;
                var yourOfficeUseDiscountShownProposalField = new BoolField();
                yourOfficeUseDiscountShownProposalField.Key = _yourBusinessOfficeUseDiscountShownProposalFieldKey;
                yourOfficeUseDiscountShownProposalField.Value = value;
                SetField(yourOfficeUseDiscountShownProposalField);
            }
        }

        public double YourBusinessTotal
        {
            get
            {
                // Both investment totals include this value only when YourBusinessEnabled is true,
                // and QuoteOptions.MonthlyNotUpfrontPaymentMethod decides which of the two totals
                // takes it.
                return (_yourBusinessTotal ?? (_yourBusinessTotal = DefaultValue(GetField<DoubleField>(_yourBusinessTotalFieldKey), f => f.Value, 0.0D))).Value;
            }
            set
            {
                _yourBusinessTotal = value;
                var yourBusinessTotalField = new DoubleField();
                yourBusinessTotalField.Key = _yourBusinessTotalFieldKey;
                yourBusinessTotalField.Value = value;
                SetField(yourBusinessTotalField);
            }
        }

        public bool YourBusinessEnabled
        {
            get
            {
                return (_yourBusinessEnabled ?? (_yourBusinessEnabled = DefaultValue(GetField<BoolField>(_yourBusinessEnabledFieldKey), f => f.Value, false))).Value;
            }
            set
            {
                _yourBusinessEnabled = value;
                var yourBusinessEnabledField = new BoolField();
                yourBusinessEnabledField.Key = _yourBusinessEnabledFieldKey;
                yourBusinessEnabledField.Value = value;
                SetField(yourBusinessEnabledField);
            }
        }

        public DateTime? ProposalCompletedDate
        {
            get
            {
                // Although the type is nullable, an absent field yields DateTime.MinValue here.
                // That value is cached like any other.
                return _proposalCompletedDate ?? (_proposalCompletedDate = DefaultValue(GetField<DateField>(_proposalCompletedDateFieldKey), f => f.Value, DateTime.MinValue));
            }
            set
            {
                _proposalCompletedDate = value;
                var proposalCompletedDateField = new DateField();
                proposalCompletedDateField.Key = _proposalCompletedDateFieldKey;
                // Stores value.Value, so the setter needs a non-null value.
                proposalCompletedDateField.Value = value.Value;
                SetField(proposalCompletedDateField);
            }
        }

        public DateTime? QuoteAcceptedDate
        {
            get
            {
                // The fallback is DateTime.MinValue, which IsQuoteAccepted reads as not accepted.
                return _quoteAcceptedDate ?? (_quoteAcceptedDate = DefaultValue(GetField<DateField>(_quoteAcceptedDateFieldKey), f => f.Value, DateTime.MinValue));
            }
            set
            {
                _quoteAcceptedDate = value;
                var quoteAcceptedDateField = new DateField();
                quoteAcceptedDateField.Key = _quoteAcceptedDateFieldKey;
                quoteAcceptedDateField.Value = value.Value;
                SetField(quoteAcceptedDateField);
            }
        }

        public bool IsQuoteAccepted
        {
            // True only when a stored date other than DateTime.MinValue exists, so an unset field
            // reads as not accepted.
            get { return QuoteAcceptedDate != null && QuoteAcceptedDate.Value != DateTime.MinValue; }
        }

        /// <summary>
        /// Adds any relevant codes that are missing and reports whether it did. For stored {1,2},
        /// relevant {2,3} stores {1,2,3} and returns true. Relevant {1} changes nothing and returns
        /// false.
        /// </summary>
        public bool UpdateQuoteFeatures(int[] relevantFeatureCodes)
        {
            var dirtied = false;

            // are the new feature codes all present in the old ones, if not we need to update the collection of codes

            if (relevantFeatureCodes.Any(c => !QuoteFeatureCodes.Contains(c)))
            {
                // Union keeps the existing codes first and appends only the new ones. Assigning
                // through the setter marks the codes dirty so they are saved.
                QuoteFeatureCodes = QuoteFeatureCodes.Union(relevantFeatureCodes).Distinct().ToArray();
                dirtied = true;
            }

            return dirtied;
        }

        public bool QuoteUnRestricted(int[] relevantFeatureCodes)
        {
            // True when every stored code appears among the relevant ones, which includes the case
            // where none are stored. Extra relevant codes do not matter. For stored {1,2},
            // relevant {1,2,3} gives true and relevant {1} gives false.
            return QuoteFeatureCodes.All(c => relevantFeatureCodes.Contains(c));
        }

        /// <summary>
        /// Builds one summary line from the started sections, in the fixed order Your Business,
        /// special projects, mortgage references, taxes. Each later part is preceded by ", " only
        /// if something came before it, for example "Your Business (desc), Special Projects (A, B),
        /// Your Tax".
        /// </summary>
        public string SectionsCompleted
        {
            get
            {
                // your business

                var sectionsCompleted = YourBusinessStarted ? "Your Business" : string.Empty;
                if (!string.IsNullOrEmpty(sectionsCompleted))
                {
                    // Each part is wrapped in brackets here so that the combined case below can
                    // strip the inner ones.
                    var yearEnd = YourBusinessYearEnd == DateTime.MinValue ? string.Empty : "(" + YourBusinessYearEnd.ToString("d MMMM yyyy") + ")";
                    var description = string.IsNullOrEmpty(YourBusinessDescription) ? string.Empty : "(" + GetReducedDescription(YourBusinessDescription) + ")";
                    // With both parts present, the date loses its closing bracket and the
                    // description loses its opening one, so they share one pair: "Your Business
                    // (<year end> - <description>)". With only one part, that part keeps its own
                    // brackets.
                    if (!string.IsNullOrEmpty(yearEnd) && !string.IsNullOrEmpty(description))
                        sectionsCompleted += " " + yearEnd.Replace(")", "") + " - " + description.Substring(1);
                    else if (!string.IsNullOrEmpty(yearEnd))
                        sectionsCompleted += " " + yearEnd;
                    else if (!string.IsNullOrEmpty(description))
                        sectionsCompleted += " " + description;
                }

                // special projects

                var startedSpecialProjects = GetSpecialProjects().Where(s => s.Started).ToList();

                // The section is added only if at least one special project is started, and "s" is
                // added for more than one. Once any started project has a description, every
                // started project's reduced description is joined, including empty ones.
                sectionsCompleted +=
                    startedSpecialProjects.Any()
                        ? (string.IsNullOrEmpty(sectionsCompleted) ? string.Empty : ", ")
                            + "Special Project" + (startedSpecialProjects.Count > 1 ? "s" : string.Empty)
                            + (startedSpecialProjects.Any(s => !string.IsNullOrEmpty(s.Description))
                                ? " (" + string.Join(", ", startedSpecialProjects.Select(s => GetReducedDescription(s.Description))) + ")"
                                : string.Empty)
                        : string.Empty;

                // mortgage references

                var startedMortgageReferences = GetMortgageReferences().Where(s => s.Started).ToList();

                // Same rule as for special projects, applied to started mortgage references.
                sectionsCompleted +=
                    startedMortgageReferences.Any()
                        ? (string.IsNullOrEmpty(sectionsCompleted) ? string.Empty : ", ")
                            + "Mortgage Reference" + (startedMortgageReferences.Count > 1 ? "s" : string.Empty)
                            + (startedMortgageReferences.Any(m => !string.IsNullOrEmpty(m.Description))
                                ? " (" + string.Join(", ", startedMortgageReferences.Select(s => GetReducedDescription(s.Description))) + ")"
                                : string.Empty)
                        : string.Empty;

                // your taxes

                var yourTaxes = GetYourTaxes().Where(s => s.Started).ToList();

                // Same rule again for started taxes, except the plural is "Your Taxes".
                sectionsCompleted +=
                    yourTaxes.Any()
                        ? (string.IsNullOrEmpty(sectionsCompleted) ? string.Empty : ", ")
                            + "Your Tax" + (yourTaxes.Count > 1 ? "es" : string.Empty)
                            + (yourTaxes.Any(y => !string.IsNullOrEmpty(y.Description))
                                ? " (" + string.Join(", ", yourTaxes.Select(s => GetReducedDescription(s.Description))) + ")"
                                : string.Empty)
                        : string.Empty;

                // Reached when neither the business section nor any project is started.
                if (string.IsNullOrEmpty(sectionsCompleted))
                    sectionsCompleted = "Incomplete";

                return sectionsCompleted;
            }
        }

        /// <summary>
        /// Shortens text longer than ten characters at the first whitespace at or after index 10
        /// and appends "...". "Quarterly bookkeeping review" has its first such space at index 21,
        /// giving "Quarterly bookkeeping...". "Retail shop" has no whitespace from index 10
        /// onwards, so it is returned whole. A null description would throw on Length.
        /// </summary>
        private string GetReducedDescription(string description)
        {
            if (description.Length > _descriptionTextLimit)
            {
                // The search starts at the limit, so words that begin before index 10 are never
                // split.
                for (var i = _descriptionTextLimit; i < description.Length; i++)
                    if (char.IsWhiteSpace(description[i]))
                    {
                        description = description.Substring(0, i) + "...";
                        break;
                    }
            }

            return description;
        }

        /// <summary>
        /// Labels the quote by the year of LocalDateTime relative to the current year. The same
        /// year gives "THIS CALENDAR YEAR", the year before gives "LAST CALENDAR YEAR", and
        /// anything else, including future years, gives "OLDER".
        /// </summary>
        public string SelectionGroup
        {
            get
            {
                // Compares with the machine's current local year, so the label of an unchanged
                // quote shifts when the year turns.
                if (LocalDateTime.Year == DateTime.Now.Year)
                    return "THIS CALENDAR YEAR";
                if (LocalDateTime.Year == DateTime.Now.Year - 1)
                    return "LAST CALENDAR YEAR";
                return "OLDER";
            }
        }

        public string UIQuoteDate
        {
            // ToLocalTime converts according to the DateTime Kind: values of Unspecified kind are
            // treated as UTC, and values already of Local kind are returned unchanged.
            get { return LocalDateTime.ToLocalTime().ToString("d MMMM yyyy"); }
        }

        /// <summary>
        /// True when the business type, accounting description, turnover range and service level
        /// ids are all non-empty. The audit risk type may be empty only while
        /// YourBusinessIsAuditRiskRequired is false.
        /// </summary>
        public bool YourBusinessCheckFirstSectionComplete()
        {
            return
                !string.IsNullOrEmpty(YourBusinessBusinessTypeId) &&
                (!string.IsNullOrEmpty(YourBusinessAuditRiskTypeId) || !YourBusinessIsAuditRiskRequired()) &&
                !string.IsNullOrEmpty(YourBusinessAccountingDescriptionId) && !string.IsNullOrEmpty(YourBusinessTurnoverRangeId) &&
                !string.IsNullOrEmpty(YourBusinessServiceLevelId);
        }

        public bool YourBusinessIsAccountingSystemOverridden()
        {
            // True when any selected extra item, across every group and category, carries a
            // quality rating modifier accounting description id. Categories whose Items is null
            // are skipped instead of failing.
            return QuoteOptions.ExtraGroups.SelectMany(g => g.Categories).Where(c => c.Items != null).SelectMany(c => c.Items).Any(i => i.Selected && !string.IsNullOrEmpty(i.QualityRatingModifierAccountingDescriptionId));
        }

        public bool YourBusinessIsAuditRiskRequired()
        {
            var ybBusinessTypeId = YourBusinessBusinessTypeId;

            // Audit is required if the current trading entity needs it, or if the chosen business
            // type does. First throws InvalidOperationException when no trading entity or business
            // type matches.
            return YourBusinessGetTradingEntity().IsAuditRequired ||
                (!string.IsNullOrEmpty(ybBusinessTypeId) && QuoteOptions.BusinessTypes.First(b => b.Id == ybBusinessTypeId).IsAuditRequired);
        }

        public double YourBusinessExtraItemsTotal(string salaryId)
        {
            // Sums FinalPrice over every extra item; selection is not checked here. Items marked
            // LimitedCompanyOnly count only for a limited-company trading entity. The trading
            // entity and service level are looked up again for each item, so a missing service
            // level id throws.
            return QuoteOptions.ExtraGroups.SelectMany(g => g.Categories).Where(c => c.Items != null).SelectMany(c => c.Items)
                .Where(i => !i.LimitedCompanyOnly || YourBusinessGetTradingEntity().IsLimitedCompany).Sum(i => i.FinalPrice(YourBusinessServiceLevelId,
                    YourBusinessGetServiceLevel().BundledDiscountPercentage, salaryId));
        }

        public string[] YourBusinessGetSelectedExtraItemQualityRatingModifierAccountingDescriptionIds()
        {
            return QuoteOptions.ExtraGroups.SelectMany(g => g.Categories).Where(c => c.Items != null).SelectMany(c => c.Items).Where(i => i.Selected && !string.IsNullOrEmpty(i.QualityRatingModifierAccountingDescriptionId))
                .Select(i => i.QualityRatingModifierAccountingDescriptionId).ToArray();
        }

        public OptionsTradingEntity YourBusinessGetTradingEntity(bool zeroBase = false)
        {
            // With zeroBase the trading entity named "Additional Services" is used in place of the
            // page's TradingEntity. Either way First throws if no entity has that name.
            var ybTradingEntity = !zeroBase ? TradingEntity : "Additional Services";
            return QuoteOptions.TradingEntities.First(t => t.Name == ybTradingEntity);
        }

        public OptionsServiceLevel YourBusinessGetServiceLevel()
        {
            // Searches every service level collection. First throws when
            // YourBusinessServiceLevelId matches none, for example while it is still empty.
            return QuoteOptions.ServiceLevelCollections.SelectMany(c => c.ServiceLevels).First(l => l.Id == YourBusinessServiceLevelId);
        }

        public string YourBusinessGetAccountingSystemRelatedDocumentPath(IApplicationInterface aI)
        {
            string accountingSystemRelatedDocumentPath = null;

            // Returns null when no accounting description is chosen. Otherwise it takes the first
            // accounting system that lists that description and asks aI for the cached file of its
            // related document.
            if (!string.IsNullOrEmpty(YourBusinessAccountingDescriptionId))
                accountingSystemRelatedDocumentPath =
                    aI.GetCachedDocumentFile(
                        QuoteOptions.AccountingSystems.First(
                            s => s.AccountingDescriptions.Any(d => d.Id == YourBusinessAccountingDescriptionId)).RelatedDocumentId);

            return accountingSystemRelatedDocumentPath;
        }

        /// <summary>
        /// Divides the monthly share by InvestmentMonths and rounds to two decimals. For a total of
        /// 1200 over 12 months the result is 100.00. Because this is double division, zero months
        /// gives infinity or NaN instead of an exception.
        /// </summary>
        public double YourBusinessGetTotalMonthlyInvestment(bool specialProjectsOnly)
        {
            var total = YourBusinessEnabled && QuoteOptions.MonthlyNotUpfrontPaymentMethod ? YourBusinessTotal : 0.0;
            // Adds every selected project paid monthly. With specialProjectsOnly set, only special
            // projects are added, and only projects count toward that total, not the business
            // total above.
            total += GetOtherProjects().Where(o => (!specialProjectsOnly || (OtherProject.ProjectType)o.Type == OtherProject.ProjectType.SpecialProject) && o.MonthlyNotUpFront && o.Selected).Sum(o => o.Price(QuoteOptions));
            return Math.Round(total / QuoteOptions.InvestmentMonths, 2);
        }

        public double YourBusinessGetTotalMonthlyInvestmentWithSalesTax(bool salesTaxRegistered, double salesTaxPercentage)
        {
            var total = YourBusinessGetTotalMonthlyInvestment(false);
            // Scales by (100 + percentage) / 100 when registered, so 100.00 at 20 becomes 120.00.
            // The product is not rounded again.
            return !salesTaxRegistered ? total : total *= ((100 + salesTaxPercentage) / 100);
        }

        public double YourBusinessGetTotalUpfrontInvestment(bool specialProjectsOnly)
        {
            // The mirror of the monthly total: the business total counts only when the payment
            // method is upfront, and only selected projects not paid monthly are added. The sum is
            // rounded to two decimals without any division.
            double total = YourBusinessEnabled && !QuoteOptions.MonthlyNotUpfrontPaymentMethod ? YourBusinessTotal : 0.0;
            total += GetOtherProjects().Where(o => (!specialProjectsOnly || (OtherProject.ProjectType)o.Type == OtherProject.ProjectType.SpecialProject) && !o.MonthlyNotUpFront && o.Selected).Sum(o => o.Price(QuoteOptions));
            return Math.Round(total, 2);
        }

        public OptionsServiceLevel YourTaxGetServiceLevel(string serviceLevelId)
        {
            // Same lookup as YourBusinessGetServiceLevel but for a caller-supplied id. It throws
            // the same way when nothing matches.
            return QuoteOptions.ServiceLevelCollections.SelectMany(c => c.ServiceLevels).First(l => l.Id == serviceLevelId);
        }

        public List<SpecialProject> GetSpecialProjects()
        {
            // Filters the in-memory list by Type and returns a new list. Adding to or removing
            // from the result does not change the page; SetOtherProjects does. The cast throws if
            // an item with this Type is not a SpecialProject.
            return GetOtherProjects().Where(o => (OtherProject.ProjectType)o.Type == OtherProject.ProjectType.SpecialProject).Cast<SpecialProject>().ToList();
        }

        public List<MortgageReference> GetMortgageReferences()
        {
            // Same filtering and cast rule as GetSpecialProjects, for mortgage references.
            return GetOtherProjects().Where(o => (OtherProject.ProjectType)o.Type == OtherProject.ProjectType.MortgageReference).Cast<MortgageReference>().ToList();
        }

        public List<YourTaxInternal> GetYourTaxes()
        {
            // Same filtering and cast rule as GetSpecialProjects, for taxes.
            return GetOtherProjects().Where(o => (OtherProject.ProjectType)o.Type == OtherProject.ProjectType.YourTaxInternal).Cast<YourTaxInternal>().ToList();
        }

        public static string[] GetPagePaths(IApplicationInterface aI, IApplication application)
        {
            // Asks aI to enumerate pages of the application under the shared path and prefix.
            return aI.PageEnumerate(application, _tuQuotePagesPath + _tuQuotePagesPrefix);
        }

        public static string NewPagePath(IApplicationInterface aI, IApplication application)
        {
            // A new Guid makes each path distinct. Nothing is created here; the string is only
            // returned.
            return _tuQuotePagesPath + _tuQuotePagesPrefix + Guid.NewGuid();
        }

        /// <summary>
        /// Leaves every cache empty, so values come from stored fields on first read. This is the
        /// state used before AfterDeserialise runs.
        /// </summary>
        public TUQuotePage()
        {
        }

        public TUQuotePage(string clientId, DateTime yearEnd, string tradingEntity, QuoteOptions quoteOptions,
            int[] quoteFeatureCodes, int pageVersion)
            : base()
        {
            // Each assignment goes through a setter. The scalar values are written as fields at
            // once, while QuoteOptions and QuoteFeatureCodes are only marked dirty for the next
            // serialisation.
            ClientId = clientId;
            YourBusinessYearEnd = yearEnd;
            TradingEntity = tradingEntity;
            QuoteOptions = quoteOptions;
            QuoteFeatureCodes = quoteFeatureCodes;
            PageVersion = pageVersion;
        }

        /// <summary>
        /// Builds a copy from another page. Each project is rebuilt as a new object of its own
        /// type, and every scalar is copied through its setter so it is stored as a field on the
        /// copy.
        /// </summary>
        public TUQuotePage(TUQuotePage original)
            : base(original)
        {
            ClientId = original.ClientId;
            TradingEntity = original.TradingEntity;

            QuoteOptions = original.QuoteOptions;
            QuoteFeatureCodes = original.QuoteFeatureCodes;

            // Rebuilding by type keeps the copy's projects separate objects from the original's,
            // so later edits to one page's projects do not change the other's.
            var otherProjects = new List<OtherProject>();

            foreach (var otherProject in original.GetOtherProjects())
            {
                switch ((OtherProject.ProjectType)otherProject.Type)
                {
                    case OtherProject.ProjectType.SpecialProject:
                        var specialProject = (SpecialProject)otherProject;
                        otherProjects.Add(new SpecialProject(specialProject.Id, (OtherProject.ProjectType)specialProject.Type, specialProject.Description, specialProject.FixedPrice, specialProject.MonthlyNotUpFront, specialProject.Selected, specialProject.Started));
                        break;
                    case OtherProject.ProjectType.MortgageReference:
                        var mortgageReference = (MortgageReference)otherProject;
                        otherProjects.Add(new MortgageReference(mortgageReference.Id, mortgageReference.Description, (OtherProject.ProjectType)mortgageReference.Type, mortgageReference.AmountBorrowed, mortgageReference.ValueOfProperty, mortgageReference.FastTrack, mortgageReference.MonthlyNotUpFront, mortgageReference.Selected, mortgageReference.Started));
                        break;
                    case OtherProject.ProjectType.YourTaxInternal:
                        var yourTax = (YourTaxInternal)otherProject;
                        // Service levels and extra categories go through Application.DeepCopy, so
                        // per-tax selections on the copy do not touch the original's arrays.
                        otherProjects.Add(new YourTaxInternal(yourTax.Id, yourTax.Description, (OtherProject.ProjectType)yourTax.Type, (OptionsServiceLevel[])Application.DeepCopy(yourTax.ServiceLevels), (OptionsExtraCategory[])Application.DeepCopy(yourTax.ExtraCategories), yourTax.SelectedServiceLevelId, yourTax.MonthlyNotUpFront, yourTax.Selected, yourTax.Started));
                        break;
                    default:
                        // Any Type value outside the three known project kinds aborts the copy.
                        throw new InvalidOperationException();
                }
            }

            // Marks the copied list dirty, so it is written under the three project prefixes at
            // the next serialisation.
            SetOtherProjects(otherProjects.ToArray());

            // Reading each value from the original may load and cache it there. The setters then
            // write new fields on the copy.
            YourBusinessStarted = original.YourBusinessStarted;
            YourBusinessDescription = original.YourBusinessDescription;
            YourBusinessYearEnd = original.YourBusinessYearEnd;
            YourBusinessBusinessTypeId = original.YourBusinessBusinessTypeId;
            YourBusinessAuditRiskTypeId = original.YourBusinessAuditRiskTypeId;
            YourBusinessAccountingDescriptionId = original.YourBusinessAccountingDescriptionId;
            YourBusinessTurnoverRangeId = original.YourBusinessTurnoverRangeId;
            YourBusinessServiceLevelId = original.YourBusinessServiceLevelId;
            YourBusinessOfficeUseState = original.YourBusinessOfficeUseState;
            YourBusinessOfficeUseRunningSum = original.YourBusinessOfficeUseRunningSum;
            YourBusinessOfficeUseValue = original.YourBusinessOfficeUseValue;
            YourBusinessOfficeUseDiscountShownProposal = original.YourBusinessOfficeUseDiscountShownProposal;
            YourBusinessTotal = original.YourBusinessTotal;
            YourBusinessEnabled = original.YourBusinessEnabled;

            // When the original has no date, its getter yields DateTime.MinValue, so the setter
            // receives a non-null value and stores it as a field.
            ProposalCompletedDate = original.ProposalCompletedDate;
        }

        /// <summary>
        /// Rebuilds the combined project list from the three stored arrays, skipping any that are
        /// absent. Each property getter reads storage again, so every array is fetched twice here.
        /// </summary>
        protected override void AfterDeserialise()
        {
            var otherProjects = new List<OtherProject>();

            if (SpecialProjects != null)
                otherProjects.AddRange(SpecialProjects.Cast<OtherProject>());
            if (MortgageReferences != null)
                otherProjects.AddRange(MortgageReferences.Cast<OtherProject>());
            if (YourTaxes != null)
                otherProjects.AddRange(YourTaxes.Cast<OtherProject>());

            // Sorting by Order restores the interleaving of project types that BeforeSerialise
            // recorded. Without it all special projects would precede all mortgage references and
            // taxes.
            _otherProjects = otherProjects.OrderBy(o => o.Order).ToArray();
        }

        /// <summary>
        /// Writes back only the object-valued state whose dirty flag is set, then clears the flag.
        /// Scalar properties need nothing here because their setters already wrote them.
        /// </summary>
        protected override void BeforeSerialise()
        {
            if (_quoteOptionsDirty)
            {
                SetObject(_quoteOptionsFieldKeyPrefix, _quoteOptions);
                _quoteOptionsDirty = false;
            }

            if (_quoteFeatureCodesDirty)
            {
                SetObject(_quoteFeatureCodesFieldKeyPrefix, _quoteFeatureCodes);
                _quoteFeatureCodesDirty = false;
            }

            if (_otherProjectsDirty)
            {
                // Numbers projects by their position, so a list of [tax, special, mortgage] gets
                // Order 0, 1 and 2. AfterDeserialise uses these numbers to put that order back.
                for (var i = 0; i < _otherProjects.Length; i++)
                    _otherProjects[i].Order = i;

                // Each type goes to its own prefix as a typed array. An empty array is written for
                // a type with no projects, replacing whatever was stored before.
                SetObject(_specialProjectsFieldKeyPrefix, _otherProjects.Where(o => (OtherProject.ProjectType)o.Type == OtherProject.ProjectType.SpecialProject).Cast<SpecialProject>().ToArray());
                SetObject(_mortgageReferencesFieldKeyPrefix, _otherProjects.Where(o => (OtherProject.ProjectType)o.Type == OtherProject.ProjectType.MortgageReference).Cast<MortgageReference>().ToArray());
                SetObject(_yourTaxesFieldKeyPrefix, _otherProjects.Where(o => (OtherProject.ProjectType)o.Type == OtherProject.ProjectType.YourTaxInternal).Cast<YourTaxInternal>().ToArray());

                _otherProjectsDirty = false;
            }
        }
    }
}
