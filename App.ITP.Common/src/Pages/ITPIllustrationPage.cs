/*
 * Stores one Incorporation Tax Planner illustration as a quote page. Simple values live in typed
 * fields under short keys. The project, modified project, options, HMRC year and summary input are
 * objects read through GetObject into cached backing fields and written through SetObject. The
 * summary input and the modified project are derived from the project, and the modified project
 * spreads the summary's required income across partners by profit share.
 * CalculateBestAdjustedRoute compares calculator routes and writes the chosen value to the summary
 * input's slider; a set acceptance date makes the page read-only, and copying a page clears it.
 */
using System;
using System.Linq;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using Lib.Common.Externals;
using Lib.Common.Pages;
using App.ITP.Common.TaxCalculations;
using AF.Common;
using DateField = AF.Common.DateField;

namespace App.ITP.Common.Pages
{
    internal class ITPIllustrationPage : QuotePage
    {
        #region Fields

        #region Interface Wrappers

        /// <summary>
        /// Path and prefix are shared by GetPagePaths and NewPagePath, so a page created under a
        /// new path is found again by the enumeration.
        /// </summary>
        private const string _itpIllustrationPagesPath = "@/@/@/@/";
        private const string _itpIllustrationPagesPrefix = "itpillustration";

        #region Fields With Types

        private const string _proposalCompletedDateFieldKey = "proposalcompleteddate";
        private const string _illustrationAcceptedDateFieldKey = "illustrationaccepteddate";

        private const string _internalProjectsFieldKeyPrefix = "internalproject";
        private const string _internalProjectModifiedFieldKeyPrefix = "internalprojectmodified";
        private const string _summaryInputFieldKeyPrefix = "si";
        private const string _optionsPrefix = "o";
        private const string _solicitorKeyPrefix = "sol";
        private const string _dataEntryCompletedPrefix = "dataentrycompl";
        private const string _selectedServiceLevelKeyPrefix = "ssl";
        private const string _selectedServiceLevelPriceKeyPrefix = "sslp";
        private const string _selectedServiceLevelLegalPriceKeyPrefix = "ssllp";
        private const string _hmrcFieldKeyPrefix = "hmrc";

        #endregion

        #endregion

        #region Fields With Objects

        /// <summary>
        /// Cached objects filled through GetObject by ref; CalculateBestAdjustedRoute uses _project
        /// and _input directly, so it relies on Project and SummaryInput having been read before it
        /// runs.
        /// </summary>
        private HMRCYear _hmrcYear;
        private InternalProject _project;
        private InternalProject _modifiedProject;
        private IllustrationOptions _options;
        private SummaryInput _input;

        #endregion

        #endregion

        #region API

        #region Interface Wrappers

        public ITPIllustrationPage()
        {
        }

        public ITPIllustrationPage(ITPIllustrationPage page)
            : base(page)
        {
            // Reading Project and SummaryInput from the source first loads that page's _project
            // and _input, which its ModifiedProject getter builds on a few lines below.
            Project = page.Project.Copy();
            // Assigned without Copy(), unlike the other objects copied here.
            SummaryInput = page.SummaryInput;
            ModifiedProject = page.ModifiedProject.Copy();
            Options = page.Options.Copy();
            HMRC = page.HMRC.Copy();
            ClientId = page.ClientId;
            TradingEntity = page.TradingEntity;
            // The copy starts unaccepted, so ReadOnly is false on it whatever the source's state.
            IllustrationAcceptedDate = DateTime.MinValue;
            ProposalCompletedDate = page.ProposalCompletedDate;
            AddSolicitor = page.AddSolicitor;

            SelectedServiceLevelLegalPrice = page.SelectedServiceLevelLegalPrice;
            SelectedServiceLevelPrice = page.SelectedServiceLevelPrice;
            SelectedServiceLevelName = page.SelectedServiceLevelName;
        }

        public ITPIllustrationPage(string clientId, string tradingEntity)
        {
            ClientId = clientId;
            TradingEntity = tradingEntity;
        }

        public static string[] GetPagePaths(IApplicationInterface aI, IApplication application)
        {
            return aI.PageEnumerate(application, _itpIllustrationPagesPath + _itpIllustrationPagesPrefix);
        }

        public static string NewPagePath()
        {
            // A fresh GUID suffix gives each new illustration its own path under the same prefix.
            return _itpIllustrationPagesPath + _itpIllustrationPagesPrefix + System.Guid.NewGuid();
        }

        #endregion

        #region Properties

        public string SelectionGroup
        {
            get
            {
                // Compares by calendar year only: a page from this year groups under THIS CALENDAR
                // YEAR, one from the year before under LAST CALENDAR YEAR, and any other year,
                // including a future one, under OLDER.
                if (LocalDateTime.Year == DateTime.Now.Year)
                    return "THIS CALENDAR YEAR";
                if (LocalDateTime.Year == DateTime.Now.Year - 1)
                    return "LAST CALENDAR YEAR";
                return "OLDER";
            }
        }

