/*
 * Keeps the tax-planner settings for one division or company: an IllustrationOptions object stored
 * under the "io" key and a chosen tax-year label stored as a string field. Static getters return
 * the page path for each settings level and a one-line summary. Equality covers both stored
 * values. GetSelectedHMRCYear turns the stored label into an HMRCYear from the master HMRC page,
 * falling back to the most recent year when the label is empty or not listed.
 */
using System.Linq;
using App.ITP.Common.Internals;
using Lib.Common.Pages;
using AF.Common;

namespace App.ITP.Common.Pages
{
    internal class ITPDivisionSettingsPage : Page
    {
        #region API

        public ITPDivisionSettingsPage()
        {
        }

        /// <summary>
        /// Goes through the property setters, so both values are written into this page's own
        /// fields; the options object itself is assigned, not copied.
        /// </summary>
        public ITPDivisionSettingsPage(ITPDivisionSettingsPage original)
            : base(original)
        {
            IllustrationOptions = original.IllustrationOptions;
            SelectedTaxYear = original.SelectedTaxYear;
        }

        #region Fields With Types

        private const string _illustrationOptionsFieldKeyPrefix = "io";
        private const string _taxYearFieldKeyPrefix = "taxyear";
        private IllustrationOptions _illustrationOptions;

        #endregion

        #region Properties

        public IllustrationOptions IllustrationOptions
        {
            // The backing field is passed by ref so GetObject can fill it; the setter updates that
            // cache and the stored object together.
            get { return GetObject(_illustrationOptionsFieldKeyPrefix, ref _illustrationOptions); }
            set
            {
                _illustrationOptions = value;
                SetObject(_illustrationOptionsFieldKeyPrefix, _illustrationOptions);
            }
        }

        public string SelectedTaxYear
        {
            get
            {
                // An unset tax-year field reads as an empty string, which GetSelectedHMRCYear
                // treats as no choice made.
                return DefaultValue(
                    GetField<StringField>(_taxYearFieldKeyPrefix),
                    field => field.Value, string.Empty);
            }
            set
            {
                var field = new StringField() { Key = _taxYearFieldKeyPrefix, Value = value };
                SetField(field);
            }
        }
        #endregion

        #region Interface Wrappers

        private const string _itpDivisionSettingsMasterPagePath = "@/@/itpdivisionsettings";
        private const string _itpDivisionSettingsCompanyPagePath = "@/@/@/@/itpdivisionsettings";
        private const string _itpDivisionSettingsDivisionPagePath = "@/@/@/@/@/itpdivisionsettings";

        public static string GetMasterPagePath()
        {
            return _itpDivisionSettingsMasterPagePath;
        }

        public static string GetCompanyPagePath()
        {
            return _itpDivisionSettingsCompanyPagePath;
        }

        public static string GetDivisionPagePath()
        {
            return _itpDivisionSettingsDivisionPagePath;
        }

        /// <summary>
        /// The flag only picks the wording: true, the default, gives "Division settings.", and
        /// false gives "Company settings.".
        /// </summary>
        public static string GetSummary(bool divisionSettings = true)
        {
            return "Incorporation Tax Planner - " + (divisionSettings ? "Division settings." : "Company settings.");
        }
        #endregion

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ITPDivisionSettingsPage)obj);
        }

        public override int GetHashCode()
        {
            // Hashes only the options, so pages that differ only in tax year share a hash, which
            // still agrees with Equals.
            return IllustrationOptions != null ? IllustrationOptions.GetHashCode() : 0;
        }

        protected bool Equals(ITPDivisionSettingsPage other)
        {
            // Options that are null on both pages compare as equal.
            return object.Equals(IllustrationOptions, other.IllustrationOptions) && string.Equals(SelectedTaxYear, other.SelectedTaxYear);
        }

        #endregion

        /// <summary>
        /// Example: an empty SelectedTaxYear, or a label not among masterHMRCPage.HMRCYears, takes
        /// the first branch, which asks ITPUtils for the most recent year and then looks that year
        /// up by its Year; otherwise the stored label itself is looked up.
        /// </summary>
        internal global::Lib.Common.Externals.HMRCYear GetSelectedHMRCYear(global::Lib.Common.Pages.HMRCPage masterHMRCPage, ITPGlobalInfoPage globalInfoPage)
        {
            if (string.IsNullOrEmpty(SelectedTaxYear) ||
                !masterHMRCPage.HMRCYears.Select(year => year.Year).Contains(SelectedTaxYear))
                return ITPUtils.GetHMRCYear(ITPUtils.GetMostRecentHMRCYear(masterHMRCPage.HMRCYears, globalInfoPage).Year, masterHMRCPage.HMRCYears);

            return ITPUtils.GetHMRCYear(SelectedTaxYear, masterHMRCPage.HMRCYears);
        }
    }
}