        public string SectionsCompleted
        {
            get
            {
                var sectionCompleted = "Illustration";

                // Without a description the result is just "Illustration".
                if (!string.IsNullOrEmpty(Project.Description))
                    sectionCompleted += " (" + Project.Description + ")";

                return sectionCompleted;
            }
        }

        public DateTime? ProposalCompletedDate
        {
            get
            {
                return DefaultValue(
                    GetField<DateField>(_proposalCompletedDateFieldKey),
                    field => field.Value, DateTime.MinValue);
            }
            set
            {
                // Null is written as DateTime.MinValue, which the getter also returns when the
                // field is missing, so MinValue means not set.
                var field = new DateField { Key = _proposalCompletedDateFieldKey, Value = value ?? DateTime.MinValue };
                SetField(field);
            }
        }

        public bool DataEntryScreenCompleted
        {
            get
            {
                return DefaultValue(
                    GetField<BoolField>(_dataEntryCompletedPrefix),
                    field => field.Value, false);
            }
            set
            {
                var field = new BoolField { Key = _dataEntryCompletedPrefix, Value = value };
                SetField(field);
            }
        }

        public DateTime? IllustrationAcceptedDate
        {
            get
            {
                return DefaultValue(
                    GetField<DateField>(_illustrationAcceptedDateFieldKey),
                    field => field.Value, DateTime.MinValue);
            }
            set
            {
                var field = new DateField { Key = _illustrationAcceptedDateFieldKey, Value = value ?? DateTime.MinValue };
                SetField(field);
            }
        }

        /// <summary>
        /// True once an acceptance date other than DateTime.MinValue is stored; setting the date to
        /// null makes the page editable again.
        /// </summary>
        public bool ReadOnly { get { return IllustrationAcceptedDate != DateTime.MinValue; } }

        public string UIIllustrationDate
        {
            // The format gives the day without a leading zero, the full month name and a
            // four-digit year.
            get { return LocalDateTime.ToLocalTime().ToString("d MMMM yyyy"); }
        }

        public string GetSummary(ClientPage client)
        {
            return "Incorporation Tax Planner Illustration " + (string.IsNullOrEmpty(Project.Description) ? "" : "(" + Project.Description + ") ") + "for '" + client.UITitle + "'";
        }

        #region Object Properties

        public InternalProject Project
        {
            // The backing field is passed by ref so GetObject can fill it; the setter updates the
            // cache and the stored object together.
            get { return GetObject(_internalProjectsFieldKeyPrefix, ref _project); }
            set
            {
                _project = value;
                SetObject(_internalProjectsFieldKeyPrefix, _project);
            }
        }

        public InternalProject ModifiedProject
        {
            get
            {
                // Depends on _project and _input already being loaded; if Project and SummaryInput
                // have not been read first, those fields can still be null here.
                // An illustration that never reached the summary has no stored modified project; it
                // starts as a copy of the project, as the summary's does.
                if (GetObject(_internalProjectModifiedFieldKeyPrefix, ref _modifiedProject) == null)
                    _modifiedProject = _project.Copy();
                // Partners are rebuilt from copies of the original project's partners on every
                // read, so after RaisePartnersRequiredIncome runs, only their RIncome values
                // differ from the original.
                _modifiedProject.Partners =
                    _project.Partners.Select(partner => partner.Copy()).
                        ToArray();
                // The returned copy is kept in _modifiedProject but not passed to SetObject.
                _modifiedProject = RaisePartnersRequiredIncome(_input.RequiredIncome, _project, _modifiedProject);
                return _modifiedProject;
            }
            set
            {
                _modifiedProject = value;
                SetObject(_internalProjectModifiedFieldKeyPrefix, _modifiedProject);
            }
        }

        public IllustrationOptions Options
        {
            get { return GetObject(_optionsPrefix, ref _options); }
            set
            {
                _options = value;
                SetObject(_optionsPrefix, _options);
            }
        }

        public HMRCYear HMRC
        {
            get { return GetObject(_hmrcFieldKeyPrefix, ref _hmrcYear); }
            set
            {
                _hmrcYear = value;
                SetObject(_hmrcFieldKeyPrefix, _hmrcYear);
            }
        }

        public SummaryInput SummaryInput
        {
            get
            {
                GetObject(_summaryInputFieldKeyPrefix, ref _input);
                // A stored input equal to a fresh SummaryInput counts as missing; the replacement
                // is built from the project, with the second argument true while the page is not
                // read-only, and is cached but not stored.
                if (_input == null || _input.Equals(new SummaryInput()))
                    _input = new SummaryInput(Project, !ReadOnly);
                return _input;
            }
            set
            {
                _input = value;
                SetObject(_summaryInputFieldKeyPrefix, _input);
            }
        }

        public bool AddSolicitor
        {
            get
            {
                return DefaultValue(
                    GetField<BoolField>(_solicitorKeyPrefix),
                    field => field.Value, false);
            }
            set
            {
                var field = new BoolField { Key = _solicitorKeyPrefix, Value = value };
                SetField(field);
            }
        }

        public string SelectedServiceLevelName
        {
            get
            {
                return DefaultValue(
                    GetField<StringField>(_selectedServiceLevelKeyPrefix),
                    field => field.Value, string.Empty);
            }
            set
            {
                var field = new StringField { Key = _selectedServiceLevelKeyPrefix, Value = value };
                SetField(field);
            }
        }

        public int SelectedServiceLevelPrice
        {
            get
            {
                return DefaultValue(
                    GetField<IntField>(_selectedServiceLevelPriceKeyPrefix),
                    field => field.Value, 0);
            }
            set
            {
                var field = new IntField { Key = _selectedServiceLevelPriceKeyPrefix, Value = value };
                SetField(field);
            }
        }

        public int SelectedServiceLevelLegalPrice
        {
            get
            {
                return DefaultValue(
                    GetField<IntField>(_selectedServiceLevelLegalPriceKeyPrefix),
                    field => field.Value, 0);
            }
            set
            {
                var field = new IntField { Key = _selectedServiceLevelLegalPriceKeyPrefix, Value = value };
                SetField(field);
            }
        }

        /// <summary>
        /// Reading SummaryInput first also loads _input, which the ModifiedProject getter needs.
        /// </summary>
        internal InternalProject SelectedProject => SummaryInput.UseModifiedData ? ModifiedProject : Project;
        #endregion

        #endregion

        #region Business Logic Functions

        /// <summary>
        /// Shifts each partner's RIncome by that partner's ProfitPer share of the gap between value
        /// and the original total. Example: original incomes of 30000 and 20000 at 60% and 40%,
        /// with value 60000, leave a gap of 10000 and give 36000 and 24000. Both projects must list
        /// their partners at the same indices; modifiedProject is changed in place and a copy of it
        /// is returned.
        /// </summary>
        internal static InternalProject RaisePartnersRequiredIncome(int value, InternalProject originalProject, InternalProject modifiedProject)
        {
            var originalRequiredIncome = originalProject.PartnersTotalRequiredIncome;

            for (var i = 0; i < modifiedProject.Partners.Length; i++)
            {
                // ProfitPer / 100f keeps the division in floating point; Math.Round rounds halves
                // to even by default, so a result of 2.5 becomes 2.
                modifiedProject.Partners[i].RIncome =
                    (int)Math.Round(originalProject.Partners[i].RIncome + ((value - originalRequiredIncome) *
                    (originalProject.Partners[i].ProfitPer / 100f)));
            }

            return modifiedProject.Copy();
        }

        /// <summary>
        /// Works on _project and _input directly, so Project and SummaryInput must already be
        /// loaded.
        /// </summary>
        internal void CalculateBestAdjustedRoute(ITaxCalculator taxCalculator, ClientPage clientPage)
        {
            var defaultResult = taxCalculator.CalculateDefaultRoute(_project, clientPage, HMRC);
            var dividendRoutePlanTotalTax = taxCalculator.CalculateDividendRoute(_project, defaultResult, HMRC, _input.SalaryPer).TotalTax.Value;
            // i stays 100 when no value from 0 to 100 brings the adjusted route's tax down to the
            // dividend route's.
            var i = 100;
            // Scans j upward from 0 and stops at the first j whose adjusted tax, with 100 - j
            // passed to the calculator, is no higher than the dividend route's; if j = 0 to 2 all
            // cost more and j = 3 does not, i becomes 3.
            for (var j = 0; j <= 100; j++)
            {
                if (taxCalculator.CalculateAdjustedRoute(_project, defaultResult, HMRC, 100 - j).TotalTax.Value > dividendRoutePlanTotalTax) continue;

                i = j;
                break;
            }
            // Reached when no j matched, or when only j = 100 did; the fallback then picks the
            // lowest-tax x from 1 to 100.
            if (i >= 100)
            {
                i = 1;
                // lastTax starts at the tax for x = 1, so the loop's first step ties and keeps i
                // at 1.
                var lastTax = taxCalculator.CalculateAdjustedRoute(_project, defaultResult, HMRC, 100 - i).TotalTax.Value;
                for (var x = 1; x <= 100; x++)
                {
                    var currentTax = taxCalculator.CalculateAdjustedRoute(_project, defaultResult, HMRC, 100 - x).TotalTax.Value;
                    // Using <= moves i to the later x on a tie, so among equal lowest taxes the
                    // largest x wins.
                    if (currentTax <= lastTax)
                    {
                        lastTax = currentTax;
                        i = x;
                    }
                }
            }
            // Only the cached _input changes here; nothing is passed to SetObject.
            _input.SliderValue = i;
        }
        #endregion

        #endregion
    }
}
